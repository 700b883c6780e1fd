/*
 * Response giving the location of a database backup.
 */
using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos
{
    [ExcludeFromCodeCoverage]
    public class DatabaseBackupResponse
    {
        public string Location { get; set; }
    }
}
