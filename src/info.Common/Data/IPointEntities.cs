/*
 * EF Core context over SQLite. It keys the whole document hierarchy by IDDocumento and stores each
 * receipt's two payment lists as owned collections. ApplyChanges attaches a detached object graph
 * before SaveChanges.
 */
using IPoint.Entities;
using Microsoft.EntityFrameworkCore;

namespace IPoint.Data
{
    public class IPointEntities : DbContext
    {
        private readonly string connectionString;

        public IPointEntities(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public DbSet<Factura> EmptyFacturaSet { get; set; }
        public DbSet<FacturaCompra> EmptyFacturaCompraSet { get; set; }
        public DbSet<Recibo> EmptyReciboSet { get; set; }

        /// <summary>
        /// Walks the graph starting from entity. An entry whose key is unset becomes Added (for
        /// example, a new Recibo with IDDocumento 0). A keyed ObjectWithChangeTracker after
        /// StartTracking becomes Modified. Anything else that is keyed stays Unchanged.
        /// </summary>
        public void ApplyChanges<TEntity>(TEntity entity)
        {
            ChangeTracker.TrackGraph(entity, x => x.Entry.State =
                !x.Entry.IsKeySet ? EntityState.Added
                : (x.Entry.Entity as ObjectWithChangeTracker)?.ChangeTrackingEnabled == true ? EntityState.Modified
                : EntityState.Unchanged);
        }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            optionsBuilder.UseSqlite(connectionString);
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<Documento>().HasKey(x => x.IDDocumento);
            // Owned payment rows get a shadow key Id, which is unset on new lines, so ApplyChanges
            // adds them.
            modelBuilder.Entity<Recibo>().OwnsMany(x => x.DocumentosPagos).HasKey("Id");
            modelBuilder.Entity<Recibo>().OwnsMany(x => x.VencimientosPagos).HasKey("Id");
        }
    }
}
