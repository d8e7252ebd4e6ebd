/*
 * Base data-access service whose three lookups all return null. DataProvider_Standard overrides
 * them to read from Database.Instance, so code that may receive the base provider must handle
 * null.
 */
using Databases;

namespace Briralio
{
    public class DataProvider : Service
    {
		public DataProvider ()
		{

		}

		public override void Cleanup()
		{

		}

        public virtual T GetEntry<T>(ID id) where T : DatabaseEntry
        {
            return null;
        }
        public virtual T GetEntry<T>(string idString) where T : DatabaseEntry
        {
            return null;
        }

        public virtual T[] GetEntries<T>() where T : DatabaseEntry
		{
            return null;
		}
    }
}
