/*
 * Forwards each lookup unchanged to the Database singleton, so results, misses and errors are
 * whatever Database.Instance produces for the same ID or type.
 */
using Databases;

namespace Briralio
{
    public class DataProvider_Standard : DataProvider 
	{
		public DataProvider_Standard()
		{

		}

        public override T GetEntry<T>(ID id)
        {
            return Database.Instance.GetEntry<T>(id);
        }
        public override T GetEntry<T>(string idString)
        {
            return Database.Instance.GetEntry<T>(idString);
        }

        public override T[] GetEntries<T>()
        {
            return Database.Instance.GetEntries<T>();
        }
    }
}
