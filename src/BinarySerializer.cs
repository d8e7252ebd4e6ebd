using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Debug = UnityEngine.Debug;

public static class BinarySerializer
{
    public static void Save(object data, string path)
	{
        if (data == null)
        {
            Debug.LogError("Attempting to Save a null object!?");
            return;
        }
        Debug.Log("DataSerializer: Saving " + path + "...");
		string filePath = 
		#if  !UNITY_EDITOR && (UNITY_ANDROID || UNITY_IOS) 
		PathUtility.LegacyPersistentSavePath(path)
		#else 
		path 
		#endif 
		;
		Stream stream = File.Open(filePath, FileMode.Create);
		BinaryFormatter bFormatter = new BinaryFormatter();
		bFormatter.Serialize(stream, data);
		stream.Close();
	}

    public static bool Load(out object data, string path)
    {
        Debug.Log("DataSerializer: Attempting to load " + path + "...");
        string filepath =
        #if !UNITY_EDITOR && (UNITY_ANDROID || UNITY_IOS) 
        PathUtility.LegacyPersistentSavePath(path)
        #else 
        path 
        #endif 
        ;

        if (!File.Exists(filepath))
        {
            data = null;
            return false;
        }

        Stream stream = File.Open(filepath, FileMode.Open);
        BinaryFormatter bFormatter = new BinaryFormatter();

        try
        {
            data = bFormatter.Deserialize(stream);
        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.LogError("Exception while loading " + filepath + ": " + e.Message + " : " + e.InnerException);
            data = null;
        }
        stream.Close();

        return (data != null);
    }

    public static bool Load<T>(out T data, string path) where T : class
    {
        object objData;
        if (Load(out objData, path))
        {
            data = objData as T;
            return true;
        }

        data = null;
        return false;
    }
}
