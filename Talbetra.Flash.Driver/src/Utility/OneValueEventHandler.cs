namespace Talbetra.Flash.Driver.Utility;

public delegate void OneValueEventHandler<in T>(object sender, T value);
