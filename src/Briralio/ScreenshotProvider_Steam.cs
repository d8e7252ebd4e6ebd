/*
 * Same time-stepping keys as the standard provider, F8 to toggle pause and F9 to step when
 * enabled, but no key takes a screenshot here.
 */
using UnityEngine;

namespace Briralio
{
    /**
    * ScreenshotProvider_Steam
    *
    * @desc Screenshot logic, handles screenshots & time stepping for Steam
    **/
  public class ScreenshotProvider_Steam : ScreenshotProvider
  {
    #region Constructor
    public ScreenshotProvider_Steam() : base() { }
    #endregion

    #region Cleanup
    public override void Cleanup() { }
    #endregion

    #region Update
    public override void m_Update(bool enableTimeStepping)
    {

      // Step
      if (step)
      {
        step = false;
        if (!GetTimeService().ContainsPauseSource(obj))
        {
          PauseToggle();
        }
      }

      if (enableTimeStepping)
      {
        if (Input.GetKeyDown(KeyCode.F8))
        {
          PauseToggle();
        }
        else if (Input.GetKeyDown(KeyCode.F9))
        {
          Step();
        }
      }
    }
    #endregion
  }
}
