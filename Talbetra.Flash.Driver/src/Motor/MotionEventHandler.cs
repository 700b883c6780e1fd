namespace Talbetra.Flash.Driver.Motor;

public delegate void MotionEventHandler();
