/*
 * After StartTracking is called, ApplyChanges saves a keyed instance as Modified instead of
 * Unchanged.
 */
namespace IPoint.Entities
{
    public abstract class ObjectWithChangeTracker
    {
        internal bool ChangeTrackingEnabled { get; private set; }

        public void StartTracking()
        {
            ChangeTrackingEnabled = true;
        }
    }
}
