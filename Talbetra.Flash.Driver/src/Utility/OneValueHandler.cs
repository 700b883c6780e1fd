namespace Talbetra.Flash.Driver.Utility;

public delegate void OneValueHandler<in T>(T value);
