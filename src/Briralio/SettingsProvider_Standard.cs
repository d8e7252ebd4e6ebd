namespace Briralio
{
  /// <summary>
  /// The settings service registered by the platform controller. Nothing reads or changes toggle
  /// settings yet, so it keeps the base members.
  /// </summary>
  public class SettingsProvider_Standard : SettingsProvider
  {
    #region Constructor
    public SettingsProvider_Standard() : base() { }
    #endregion

    #region Cleanup
    public override void Cleanup() { }
    #endregion
  }
}
