/*
 * Entity Framework context over the plugin's local SQLite store with five tables, connected
 * through the "DBConnection" entry. OnModelCreating installs an initializer that builds the
 * database from the model only when it does not yet exist.
 */
using System.Data.Entity;
using LormeDor.Front.Plugins.MelvaRa.Core;
using LormeDor.Front.Plugins.MelvaRa.Core.Entities;
using SQLite.CodeFirst;

namespace LormeDor.Front.Plugins.MelvaRa
{
    public class LocalDbContext : DbContext, ILocalDbContext
    {
        public LocalDbContext()
            : base("DBConnection")
        {
        }

        public virtual DbSet<CredentialEntity> Credentials { get; set; }
        public virtual DbSet<DbRevisionEntity> DbRevisions { get; set; }
        public virtual DbSet<EmployeeEntity> Employees { get; set; }
        public virtual DbSet<ContextEntity> Contexts { get; set; }
        public virtual DbSet<CheckListEntity> CheckLists { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            Database.SetInitializer(new SqliteCreateDatabaseIfNotExists<LocalDbContext>(modelBuilder));
        }
    }
}
