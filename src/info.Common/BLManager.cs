/*
 * Base class for business managers: it keeps the connection string and returns a new
 * IPointEntities on each CreateContext call, which the caller must dispose.
 */
using IPoint.Data;

namespace IPoint.Common.BL
{
    public abstract class BLManager
    {
        private readonly string connectionString;

        protected BLManager(string connectionString)
        {
            this.connectionString = connectionString;
        }

        protected IPointEntities CreateContext()
        {
            return new IPointEntities(connectionString);
        }
    }
}
