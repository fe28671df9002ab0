// Replacement for SQLite.CodeFirst's initializer (the package is not served): creates the tables
// of the context's model that the SQLite file lacks, and leaves existing tables and rows alone.
using System.Data.Entity;
using System.Linq;

namespace SQLite.CodeFirst
{
    public class SqliteCreateDatabaseIfNotExists<TContext> : IDatabaseInitializer<TContext>
        where TContext : DbContext
    {
        private readonly DbModelBuilder _modelBuilder;

        public SqliteCreateDatabaseIfNotExists(DbModelBuilder modelBuilder)
        {
            _modelBuilder = modelBuilder;
        }

        public void InitializeDatabase(TContext context)
        {
            var model = _modelBuilder.Build(context.Database.Connection);

            foreach (var set in model.StoreModel.Container.EntitySets)
            {
                var columns = set.ElementType.Properties
                                 .Select(p => Quote(p.Name) + " " + p.TypeName + (p.Nullable ? "" : " NOT NULL"));
                var key = set.ElementType.KeyMembers.Select(k => Quote(k.Name));

                context.Database.ExecuteSqlCommand(string.Format("CREATE TABLE IF NOT EXISTS {0} ({1}, PRIMARY KEY ({2}))",
                    Quote(set.Table), string.Join(", ", columns), string.Join(", ", key)));
            }
        }

        private static string Quote(string identifier)
        {
            return "\"" + identifier.Replace("\"", "\"\"") + "\"";
        }
    }
}
