/*
 * Tracks which achievement IDs are unlocked, keeps that list free of duplicates and sorted, and
 * persists it through the SerializationProvider service. RetrieveData first reads from the
 * SaveData directory. If that gives null, it reads from the legacy directory and, when that
 * succeeds, saves the result to the current save location, so later loads take the first path. On
 * success the loaded list replaces this instance's list and is logged.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace Briralio {
    public class AchievementsData
    {
        [XmlArray]
        public List<AchievementID> unlocked = new List<AchievementID>();

        public bool IsUnlocked(AchievementID type)
        {
            return unlocked.Contains(type);
        }

        public void Add(Achievement a)
        {
            if (unlocked.Contains(a.ID))
            {
                return;
            }
            unlocked.Add(a.ID);
            // Sorting after each insert keeps the list in ascending enum order, so the saved file
            // and GetPrintedList always list IDs in that order.
            unlocked.Sort();
        }

        public void Remove(Achievement a)
        {
            if (!unlocked.Contains(a.ID))
            {
                return;
            }
            unlocked.Remove(a.ID);
            unlocked.Sort();
        }

        public void SaveData()
        {
            ServiceLocator<SerializationProvider>.GetService().SerializeToFile(this, FILE_NAME, GetSaveDirectory(SAVE_DATA_DIR), true);
        }

        public bool RetrieveData()
        {
            AchievementsData data = ServiceLocator<SerializationProvider>.GetService().DeserializeFromFile<AchievementsData>(FILE_NAME, GetLoadDirectory(SAVE_DATA_DIR));

            // Null from the current location leads to the legacy location, which is looked up with
            // an empty subdirectory name.
            if (data == null)
            {
                data = ServiceLocator<SerializationProvider>.GetService().DeserializeFromFile<AchievementsData>(FILE_NAME, GetLegacyLoadDirectory());

                if (data != null)
                {
                    // This saves the instance just read from the legacy location, not this one,
                    // which migrates it to the SaveData directory.
                    data.SaveData();
                }
            }

            if (data != null)
            {
                // The list reference is replaced rather than merged, so any IDs added to this
                // instance before loading are dropped.
                unlocked = data.unlocked;
                Debug.unityLogger.Log(LOG_TAG, GetPrintedList());
                return true;
            }
            return false;
        }

        public string GetPrintedList()
        {
            string s = string.Format("UNLOCKED ACHIEVEMENTS:");
            for (int i = 0; i < unlocked.Count; i++)
            {
                s += string.Format("\n{0}", unlocked[i]);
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

        private const string FILE_NAME = "Achievements";
        private const string SAVE_DATA_DIR = "SaveData";
        private const string VERSION_DIR = "Vanilla";

        private const string LOG_TAG = "Achievements Data";
    }
}
