using System.Diagnostics.CodeAnalysis;

namespace Flash.NorvoLio.Client.Models;

[ExcludeFromCodeCoverage]
public class User
{
    public string UserName { get; set; }
}
