using System;
using System.Xml.Serialization;

namespace Databases
{
    /// <summary>
    /// Base of every entry read from the database XML; the entry's id is its ID attribute.
    /// </summary>
    [Serializable]
    public abstract class DatabaseEntry
    {
        /// <summary>
        /// The id as the XML stores it; the Database files the entry under it.
        /// </summary>
        [XmlAttribute("ID")]
        public string _DatabaseIDSurrogate;
    }
}
