/*
 * Gives data access to Setting entities keyed by string through BaseRepository over the
 * application context; it adds no members of its own.
 */
using System.Diagnostics.CodeAnalysis;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Common;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Repositories.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Entities;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Models;

namespace Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Repositories
{
    [ExcludeFromCodeCoverage]
    public class SettingsRepository : BaseRepository<Setting, string>, ISettingsRepository
    {
        public SettingsRepository(ApplicationDbContext context) : base(context)
        { }
    }
}
