namespace Talbetra.Flash.Driver.Utility;

public delegate void VoidHandler();
