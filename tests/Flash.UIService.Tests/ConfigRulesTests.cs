using Flash.Configuration.Extensions;
using Xunit;

namespace Flash.UIService.Tests;

public class ConfigRulesTests
{
    [Fact]
    public void OverlayFileNameMapsToItsBaseConfigName()
    {
        Assert.Equal("Drawer0", "Config/Drawer/Drawer0.var.json".GetConfigFileNameWithoutExtension());
    }
}
