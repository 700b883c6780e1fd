namespace Talbetra.Flash.Driver.Utility;

public delegate void VoidEventHandler(object sender);
