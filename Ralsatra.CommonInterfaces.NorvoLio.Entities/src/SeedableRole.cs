/*
 * Data holder describing a role to seed, passed through UseNorvoLioEntities to
 * IDatabaseSeeder.Seed.
 */
using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.Entities
{
    [ExcludeFromCodeCoverage]
    public class SeedableRole
    {
        #region Public Properties

        /// <summary>
        /// Ties the role to a client by its client id string.
        /// </summary>
        public string ClientId { get; set; }

        public string Description { get; set; }

        public string DisplayName { get; set; }

        public bool IsRequired { get; set; }

        public bool RequireAssignedUser { get; set; }

        public string Name { get; set; }

        #endregion Public Properties
    }
}
