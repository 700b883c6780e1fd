namespace Flash.Storages.Entities.Services.Interfaces;

/// <summary>
/// Sets up the opened database for the program's use.
/// </summary>
public interface IDatabaseConfigurator
{
    Task ConfigureAsync();
}
