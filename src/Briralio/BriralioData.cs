/*
 * Holds two completion flags for the classic modes in a BriralioSaveData object and persists them
 * through the located SerializationProvider under the name "Briralio!" in the SaveData
 * subdirectory. RetrieveData tries the current load directory first, then the legacy one, and
 * re-saves a legacy hit to the current location. The setters change memory only, so the caller
 * must call SaveData to keep a change.
 */
using UnityEngine;
using System.Xml.Serialization;

namespace Briralio
{
	public class BriralioData
	{
		private BriralioSaveData data;
		private const string FILE_NAME = "Briralio!";
        private const string SAVE_DATA_DIR = "SaveData";
		private const string VERSION_DIR = "Vanilla";
        private const string LOG_TAG = "BriralioData";

        public BriralioData()
		{
			data = new BriralioSaveData();
		}

		public void SaveData()
        {
            ServiceLocator<SerializationProvider>.GetService().SerializeToFile<BriralioSaveData>(data, FILE_NAME, GetSaveDirectory(), true);
		}

		public bool RetrieveData()
		{
            // Overwrites data with the result of the read, which is null when the file cannot be
            // read.
            data = ServiceLocator<SerializationProvider>.GetService().DeserializeFromFile<BriralioSaveData>(FILE_NAME, GetLoadDirectory());
			if(data == null)
            {
                data = ServiceLocator<SerializationProvider>.GetService().DeserializeFromFile<BriralioSaveData>(FILE_NAME, GetLegacyLoadDirectory());
				// Migrates a file found only in the legacy directory by writing it to the current
				// save directory right away.
				if(data != null) SaveData();
            }
			if(data != null) 
			{
                // Logs the loaded flags under LOG_TAG, for example "Briralio!:\nHas Cleared
                // Classic = True\nHas Cleared Classic+ = False".
                Debug.unityLogger.Log(LOG_TAG, GetPrintedList());
                return true;
			}
			return false;
		}

		public bool HasCompletedClassic()
		{
			return data.hasClearedClassicMode;
		}

		public bool HasCompletedClassicPlus()
		{
			return data.hasClearedClassicPlusMode;
		}

		public void SetCompletedClassic(bool value)
		{
			data.hasClearedClassicMode = value;
		}

		public void SetCompletedClassicPlus(bool value)
		{
			data.hasClearedClassicPlusMode = value;
		}

        private string GetPrintedList()
        {
            string s = string.Format ("{0}:", FILE_NAME);
            s += "\nHas Cleared Classic = " + data.hasClearedClassicMode;
            s += "\nHas Cleared Classic+ = " + data.hasClearedClassicPlusMode;
            return s;
        }

        private string GetLegacyLoadDirectory()
        {
            return GameManager.GetLegacyLoadDirectory(string.Empty);
		}

        private string GetLoadDirectory()
        {
            return GameManager.GetLoadDirectory(SAVE_DATA_DIR);
        }

        private string GetSaveDirectory()
        {
            return GameManager.GetSaveDirectory(SAVE_DATA_DIR);
        }
    }
	/// <summary>
	/// With XmlSerializer, the two public fields are written as child elements of the root element.
	/// </summary>
	[System.Serializable]
	[XmlRoot]
	public class BriralioSaveData
	{
		public bool hasClearedClassicMode;
		public bool hasClearedClassicPlusMode;
	}
}
