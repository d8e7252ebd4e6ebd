/*
 * Saves objects to files and loads them back, using either BinaryFormatter or an XML form that is
 * passed through EncryptData/DecryptData on the way to and from disk. Saving goes from
 * SerializeToFile to Save, which works out the target path and then dispatches on the
 * serialization method. Loading goes from DeserializeFromFile to Load, which appends the method's
 * extension and dispatches the same way. An XmlSerializerNamespaces instance is created on first
 * XML use and then shared by every later XML write.
 */
using UnityEngine;
using System.IO;

using System;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using System.Text;
using System.Security.Cryptography;

using Debug = UnityEngine.Debug;

namespace Briralio 
{
  /**
  * SerializationProvider_Standard
  *
  * @desc Responsible for serializing and deserializng objects
  * @notes PC / MAC implementation
  **/
  public class SerializationProvider_Standard : SerializationProvider
  {
    /// <summary>
    /// Created lazily by CreateXmlSerializerNamespaces; the XML save methods check it for null
    /// before use.
    /// </summary>
    private XmlSerializerNamespaces XSN;

    #region Constructor
    public SerializationProvider_Standard() : this(SerializationMethod.Xml) { }
    public SerializationProvider_Standard(SerializationMethod method) : base(method)
    {
      // Do nothing
    }
    #endregion

    #region Cleanup
    public override void Cleanup() { }
    #endregion

    #region Save/Load
    /// <summary>
    /// Returns without saving or firing the event when the directory does not exist. It always
    /// saves as Xml, whatever method was passed to the constructor.
    /// </summary>
    public override void SerializeToFile<T>(T obj, string fileName, string directory, bool overwrite = true)
    {
      if (!Directory.Exists(directory))
      {
        return;
      }

      FireOnSerialize();

      Save<T>(obj, fileName, directory, SerializationMethod.Xml, overwrite);
    }

    /// <summary>
    /// The file name is given without an extension; GetFileExtension adds one based on the method.
    /// When overwrite is false and the file exists, a numbered variant of the name is used instead.
    /// </summary>
    private void Save<T>(T obj, string fileName, string directory, SerializationMethod method, bool overwrite = true)
    {
      string newFileName = fileName + GetFileExtension(method);
      string path = Path.Combine(directory, newFileName);

      if (!overwrite)
      {
        if (File.Exists(path))
        {
          path = GetPathPreventingOverwrite(directory + Path.DirectorySeparatorChar, newFileName);
        }
      }

      if (ShouldLog)
      {
        m_Logger.Log(LOG_TAG, string.Format(SAVE_LOG_FORMAT, typeof(T).Name, newFileName, path));
      }

      try
      {
        switch (method)
        {
          case SerializationMethod.Binary:
            using (FileStream stream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Write))
            {
              BinaryFormatter b = new BinaryFormatter();
              b.Serialize(stream, obj);
            }
            return;
          case SerializationMethod.Xml:
            SaveXmlEncrypt<T>(obj, path);
            return;
          default:
            throw new Exception("Invalid Formatter option");
        }
      }
      catch (SerializationException e)
      {
        string message = string.Format("Unable to serialize {0} into file {1}", obj, directory);
        throw new Exception(message, e);
      }
    }

    /// <summary>
    /// Serializes to memory first so the whole XML text can go through EncryptData before being
    /// written. FileMode.Create truncates any existing file.
    /// </summary>
    private void SaveXmlEncrypt<T>(T obj, string path)
    {
      if(XSN == null)
      {
        CreateXmlSerializerNamespaces();
      }

      XmlSerializer serializer = new XmlSerializer(typeof(T));
      using (MemoryStream ms = new MemoryStream())
      {
        XmlWriter writer = XmlWriter.Create(ms, new XmlWriterSettings
        {
          Encoding = Encoding.UTF8,
          Indent = true,
          IndentChars = "    ",
          OmitXmlDeclaration = true
        });
        serializer.Serialize(writer, obj, XSN);
        writer.Flush();

        ms.Flush();
        // Rewinds so the reader sees the XML just written rather than the end of the stream.
        ms.Position = 0;

        StreamReader reader = new StreamReader(ms);
        string text = reader.ReadToEnd();

        FileStream stream = new FileStream(path , FileMode.Create);
        StreamWriter sw = new StreamWriter(stream);
        sw.WriteLine(EncryptData(text));

        writer.Close();
        sw.Close();

        stream.Close();
      }
    }

    private void SaveXml<T>(T obj, string path)
    {
      if (XSN == null)
      {
        CreateXmlSerializerNamespaces();
      }

      XmlSerializer serializer = new XmlSerializer(typeof(T));
      Stream stream = new FileStream(path, FileMode.Create);
      XmlWriter writer = new XmlTextWriter(stream, Encoding.UTF8) {
        Formatting = Formatting.Indented,
        Indentation = 4
      };
      writer.Settings.OmitXmlDeclaration = true;
      serializer.Serialize(writer, obj, XSN);
      writer.Close();
    }

    /// <summary>
    /// Tries the Xml file first and falls back to DefaultSaveType only when that returns null. Here
    /// path is the full path without an extension.
    /// </summary>
    protected override T DeserializeFromFile<T>(string path)
    {
      T toLoad = default(T);
      toLoad = Load<T>(path, SerializationMethod.Xml);
      
      if( toLoad == null)
      {
        toLoad = Load<T>(path, DefaultSaveType);
      }

      return toLoad;
    }

    /// <summary>
    /// The parameter named directory is really a path without an extension. A missing file gives
    /// null rather than an exception.
    /// </summary>
    private T Load<T>(string directory, SerializationMethod method) where T : class
    {
      string path = directory + GetFileExtension(method);

      if (ShouldLog)
      {
        m_Logger.Log(LOG_TAG, string.Format(LOAD_LOG_FORMAT, typeof(T).Name, path));
      }

      if (!File.Exists(path))
      {
        return null;
      }

      try
      {
        switch (method)
        {
          case SerializationMethod.Binary:
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
              IFormatter formatter = new BinaryFormatter();
              object deserialized = formatter.Deserialize(stream);

              // Rejects data that deserializes to another type. This ArgumentException is not
              // caught by the SerializationException handler below.
              if (!(deserialized is T))
              {
                throw new ArgumentException("Bad Data File");
              }

              return deserialized as T;
            }
          case SerializationMethod.Xml:
            return LoadXmlDecrypt<T>(path);
          default:
            throw new Exception("Invalid Formatter option");
        }
      }
      catch (SerializationException e)
      {
        string message = string.Format("Unable to deserialize {0} from file {1}", typeof(T), path);
        throw new Exception(message, e);
      }
    }

    /// <summary>
    /// Reads plain, unencrypted XML. A deserialization failure is logged and returns default(T)
    /// instead of throwing.
    /// </summary>
    public T LoadXml<T>(string path)
    {
      XmlSerializer serializer = new XmlSerializer(typeof(T));
      Stream stream = new FileStream(path, FileMode.Open);
      using (XmlReader reader = new XmlTextReader(stream))
      {
        try
        {
          T t = (T)serializer.Deserialize(reader);
          return t;
        }
        catch
        {
          Debug.LogError("Failed to deserialize data at "+path);
        }
      }
      return default(T);
    }

    /// <summary>
    /// Reverses SaveXmlEncrypt: it reads the whole file, decrypts it, then deserializes. A missing
    /// file, a decryption failure or bad XML all log and return default(T).
    /// </summary>
    public T LoadXmlDecrypt<T>(string path)
    {
      T rValue = default(T);
      if (File.Exists(path))
      {
        string text;
        using (StreamReader reader = new StreamReader(path))
        {
          try
          {
            text = DecryptData(reader.ReadToEnd());
            // Writes the decrypted text to the Unity log.
            Debug.Log(text);
          }
          catch
          {
            Debug.LogError("Failed to deserialize data at " + path);
            return rValue;
          }
        }

        MemoryStream ms = new MemoryStream();
        // AutoFlush makes the text reach the MemoryStream before it is rewound and read; without
        // it the serializer could see an empty stream.
        using (StreamWriter sw = new StreamWriter(ms) { AutoFlush = true })
        {
          try
          {
            sw.WriteLine(text);
            ms.Position = 0;
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            rValue = (T)serializer.Deserialize(ms);
          }
          catch
          {
            Debug.LogError("Failed to deserialize data at " + path);
          }
        }
      }
      else
      {
        Debug.LogWarning("File " + path + " does not exist!");
      }
      return rValue;
    }

    /// <summary>
    /// Has no error handling, so XML that does not parse throws to the caller.
    /// </summary>
    public T LoadXmlFromText<T>( string text)
    {
      XmlSerializer serializer = new XmlSerializer(typeof(T));
      return (T)(serializer.Deserialize(new StringReader(text)));
      
    }

    private void CreateXmlSerializerNamespaces()
    {
      XSN = new XmlSerializerNamespaces();
      // Mapping the empty prefix to the empty namespace stops XmlSerializer from adding xmlns:xsi
      // and xmlns:xsd attributes to the root element.
      XSN.Add(string.Empty, string.Empty);
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// The path argument must already end with a directory separator, because it is joined to the
    /// name by plain concatenation. The extension is the text after the last dot, so "a.b.sav"
    /// keeps ".sav" and its base is "a.b".
    /// </summary>
    private string GetPathPreventingOverwrite(string path, string fileName)
    {
      int count = 1;
      string newName = fileName;
      string[] split = newName.Split(new char[] { '.' });
      string ext = "." + split[split.Length - 1];
      string namewithoutExt = newName.Substring(0, newName.Length - ext.Length);

      // Increment count until filename without existing extension exists
      while (File.Exists(path + newName))
      {
        newName = namewithoutExt + "[" + count.ToString() + "]" + ext;
        ++count;
      }

      return path + newName;
    }
    #endregion
  }
}
