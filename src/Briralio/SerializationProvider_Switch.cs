using UnityEngine;

using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using System.Security.Cryptography;

using Debug = UnityEngine.Debug;

namespace Briralio
{
  /**
  * SerializationProvider_Switch
  *
  * @desc Responsible for serializing and deserializng switch-based data
  **/
  public class SerializationProvider_Switch : SerializationProvider
  {
    #region Constructor
    /**
    * SerializationProvider_Switch
    *
    * @desc Basic constructor with no properties passed
    * @return void
    */
    public SerializationProvider_Switch() : base() { }
    #endregion

    #region Cleanup
    /// <summary>
    /// Base behaviour only. Saving does nothing and loading returns null.
    /// </summary>
    public override void Cleanup()
    {
      base.Cleanup();
    }
    #endregion
  }
}
