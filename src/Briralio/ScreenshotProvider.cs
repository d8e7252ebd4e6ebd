/*
 * Captures PNG screenshots and pauses or single-steps the game through the time service, using the
 * static obj as its pause source. Step sets the shared step flag and resumes if this source is
 * pausing. A subclass's m_Update sees the flag on its next call and pauses again, so one update
 * runs. The base Cleanup and m_Update do nothing; subclasses bind the keys.
 */
using System;
using System.IO;

using UnityEngine;

namespace Briralio
{
  public class ScreenshotProvider : Service
  {
    #region Protected Fields
    protected const string SCREENSHOTS_FOLDER = "Screenshots";
    protected const string SCREENSHOT_FILENAME_FORMAT = "Briralio v{0} {1}.png";
    protected const string IMAGE_EXTENSION = ".png";

    protected static int screenshotCount = 0;

    /// <summary>
    /// Static pause-source token and step flag, shared by every screenshot provider.
    /// </summary>
    protected static object obj = new object();
    protected static bool step = false;
    #endregion

    #region Constructor
    public ScreenshotProvider() : base() { }
    #endregion

    #region Cleanup
    public override void Cleanup() { }
    #endregion

    #region Update
    public virtual void m_Update(bool enableTimeStepping) { }
    #endregion

    #region Capture Logic
    protected virtual void SnapScreenshot()
    {
      // A screenshot taken while this source is pausing first advances one step.
      bool wasPaused = GetTimeService().ContainsPauseSource(obj);
      if (wasPaused)
      {
        Step();
      }
      string path = GetScreenshotsDirectory();

      ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.Screenshot, 1f, 1f);

      // The name combines the app version and a millisecond timestamp, so shots taken in different
      // milliseconds get different names.
      string screenshotName = string.Format(SCREENSHOT_FILENAME_FORMAT, VersionString, (DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss-fff")));

      path = Path.Combine(path, screenshotName);
      ScreenCapture.CaptureScreenshot(path);

      ++screenshotCount;
      Debug.Log("Exported screenshot to " + path);
    }

    protected void Step()
    {
      // Ignore if sim isn't paused
      step = true;
      // The flag is set even when not paused, so the next update pauses instead of stepping.
      if (GetTimeService().ContainsPauseSource(obj))
      {
        PauseToggle();
      }
    }

    protected void PauseToggle()
    {
      if (GetTimeService().ContainsPauseSource(obj))
      {
        GetTimeService().Resume(obj);
      }
      else
      {
        GetTimeService().Pause(obj);
      }
    }
    #endregion

    #region Accessors
    protected string GetScreenshotsDirectory()
    {
      string path = string.Empty;
      path = Path.Combine(path, SCREENSHOTS_FOLDER);
      // The folder is relative, so it is created under, and resolved against, the process's
      // current working directory; creating an existing folder does nothing.
      Directory.CreateDirectory(path);

      DirectoryInfo directory = new DirectoryInfo(path);

      return directory.FullName;
    }

    protected TimescaleProvider GetTimeService()
    {
      return ServiceLocator<TimescaleProvider>.GetService();
    }

    protected string VersionString
    {
      get
      {
        return string.Format("{0}", Application.version);
      }
    }
    #endregion
  }
}
