using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

namespace Databases
{
    /// <summary>
    /// Holds every entry read from the database XML, filed by entry type and id. A file is a root
    /// element holding entries, each element named after its entry type (or its XmlRoot name),
    /// e.g. &lt;Database&gt;&lt;AttackData ID="ATTACK_A"&gt;...&lt;/AttackData&gt;&lt;/Database&gt;.
    /// </summary>
    public class Database
    {
        private static Database instance;

        private readonly Dictionary<Type, Dictionary<string, DatabaseEntry>> entries = new Dictionary<Type, Dictionary<string, DatabaseEntry>>();
        private readonly Dictionary<string, DatabaseEntryFactoryDelegate> factories = new Dictionary<string, DatabaseEntryFactoryDelegate>();

        private const string LOG_TAG = "Database";

        public static Database Instance
        {
            get
            {
                if (instance == null)
                    instance = new Database();
                return instance;
            }
        }

        /// <summary>
        /// One factory per entry class in this assembly, keyed by its element name. Each reads its
        /// element with an XmlSerializer made for that class.
        /// </summary>
        private Database()
        {
            foreach (Type type in typeof(DatabaseEntry).Assembly.GetTypes())
            {
                if (!type.IsSubclassOf(typeof(DatabaseEntry)) || type.IsAbstract)
                    continue;

                XmlRootAttribute root = (XmlRootAttribute)Attribute.GetCustomAttribute(type, typeof(XmlRootAttribute));
                string elementName = root != null && !string.IsNullOrEmpty(root.ElementName) ? root.ElementName : type.Name;
                XmlSerializer serializer = null;
                factories[elementName] = reader =>
                {
                    // Made on first use, as making a serializer is slow.
                    if (serializer == null)
                        serializer = new XmlSerializer(type);
                    return (DatabaseEntry)serializer.Deserialize(reader);
                };
            }
        }

        /// <summary>
        /// Adds every entry of one file. An entry whose type and id are already held replaces the
        /// one held; an element of no known entry type is skipped with a warning.
        /// </summary>
        public void ReadDatabaseFileText(string xml)
        {
            XmlReaderSettings settings = new XmlReaderSettings { IgnoreComments = true, IgnoreWhitespace = true };
            using (XmlReader reader = XmlReader.Create(new StringReader(xml), settings))
            {
                reader.MoveToContent();
                if (reader.IsEmptyElement)
                    return;
                reader.ReadStartElement();

                while (reader.MoveToContent() == XmlNodeType.Element)
                {
                    DatabaseEntryFactoryDelegate factory;
                    if (factories.TryGetValue(reader.LocalName, out factory))
                    {
                        Add(factory(reader));
                    }
                    else
                    {
                        Debug.unityLogger.LogWarning(LOG_TAG, "Unknown entry type " + reader.LocalName);
                        reader.Skip();
                    }
                }
            }
        }

        private void Add(DatabaseEntry entry)
        {
            Dictionary<string, DatabaseEntry> byId;
            if (!entries.TryGetValue(entry.GetType(), out byId))
            {
                byId = new Dictionary<string, DatabaseEntry>();
                entries.Add(entry.GetType(), byId);
            }
            byId[entry._DatabaseIDSurrogate] = entry;
        }

        public T GetEntry<T>(ID id) where T : DatabaseEntry
        {
            return GetEntry<T>(id.ToString());
        }

        /// <summary>
        /// Null when no entry of type T has the id.
        /// </summary>
        public T GetEntry<T>(string id) where T : DatabaseEntry
        {
            Dictionary<string, DatabaseEntry> byId;
            DatabaseEntry entry;
            if (id == null || !entries.TryGetValue(typeof(T), out byId) || !byId.TryGetValue(id, out entry))
                return null;
            return (T)entry;
        }

        /// <summary>
        /// Every entry of type T, in the order first read; empty when there is none.
        /// </summary>
        public T[] GetEntries<T>() where T : DatabaseEntry
        {
            Dictionary<string, DatabaseEntry> byId;
            if (!entries.TryGetValue(typeof(T), out byId))
                return new T[0];

            T[] result = new T[byId.Count];
            int i = 0;
            foreach (DatabaseEntry entry in byId.Values)
            {
                result[i++] = (T)entry;
            }
            return result;
        }
    }
}
