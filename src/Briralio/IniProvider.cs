/*
 * Base for the ini settings service. It declares the section and key enums, default values as
 * constants and an in-memory table of section to key to value. In the base class every read
 * returns an empty string and every write, populate and file write does nothing; subclasses supply
 * the behavior. GetAllValuesString renders the table for logging. The file path comes from
 * GameManager with no subdirectory, unlike the save-data classes.
 */
using System;
using System.Collections.Generic;

namespace Briralio
{
	public class IniProvider : Service, IService
	{
        /// <summary>
        /// Never set in the base class; only subclasses can give it meaning.
        /// </summary>
        protected bool IsInitialized;

        public IniProvider()
		{

		}

		public override void Cleanup()
		{
			
		}

        protected virtual bool HasIniFile()
        {
            return false;
        }

		/// <summary>
		/// Returns an empty string, so callers that parse the result must handle an empty value.
		/// </summary>
		public virtual String IniReadValue(Enum _Section, Enum _Key)
		{
			return string.Empty;
		}

		public virtual String IniReadValue(Enum _Section, String _Key)
		{
			return string.Empty;
		}

		public virtual String IniReadValue(string _Section, string _Key)
		{
			return string.Empty;
		}

		public virtual void IniWriteValue(string _Section, string _Key, string _Value)
		{

		}

		public virtual void IniWriteValue(Enum _Section, Enum _Key, string _Value)
		{
			
		}

        protected virtual void PopulateIni(Enum _Section, Enum _Key, string _Value)
		{

		}

        protected virtual void PopulateIni(string section, string key, string _Value)
        {

        }

		protected virtual void WriteIni()
		{

		}

		protected string GetAllValuesString()
		{
			string s = "Applying ini file...";
            // Output follows dictionary enumeration order. For example, section "Game" holding SFX
            // = "1" gives "Applying ini file...\n\tGame:\n\t\tSFX = 1".
            foreach (var sectionPair in IniDictionary)
			{
				s += "\n\t" + sectionPair.Key + ":";
				foreach(var keyValPair in sectionPair.Value)
				{
					s += "\n\t\t" + keyValPair.Key + " = " + keyValPair.Value;
				}
			}
			return s;
		}

        public enum Sections
        {
            System,
            Time,
            Game,
        }
        public enum SystemKeys
        {
            TargetFramerate,
            VSyncCount,
            EnforceAspectRatio,
        }

        public enum TimeKeys
        {
            Timescale,
            FixedTimestep,
            MaxAllowedTimestep,
            MaxParticleTime,
        }

        public enum GameKeys
        {
            FriendlyFire,
            Popups,
            SFX,
            Music,
            Rumble,
            ArcadeInput,
            CameraShake,
            DoubleTapSprintWindow,
            DoubleTapRollWindow,
            SfxPanFactor,
            AchievementPerks,
        }

		/// <summary>
		/// Created with the field initializer, so it is never null, though it stays empty unless a
		/// subclass fills it.
		/// </summary>
		protected Dictionary<string, Dictionary<string, string>> IniDictionary = new Dictionary<string, Dictionary<string, string>>();

		protected const int TARGET_FPS = 60;
		protected const int VSYNC_COUNT = 0;
		protected const int FRIENDLY_FIRE = 1;
		protected const int FULLSCREEN = 1;
		protected const int ENFORCE_ASPECT = 1;
		protected const float GAME_SPEED = 1f;
		protected const float MAX_TIMESTEP = 0.333333343f;
		protected const float FIXED_TIMESTEP = 0.02f;
		protected const float MAX_PARTICLE_TIME = 0.03f;
        /// <summary>
        /// Toggle values are stored as the strings "1" and "0", and fractional settings as decimal
        /// strings.
        /// </summary>
        protected const string ON = "1", OFF = "0", DEFAULT_RUMBLE = "0.5", DEFAULT_MUSIC = "0.5", DEFAULT_CAMERA_SHAKE = "0.5", MAX_VOLUME = "1";
        /// <summary>
        /// Takes the version as {0}.
        /// </summary>
        protected const string INI_PREPEND_FORMAT = "; Briralio! v{0} INI";
		protected const string VERSION_DIR = "Vanilla";
		protected const string FILE_NAME  = "Briralio!.ini";
        protected const string LOG_TAG = "Ini Provider";

		/// <summary>
		/// No subdirectory is passed, so the ini file is read from GameManager's base load
		/// directory.
		/// </summary>
		protected string GetLoadDirectory()
        {
            return GameManager.GetLoadDirectory();
        }

		protected string GetSaveDirectory()
		{
            return GameManager.GetSaveDirectory();
		}
	}
}
