using System.Diagnostics.CodeAnalysis;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Ralsatra.CommonInterfaces.NorvoLio.Entities.Migrations.IdentityServer.ConfigurationDb
{
    [ExcludeFromCodeCoverage]
    public partial class InitialIdentityServerConfigurationDbMigration : Microsoft.EntityFrameworkCore.Migrations.Migration
    {


    }
}
