/*
 * Keeps a list of counters keyed by RecordType, starting with three zero records, and persists the
 * list as XML through the SerializationProvider under "Records" in SaveData. Tallying or clearing
 * a type that is missing appends it and re-sorts by ID. Lookups are linear and use the first
 * match. RetrieveData replaces the list with the file contents, trying the current directory and
 * then the legacy one.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Debug = UnityEngine.Debug;

namespace Briralio
{
    public class RecordsData
    {
        /// <summary>
        /// SaveData and RetrieveData serialize the list itself, not this class, so the file's root
        /// is the list.
        /// </summary>
        [XmlArray]
        public List<RecordData> records;

        private const string SAVE_DATA_DIR = "SaveData";
		private const string VERSION_DIR = "Vanilla";
        private const string FILE_NAME = "Records";
        private const string LOG_TAG = "Record Datas";

        public RecordsData()
        {
            records = new List<RecordData>()
            {
                new RecordData(RecordType.TOTAL_KILLS, 0),
                new RecordData(RecordType.QUEST_RATS, 0),
                new RecordData(RecordType.AGITATED_RATS, 0),
            };
        }

        /// <summary>
        /// A missing type reads as 0 and is not added.
        /// </summary>
        public int GetTally(RecordType type)
        {
            for (int i = 0; i < records.Count; i++)
            {
                if (records[i].id == type)
                    return records[i].tally;
            }
            return 0;
        }

        /// <summary>
        /// The default step is 1, and a negative tally subtracts. For example,
        /// TallyStat(QUEST_RATS) on the starting list turns 0 into 1.
        /// </summary>
        public void TallyStat(RecordType type, int tally = 1)
        {
            for (int i = 0; i < records.Count; i++)
            {
                if (records[i].id == type)
                {
                    records[i].tally += tally;
                    return;
                }
            }
            records.Add(new RecordData(type, tally));
            // List.Sort uses RecordData's IComparable implementation, which keeps records in
            // ascending enum order.
            records.Sort();
        }

        /// <summary>
        /// A missing type is added with 0, so it appears in the next saved file.
        /// </summary>
        public void ClearStat(RecordType type)
        {
            for (int i = 0; i < records.Count; i++)
            {
                if (records[i].id == type)
                {
                    records[i].tally = 0;
                    return;
                }
            }
            records.Add(new RecordData(type, 0));
            records.Sort();
        }
        
        public void SaveData()
        {
            ServiceLocator<SerializationProvider>.GetService().SerializeToFile<List<RecordData>>(records, FILE_NAME, GetSaveDirectory(SAVE_DATA_DIR), true);
        }

        /// <summary>
        /// Loads into a temporary list so a failed load keeps the seeded defaults instead of
        /// nulling the field. A legacy-only file is adopted and re-saved to the current directory.
        /// </summary>
        public bool RetrieveData()
        {
            List<RecordData> newRecords = ServiceLocator<SerializationProvider>.GetService().DeserializeFromFile<List<RecordData>>(FILE_NAME, GetLoadDirectory(SAVE_DATA_DIR));
            if(newRecords == null)
            {
                newRecords = ServiceLocator<SerializationProvider>.GetService().DeserializeFromFile<List<RecordData>>(FILE_NAME, GetLegacyLoadDirectory());
                if(newRecords != null)
                {
                    // Assigned before SaveData so that the migrated file contains the legacy
                    // records rather than the starting ones.
                    records = newRecords;
                    SaveData();
                }
            }
            if(newRecords != null) 
            {
                // The loaded list is used as is: it may lack the starting types, it is not
                // re-sorted here, and GetTally returns the first of any duplicates.
                records = newRecords;
                Debug.unityLogger.Log(LOG_TAG, GetPrintedList());
                return true;
            }
            return false;
        }

        public string GetPrintedList()
        {
            string s = string.Format ("RECORDS:"); 
            for(int i = 0; i < records.Count; i++)
            {
                // Enum values print by name, for example "\nTOTAL_KILLS = 3".
                s += string.Format ("\n{0} = {1}", records [i].id, records [i].tally);
            }
            return s;
        }

        private string GetLegacyLoadDirectory()
        {
            return GameManager.GetLegacyLoadDirectory(string.Empty);
        }

        private string GetLoadDirectory(string s)
        {
            return GameManager.GetLoadDirectory(s);
        }

        private string GetSaveDirectory(string s)
        {
            return GameManager.GetSaveDirectory(s);
        }
    }

    /// <summary>
    /// Each record is written as an element with ID and Tally attributes, and XmlSerializer writes
    /// the enum by name.
    /// </summary>
    [Serializable]
    [XmlRoot]
    public class RecordData : IComparable<RecordData> 
    {
        [XmlAttribute("ID")]
        public RecordType id;
        [XmlAttribute("Tally")]
        public int tally;

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to rebuild records.
        /// </summary>
        public RecordData() {}

        public RecordData (RecordType type, int tally)
        {
            id = type;
            this.tally = tally;
        }

        /// <summary>
        /// Orders only by the enum's underlying value; tally does not affect order.
        /// </summary>
        int IComparable<RecordData>.CompareTo(RecordData other)
        {
            int v = id.CompareTo(other.id);
            return v;
        }
    }
}
