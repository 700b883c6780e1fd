namespace Flash.DataModel.Modules;

/// <summary>
/// A command run on the instrument; a module it books names it in BookedBy while it runs.
/// </summary>
public interface ICommand
{
}
