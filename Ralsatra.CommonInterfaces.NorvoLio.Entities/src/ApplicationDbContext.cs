/*
 * Extends the Identity database context with client, log, rollover-policy, role-group and setting
 * tables, and gives callers a SaveChangesAsync overload that stamps changes before writing. Before
 * each save, SetConcurrencyStamp walks the change tracker: it stamps auditable entities with who
 * made the change and refreshes the concurrency stamps on users and roles. Only then is the base
 * save run. A concurrency failure is rethrown as ConcurrencyException. A NOT NULL or UNIQUE
 * failure whose message can be parsed is turned into a DatabaseException naming the columns, and
 * any other failure is rethrown unchanged.
 */
using IdentityServer4.EntityFramework.Entities;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Extensions;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Models;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Models.Base;
using Ralsatra.CommonInterfaces.Common.Models.Exceptions;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Ralsatra.CommonInterfaces.NorvoLio.Entities
{
    [ExcludeFromCodeCoverage]
    public class ApplicationDbContext : IdentityDbContext<User, Role, string, IdentityUserClaim<string>, UserRole, IdentityUserLogin<string>, IdentityRoleClaim<string>, IdentityUserToken<string>>
    {
        #region Public Constructors

        public ApplicationDbContext(DbContextOptions<ApplicationDbContext> options) : base(options)
        {
        }

        #endregion Public Constructors

        #region Public Properties

        public DbSet<Client> Clients { get; set; }

        public DbSet<Log> Logs { get; set; }

        public DbSet<LogRolloverPolicy> LogRolloverPolicies { get; set; }

        public DbSet<RoleGroup> RoleGroups { get; set; }

        public DbSet<Setting> Settings { get; set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// SetConcurrencyStamp must run first, so that its stamps are part of the same save; userId
        /// and clientId may be null or blank, and are then written through as given.
        /// </summary>
        public async Task<int> SaveChangesAsync(string userId, string clientId = null)
        {
            await SetConcurrencyStamp(userId, clientId);

            try
            {
                return await base.SaveChangesAsync();
            }
            catch (DbUpdateConcurrencyException e)
            {
                // The stamps refreshed below are Identity concurrency tokens, so a save made from
                // a stale copy of a user or role lands here.
                throw new ConcurrencyException("Concurrency error occurred during modifying data. Please try again.", e.InnerException ?? e);
            }
            catch (DbUpdateException e)
            {
                var builder = new StringBuilder();

                var errorKeys = e.InnerException?.Message.Split(":") ?? Array.Empty<string>();
                if (errorKeys.Length < 2 || !(e.InnerException.Message.Contains("NOT NULL") || e.InnerException.Message.Contains("UNIQUE")))
                {
                    throw;
                }

                // The columns are taken from the text after the last colon. For example, a message
                // ending ": Users.Email, Users.Name'." gives the pieces " Users.Email" and "
                // Users.Name'.".
                var errorColumns = errorKeys[errorKeys.Length - 1].Split(",");
                // Each piece must have a table-qualified name; if any piece lacks a dot, the
                // message cannot be mapped to columns and the original exception is kept.
                if (errorColumns.Any(z => z.Split(".").Length < 2))
                {
                    throw;
                }

                // Taking the part after the first dot and stripping quotes turns the pieces above
                // into Email and Name, giving "'Email', 'Name'".
                var columnList = string.Join("', '", errorColumns.Select(z => z.Split(".")[1].Replace("'", string.Empty)));
                builder.AppendFormat("'{0}'", columnList);

                if (e.InnerException?.Message.Contains("NOT NULL") == true)
                {
                    // The verb follows the column count: one column gives "'Email' is required.",
                    // and two give "are".
                    builder.AppendFormat("{0} required.", (errorColumns.Length > 1) ? " are" : " is");
                }
                else
                {
                    builder.AppendFormat("{0} to be unique.", (errorColumns.Length > 1) ? " have" : " has");
                }

                throw new DatabaseException(builder.ToString());
            }
        }

        #endregion Public Methods

        #region Protected Methods

        //Set up model builder
        protected override void OnModelCreating(ModelBuilder builder)
        {
            // The base call sets up the Identity tables first, so the extension calls after it can
            // build on them.
            base.OnModelCreating(builder);
            builder.SetTableNames();
            builder.SetKeys();
            builder.SetRelations();
            builder.SetIndexes();
            builder.SetRequired();
        }

        #endregion Protected Methods

        #region Private Methods

        //Set concurrency stamp
        private async Task SetConcurrencyStamp(string userId, string clientId)
        {
            // The list is made before the awaited lookups below, so it holds the entries in their
            // state at the start.
            var entries = ChangeTracker.Entries<IAuditableEntity>().Where(p => p.State == EntityState.Added || p.State == EntityState.Modified).ToList();

            //Get current user and client
            var currentUser = !string.IsNullOrWhiteSpace(userId) ? await Users.FindAsync(userId) : null;
            // Clients are matched on their ClientId string, not on their primary key.
            var client = !string.IsNullOrWhiteSpace(clientId) ? await Clients.FirstOrDefaultAsync(c => c.ClientId == clientId) : null;

            //Set creation and modification stamp
            foreach (var entry in entries)
            {
                switch (entry.State)
                {
                    case EntityState.Added:
                        // If the user or client cannot be found, the raw id is stored in place of
                        // the name.
                        entry.Entity.SetCreationStamp(currentUser?.UserName ?? userId, client?.ClientName ?? clientId);
                        break;

                    case EntityState.Modified:
                        entry.Entity.SetModificationStamp(currentUser?.UserName ?? userId, client?.ClientName ?? clientId);
                        break;
                }
            }

            //Set concurrency stamp to users
            foreach (var entry in ChangeTracker.Entries<User>().Where(p => p.State == EntityState.Added || p.State == EntityState.Modified).ToList())
            {
                switch (entry.State)
                {
                    case EntityState.Added:
                    case EntityState.Modified:
                        // A new GUID on every added or modified user changes the token, so another
                        // context still holding the old value gets a concurrency failure.
                        entry.Entity.ConcurrencyStamp = Guid.NewGuid().ToString();
                        break;
                }
            }

            //Set concurrency stamp to roles
            foreach (var entry in ChangeTracker.Entries<Role>().Where(p => p.State == EntityState.Added || p.State == EntityState.Modified).ToList())
            {
                switch (entry.State)
                {
                    case EntityState.Added:
                    case EntityState.Modified:
                        entry.Entity.ConcurrencyStamp = Guid.NewGuid().ToString();
                        break;
                }
            }
        }

        #endregion Private Methods
    }
}
