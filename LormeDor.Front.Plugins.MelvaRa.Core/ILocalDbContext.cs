/*
 * Database contract used by the service: one set per cached entity type plus credentials, and the
 * save and dispose members of an Entity Framework DbContext.
 */
using System.Data.Entity;
using System.Threading;
using System.Threading.Tasks;
using LormeDor.Front.Plugins.MelvaRa.Core.Entities;

namespace LormeDor.Front.Plugins.MelvaRa.Core
{
    public interface ILocalDbContext
    {
        /// <summary>
        /// CheckListService never reads this set, because its credentials arrive as a constructor
        /// argument.
        /// </summary>
        DbSet<CredentialEntity> Credentials { get; set; }
        DbSet<DbRevisionEntity> DbRevisions { get; set; }
        DbSet<EmployeeEntity> Employees { get; set; }
        DbSet<ContextEntity> Contexts { get; set; }
        DbSet<CheckListEntity> CheckLists { get; set; }
        int SaveChanges();
        Task<int> SaveChangesAsync();
        Task<int> SaveChangesAsync(CancellationToken cancellationToken);
        void Dispose();
    }
}
