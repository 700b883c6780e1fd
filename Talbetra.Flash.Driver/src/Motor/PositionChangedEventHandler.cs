namespace Talbetra.Flash.Driver.Motor;

public delegate void PositionChangedEventHandler(double position);
