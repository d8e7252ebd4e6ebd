/*
 * Fallback settings service that stores nothing. Revert, Apply, ToggleSetting and SetToggleSetting
 * only log an error. GetToggleSettingValue reports every toggle as on, and GetToggleTask returns
 * no task.
 */
using UnityEngine;
using System;

namespace Briralio
{
  public class SettingsProvider : Service
  {
    #region Constructor
    public SettingsProvider() : base() { }
    #endregion

    #region Cleanup
    public override void Cleanup() { }
    #endregion

    #region Revert/Apply
    public virtual void Revert()
    {
      Debug.unityLogger.LogError("SettingsProvider", "Trying to Revert settings changes with a null service provider!");
      /* Do nothing */
    }

    public virtual void Apply()
    {
      Debug.unityLogger.LogError("SettingsProvider", "Trying to Apply settings changes with a null service provider!");
      /* Do nothing */
    }
    #endregion

    #region Get/Set
    /// <summary>
    /// Returns true, so a caller of this base service treats each toggle as enabled.
    /// </summary>
    public virtual bool GetToggleSettingValue(ToggleSettingType type)
    {
      /* Do nothing */
      return true;
    }

    public virtual void ToggleSetting(ToggleSettingType type)
    {
      Debug.unityLogger.LogError("SettingsProvider", "Trying to Toggle setting type " + type + " changes with a null service provider!");
      /* Do nothing */
    }

    public virtual void SetToggleSetting(ToggleSettingType type, bool value)
    {
      Debug.unityLogger.LogError("SettingsProvider", "Trying to Set setting type " + type + " with a null service provider!");
      /* Do nothing */
    }

    /// <summary>
    /// Returns null, so callers must check before invoking the task.
    /// </summary>
    public virtual Action<bool> GetToggleTask(ToggleSettingType type)
    {
      /* Do nothing */
      return null;
    }
    #endregion
  }
}
