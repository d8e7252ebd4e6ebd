/*
 * Persistence service whose base save and load do nothing, with helpers that subclasses can use.
 * It picks file extensions by the default serialization method, checks whether a file exists,
 * finds a file name that avoids overwriting and encrypts strings to Base64. The public
 * DeserializeFromFile joins directory and name and calls the protected path overload, which
 * subclasses override. OnSerializeGlobal is static, so its listeners hear every instance that
 * calls FireOnSerialize.
 */
using UnityEngine;
using System.IO;

using System;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using System.Text;
using System.Security.Cryptography;

using Debug = UnityEngine.Debug;

namespace Briralio 
{
  /**
  * SerializationProvider
  *
  * @desc Responsible for serializing and deserializng objects
  * @notes Base implementation does nothing
  **/

  public class SerializationProvider : Service
  {
    #region Fields
    protected const string BINARY_SUFFIX = ".dat";
    protected const string XML_SUFFIX = ".xml";
    protected const string JSON_SUFFIX = ".json";
    /// <summary>
    /// Rich-text console formats: saving takes three arguments and loading takes two.
    /// </summary>
    protected const string SAVE_LOG_FORMAT = "<color=green> Saving ({0})<i>{1}</i> at <b>{2}</b> </color>";
    protected const string LOAD_LOG_FORMAT = "<color=green> Loading <i>{0}</i> at <b>{1}</b> </color>";

    protected const string LOG_TAG = "Serialization Provider";
    protected const string NULL = "<color=red>NULL</color>";

    // Protected Static Properties
    protected static ILogger m_Logger = new Logger(Debug.unityLogger);
    /// <summary>
    /// Follows the shared logger's logEnabled switch.
    /// </summary>
    protected static bool ShouldLog { get { return m_Logger.logEnabled; } }

    // Encrypting passcode
    private static readonly string PrivateKey = "YOUR_PRIVATE_KEY";
    #endregion

    #region Public Fields
    public SerializationMethod DefaultSaveType { get; private set; }
    #endregion

    #region Events
    public static event EventHandler OnSerializeGlobal;
    #endregion

    #region Constructor
    /// <summary>
    /// Binary is the default method, which gives the .dat extension.
    /// </summary>
    public SerializationProvider() : this(SerializationMethod.Binary) { }
    public SerializationProvider(SerializationMethod method)
    {
      DefaultSaveType = method;
    }
    #endregion

    #region Cleanup
    public override void Cleanup() { }
    #endregion

    #region Save/Load
    public virtual void SerializeToFile<T>(T obj, string fileName, string directory, bool overwrite = true)
    {
      // Do nothing
    }

    /// <summary>
    /// The base load returns null, the default for a class.
    /// </summary>
    protected virtual T DeserializeFromFile<T>(string path) where T : class
    {
      return default(T);
    }

    public virtual T DeserializeFromFile<T>(string fileName, string directory) where T : class
    {
      string path = Path.Combine(directory, fileName);
      return DeserializeFromFile<T>(path);
    }
    #endregion

    #region Public Methods
    protected void FireOnSerialize()
    {
      OnSerializeGlobal.Fire(this, EventArgs.Empty);
    }

    public bool Exists(string path)
    {
      // path is expected without an extension; the default method's extension is appended.
      return File.Exists(path + GetFileExtension());
    }
    #endregion

    #region Private Methods
    private string GetPathPreventingOverwrite(string path, string fileName)
    {
      // path is concatenated, not combined, so it must end with its separator. Only the last dot
      // splits off the extension, so fileName needs a dot. With save.dat present it tries
      // save[1].dat, then save[2].dat, until a name is free.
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

    #region Accessors
    protected string GetFileExtension()
    {
      return GetFileExtension(DefaultSaveType);
    }

    protected string GetFileExtension(SerializationMethod method)
    {
      switch (method)
      {
        case SerializationMethod.Xml:
          return XML_SUFFIX;
        case SerializationMethod.JSON:
          return JSON_SUFFIX;
        // Binary and any other method fall back to .dat.
        default:
          return BINARY_SUFFIX;
      }
    }
    #endregion

    #region Encrypt & Decrypt
    protected string EncryptData(string toEncrypt)
    {
      // UTF-8 text is encrypted and returned as Base64, so the result can be stored as plain text.
      byte[] toEncryptArray = Encoding.UTF8.GetBytes(toEncrypt);

      RijndaelManaged rDel = CreateRijndaelManaged();
      ICryptoTransform cTransform = rDel.CreateEncryptor();
      byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

      return Convert.ToBase64String(resultArray, 0, resultArray.Length);
    }

    protected string DecryptData(string toDecrypt)
    {
      byte[] toEncryptArray = Convert.FromBase64String(toDecrypt);

      RijndaelManaged rDel = CreateRijndaelManaged();
      ICryptoTransform cTransform = rDel.CreateDecryptor();
      byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

      // Zero padding is removed by trimming NUL characters, so a plaintext that itself ends in NUL
      // characters comes back without them.
      return Encoding.UTF8.GetString(resultArray).TrimEnd('\0');
    }

    private RijndaelManaged CreateRijndaelManaged()
    {
      byte[] keyArray = Encoding.UTF8.GetBytes(PrivateKey);

      RijndaelManaged rDel = new RijndaelManaged();

      // This defines the encryption parameters
      const int byteLength = 128 / 8;
      // Only the first 16 UTF-8 bytes of the key are used, giving a 128-bit key; Array.Copy throws
      // if the key encodes to fewer bytes.
      byte[] tempPrivateKeyBytes = new byte[byteLength];
      Array.Copy(keyArray, 0, tempPrivateKeyBytes, 0, byteLength);

      // Private Key
      rDel.Key = tempPrivateKeyBytes;
      rDel.IV = new byte[byteLength];

      rDel.Mode = CipherMode.CBC;
      // Zero padding fills the last block with zero bytes, which DecryptData trims off.
      rDel.Padding = PaddingMode.Zeros;
      return rDel;
    }
    #endregion
  }
}
