using System;
using System.Xml.Serialization;

namespace Databases
{
    /// <summary>
    /// A reference to another entry by its id, written as an element with an ID attribute. It is
    /// resolved through Database.Instance on each access, so it may point at an entry read later
    /// or from another file.
    /// </summary>
    [Serializable]
    public class DatabaseEntryRef<T> where T : DatabaseEntry
    {
        [XmlAttribute("ID")]
        public string _DatabaseIDSurrogate;

        /// <summary>
        /// The referenced entry, or null when no entry of type T has the id.
        /// </summary>
        [XmlIgnore]
        public T Entry
        {
            get { return Database.Instance.GetEntry<T>(_DatabaseIDSurrogate); }
        }

        public static explicit operator T(DatabaseEntryRef<T> entryRef)
        {
            return entryRef.Entry;
        }
    }
}
