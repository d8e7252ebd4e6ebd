/*
 * Loads a key/value settings file into a section → key → value dictionary, adds defaults for
 * missing keys, writes the merged result back, and applies the values to game, audio, input,
 * rendering and timing settings. The constructor triggers loading through HasIniFile. That method
 * parses the file, adds the defaults, rewrites the file and sets IsInitialized. The constructor
 * then runs InitSection for Game, System and Time, and each one reads its values through
 * IniReadValue. The public read and write methods call HasIniFile first whenever IsInitialized is
 * false, so the dictionary is always filled before use.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Briralio
{
    public class IniProvider_Standard : IniProvider
    {
        public IniProvider_Standard()
        {
            // Short-circuiting means HasIniFile runs only when nothing is loaded yet. The log line
            // appears only when that call found no file, while defaults are still filled in and
            // written either way.
            if (!IsInitialized && !HasIniFile())
            {
                Debug.unityLogger.Log(LOG_TAG, "No .ini file found");
            }
            // init each section
            InitSection(Sections.Game);
            InitSection(Sections.System);
            InitSection(Sections.Time);

            // Runs after every section has been applied, so the logged values are the same
            // dictionary contents InitSection just read.
            Debug.unityLogger.Log(LOG_TAG, GetAllValuesString());
        }

        /// <summary>
        /// Applies one section's values to the running game. A missing key makes IniReadValue
        /// return null, and TryParse returns false for null or malformed text, so that setting
        /// keeps its current value and no error is raised. Any section other than Game, System and
        /// Time falls to the empty default case.
        /// </summary>
        void InitSection(Sections section)
        {
            switch (section)
            {
                case Sections.Game:
                    {
                        float fResult;
                        int iResult;
                        // Integer flags count as on for any value above zero. "2" turns friendly
                        // fire on, while "0" or "-1" turns it off.
                        if (int.TryParse(IniReadValue(section, GameKeys.FriendlyFire), out iResult))
                        {
                            GameManager.friendlyFire = iResult > 0;
                        }
                        if (int.TryParse(IniReadValue(section, GameKeys.Popups), out iResult))
                        {
                            GameManager.SetPopups(iResult > 0);
                        }
                        // SFX, Music, Rumble and CameraShake parse with the invariant culture, so
                        // stored text such as "0.5" is read with a dot as the decimal separator
                        // whatever the system locale.
                        if (float.TryParse(IniReadValue(section, GameKeys.SFX), NumberStyles.Float, CultureInfo.InvariantCulture, out fResult))
                        {
                            ServiceLocator<SFXProvider>.GetService().SetVolume01(fResult);
                        }
                        if (float.TryParse(IniReadValue(section, GameKeys.Music), NumberStyles.Float, CultureInfo.InvariantCulture, out fResult))
                        {
                            ServiceLocator<MusicProvider>.GetService().SetVolume01(fResult);
                        }
                        if (float.TryParse(IniReadValue(section, GameKeys.Rumble), NumberStyles.Float, CultureInfo.InvariantCulture, out fResult))
                        {
                            ServiceLocator<RumbleProvider>.GetService().SetRumble01(fResult);
                        }
                        if (float.TryParse(IniReadValue(section, GameKeys.CameraShake), NumberStyles.Float, CultureInfo.InvariantCulture, out fResult))
                        {
                            ServiceLocator<CameraShakeProvider>.GetService().SetRumble01(fResult);
                        }
                        // The two double-tap multipliers and the pan factor are clamped to 0..1
                        // before use, so "1.5" becomes 1 and "-0.2" becomes 0.
                        if (float.TryParse(IniReadValue(section, GameKeys.DoubleTapSprintWindow), out fResult))
                        {
                            InputManager.doubleTapSprintWindowMultiplier = Mathf.Clamp01(fResult);
                        }
                        if (float.TryParse(IniReadValue(section, GameKeys.DoubleTapRollWindow), out fResult))
                        {
                            InputManager.doubleTapRollWindowMultiplier = Mathf.Clamp01(fResult);
                        }
                        if (float.TryParse(IniReadValue(section, GameKeys.SfxPanFactor), out fResult))
                        {
                            SFXProvider.panFactor = Mathf.Clamp01(fResult);
                        }
                        if (int.TryParse(IniReadValue(section, GameKeys.AchievementPerks), out iResult))
                        {
                            AchievementProvider.shouldUsePerks = iResult > 0;
                        }
                        // ArcadeInput, like EnforceAspectRatio below, is on only for exactly 1, so
                        // "2" turns it off. The flags above accept any positive value.
                        if (int.TryParse(IniReadValue(section, GameKeys.ArcadeInput), out iResult))
                        {
                            InputManager.SetArcadeInput(iResult == 1);
                        }
                    }
                    break;
                case Sections.System:
                    {
                        int iResult;
                        if (int.TryParse(IniReadValue(section, SystemKeys.EnforceAspectRatio), out iResult))
                        {
                            GameManager.SetEnforceAspect(iResult == 1);
                        }
                        if (int.TryParse(IniReadValue(section, SystemKeys.TargetFramerate), out iResult))
                        {
                            // The framerate is passed on without clamping, so any integer the file
                            // holds reaches SetTargetFPS.
                            GameManager.SetTargetFPS(iResult);
                        }
                        if (int.TryParse(IniReadValue(section, SystemKeys.VSyncCount), out iResult))
                        {
                            // vSyncCount is limited to 0..2: "5" becomes 2 and "-1" becomes 0.
                            iResult = Mathf.Clamp(iResult, 0, 2);
                            QualitySettings.vSyncCount = iResult;
                        }
                    }
                    break;
                case Sections.Time:
                    {
                        float fResult;
                        // Timing values are applied exactly as parsed, with no range check, to
                        // Unity's fixed step, maximum frame step and maximum particle step.
                        if (float.TryParse(IniReadValue(section, TimeKeys.FixedTimestep), out fResult))
                        {
                            Time.fixedDeltaTime = fResult;
                        }
                        if (float.TryParse(IniReadValue(section, TimeKeys.MaxAllowedTimestep), out fResult))
                        {
                            Time.maximumDeltaTime = fResult;
                        }
                        if (float.TryParse(IniReadValue(section, TimeKeys.MaxParticleTime), out fResult))
                        {
                            Time.maximumParticleDeltaTime = fResult;
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Despite the name, this is the loader. It parses the file from the load directory if it
        /// exists, then always merges defaults, rewrites the file through WriteIni and marks the
        /// provider initialized. It returns true only when the file existed and was read to the
        /// end. A missing folder or file gives false, yet the dictionary still ends up filled with
        /// defaults.
        /// </summary>
        protected override bool HasIniFile()
        {
            bool bReturn = false;
            var folder = GetLoadDirectory();
            var path = Path.Combine(folder, FILE_NAME);
            Debug.unityLogger.Log(LOG_TAG, string.Format("Searching for .ini at {0}", path));
            if (Directory.Exists(folder))
            {
                if (File.Exists(path))
                {
                    using (StreamReader streamReader = new StreamReader(path))
                    {
                        string Line;
                        // The section name carries over from line to line until the next header.
                        // Key and value are replaced for each key/value line.
                        string currentRoot = string.Empty, currentKey = string.Empty, currentValue = string.Empty;

                        while ((Line = streamReader.ReadLine()) != null)
                        {
                            // After trimming, blank lines and lines starting with ';' are treated
                            // as comments and skipped.
                            Line = Line.Trim();
                            if (string.IsNullOrEmpty(Line) || Line.StartsWith(";"))
                            {
                                continue;
                            }

                            // A bracketed line such as "[Game]" makes "Game" the current section.
                            // It also clears the key, so the check below adds no entry for the
                            // header line itself.
                            if (Line.StartsWith("[") && Line.EndsWith("]"))
                            {
                                currentRoot = Line.Substring(1, Line.Length - 2);
                                currentKey = string.Empty;
                                currentValue = string.Empty;
                            }
                            else
                            {
                                // Only the parts before and after the first '=' are used. "Music =
                                // 0.5" gives key "Music" and value "0.5", and for "a = b = c" the
                                // value is "b". A line with no '=' is ignored.
                                var split = Line.Split('=');
                                if (split.Length < 2)
                                {
                                    continue;
                                }
                                currentKey = split[0].Trim();
                                currentValue = split[1].Trim();
                            }

                            // This skips header lines, any key/value line that comes before the
                            // first section header, and entries with an empty key or value such as
                            // "Music =". Those keys then receive their default later.
                            if (currentRoot == string.Empty || currentKey == string.Empty || currentValue == string.Empty)
                            {
                                continue;
                            }
                            // A key repeated within one section overwrites its earlier value
                            // through PopulateIni.
                            PopulateIni(currentRoot, currentKey, currentValue);
                        }
                        bReturn = true;
                    }
                }
            }
            // Runs whether or not a file was found, so every expected key exists afterwards. It
            // also writes the merged values out through WriteIni.
            PopulateDefaultValues();
            // Once this is set, the read and write methods below stop calling HasIniFile again.
            IsInitialized = true;
            return bReturn;
        }

        /// <summary>
        /// The enum overloads use member names as section and key strings, so renaming an enum
        /// member changes which entry in the file it reads.
        /// </summary>
        public override string IniReadValue(System.Enum _Section, System.Enum _Key)
        {
            if (!IsInitialized)
            {
                HasIniFile();
            }
            return IniReadValue(_Section.ToString(), _Key.ToString());
        }

        public override string IniReadValue(Enum _Section, string _Key)
        {
            if (!IsInitialized)
            {
                HasIniFile();
            }
            return IniReadValue(_Section.ToString(), _Key);
        }

        /// <summary>
        /// Returns null when either the section or the key is absent. InitSection relies on
        /// TryParse failing on null so that current settings are kept.
        /// </summary>
        public override string IniReadValue(string _Section, string _Key)
        {
            if (!IsInitialized)
            {
                HasIniFile();
            }
            if (IniDictionary.ContainsKey(_Section) && IniDictionary[_Section].ContainsKey(_Key))
            {
                return IniDictionary[_Section][_Key];
            }
            return null;
        }

        /// <summary>
        /// Stores the value in memory, then rewrites the whole file with every section, so each
        /// call costs a full file write.
        /// </summary>
        public override void IniWriteValue(string _Section, string _Key, string _Value)
        {
            if (!IsInitialized)
            {
                HasIniFile();
            }
            PopulateIni(_Section, _Key, _Value);
            WriteIni();
        }

        public override void IniWriteValue(Enum _Section, Enum _Key, string _Value)
        {
            IniWriteValue(_Section.ToString(), _Key.ToString(), _Value);
        }

        protected override void PopulateIni(Enum _Section, Enum _Key, string _Value)
        {
            var section = _Section.ToString();
            var key = _Key.ToString();
            PopulateIni(section, key, _Value);
        }

        /// <summary>
        /// Inserts or overwrites one entry and creates the section's inner dictionary on first use.
        /// That inner dictionary uses the default case-sensitive string comparer, so "music" and
        /// "Music" would be separate keys.
        /// </summary>
        protected override void PopulateIni(string section, string key, string _Value)
        {
            if (IniDictionary.ContainsKey(section))
            {
                if (IniDictionary[section].ContainsKey(key))
                {
                    IniDictionary[section][key] = _Value;
                }
                else
                {
                    IniDictionary[section].Add(key, _Value);
                }
            }
            else
            {
                var dictionary = new Dictionary<string, string>()
                {
                    { key, _Value }
                };
                IniDictionary.Add(section, dictionary);
            }
        }

        /// <summary>
        /// Overwrites the file in the save directory, which need not be the load directory
        /// HasIniFile reads. It writes a version header line, then each section as "[Name]"
        /// followed by "Key = Value" lines, in the dictionary's enumeration order.
        /// </summary>
        protected override void WriteIni()
        {
            var folder = GetSaveDirectory();
            var path = Path.Combine(folder, FILE_NAME);
            using (StreamWriter streamWriter = new StreamWriter(path))
            {
                streamWriter.WriteLine(string.Format(INI_PREPEND_FORMAT, VersionUtility.GetVersionString));
                foreach (var section in IniDictionary)
                {
                    streamWriter.WriteLine("[" + section.Key.ToString() + "]");
                    foreach (System.Collections.Generic.KeyValuePair<string, string> nested_kvp in section.Value)
                    {
                        // Line breaks inside a value become spaces, so each entry stays on one
                        // line and reads back as a single key/value pair.
                        string value = nested_kvp.Value.ToString();
                        // Strip new lines
                        value = value.Replace(System.Environment.NewLine, " ");
                        // Also covers "\r\n" on platforms where Environment.NewLine is only "\n".
                        value = value.Replace("\r\n", " ");
                        streamWriter.WriteLine(nested_kvp.Key.ToString() + " = " + value);
                    }
                }
            }
        }

        /// <summary>
        /// Fills in missing Game, System and Time keys, then writes the file so the defaults appear
        /// in it. The shared nested and value variables serve only as scratch outputs for
        /// TryGetValue.
        /// </summary>
        void PopulateDefaultValues()
        {
            Dictionary<string, string> nested = null;

            string value = string.Empty;
            PopulateDefaultValues(Sections.Game, ref nested, ref value);
            PopulateDefaultValues(Sections.System, ref nested, ref value);
            PopulateDefaultValues(Sections.Time, ref nested, ref value);
            WriteIni();
        }

        /// <summary>
        /// A key already present keeps its text even if that text doesn't parse; only absent keys
        /// get a default. When the whole section is missing, every default is added. The same
        /// defaults appear in both branches, so a changed default must be edited in both places.
        /// </summary>
        void PopulateDefaultValues(Sections section, ref Dictionary<string, string> nested, ref string value)
        {
            switch (section)
            {
                case Sections.Game:
                    if (IniDictionary.TryGetValue(section.ToString(), out nested))
                    {
                        if (!nested.TryGetValue(GameKeys.FriendlyFire.ToString(), out value))
                        {
                            PopulateIni(section, GameKeys.FriendlyFire, 1.ToString());
                        }
                        if (!nested.TryGetValue(GameKeys.Music.ToString(), out value))
                        {
                            PopulateIni(section, GameKeys.Music, "0.5");
                        }
                        if (!nested.TryGetValue(GameKeys.SFX.ToString(), out value))
                        {
                            PopulateIni(section, GameKeys.SFX, "1");
                        }
                        if (!nested.TryGetValue(GameKeys.Popups.ToString(), out value))
                        {
                            PopulateIni(section, GameKeys.Popups, "0");
                        }
                        if (!nested.TryGetValue(GameKeys.Rumble.ToString(), out value))
                        {
                            PopulateIni(section, GameKeys.Rumble, "0.5");
                        }
                        if (!nested.TryGetValue(GameKeys.CameraShake.ToString(), out value))
                        {
                            PopulateIni(section, GameKeys.CameraShake, "0.5");
                        }
                        if (!nested.TryGetValue(GameKeys.DoubleTapSprintWindow.ToString(), out value))
                        {
                            PopulateIni(section, GameKeys.DoubleTapSprintWindow, "1");
                        }
                        if (!nested.TryGetValue(GameKeys.DoubleTapRollWindow.ToString(), out value))
                        {
                            PopulateIni(section, GameKeys.DoubleTapRollWindow, "1");
                        }
                        if (!nested.TryGetValue(GameKeys.SfxPanFactor.ToString(), out value))
                        {
                            PopulateIni(section, GameKeys.SfxPanFactor, "1");
                        }
                        if (!nested.TryGetValue(GameKeys.AchievementPerks.ToString(), out value))
                        {
                            PopulateIni(section, GameKeys.AchievementPerks, "1");
                        }
                        if (!nested.TryGetValue(GameKeys.ArcadeInput.ToString(), out value))
                        {
                            PopulateIni(section, GameKeys.ArcadeInput, "0");
                        }
                    }
                    else
                    {
                        // defaults
                        PopulateIni(section, GameKeys.FriendlyFire, 1.ToString());
                        PopulateIni(section, GameKeys.Music, "0.5");
                        PopulateIni(section, GameKeys.SFX, "1");
                        PopulateIni(section, GameKeys.Popups, "0");
                        PopulateIni(section, GameKeys.Rumble, "0.5");
                        PopulateIni(section, GameKeys.CameraShake, "0.5");
                        PopulateIni(section, GameKeys.DoubleTapSprintWindow, "1");
                        PopulateIni(section, GameKeys.DoubleTapRollWindow, "1");
                        PopulateIni(section, GameKeys.SfxPanFactor, "1");
                        PopulateIni(section, GameKeys.AchievementPerks, "1");
                        PopulateIni(section, GameKeys.ArcadeInput, "0");
                    }
                    break;
                case Sections.System:
                    if (IniDictionary.TryGetValue(section.ToString(), out nested))
                    {
                        if (!nested.TryGetValue(SystemKeys.TargetFramerate.ToString(), out value))
                        {
                            PopulateIni(section, SystemKeys.TargetFramerate, 60.ToString());
                        }
                        if (!nested.TryGetValue(SystemKeys.VSyncCount.ToString(), out value))
                        {
                            PopulateIni(section, SystemKeys.VSyncCount, 0.ToString());
                        }
                        if (!nested.TryGetValue(SystemKeys.EnforceAspectRatio.ToString(), out value))
                        {
                            PopulateIni(section, SystemKeys.EnforceAspectRatio, 1.ToString());
                        }
                    }
                    else
                    {
                        // defaults
                        PopulateIni(section, SystemKeys.TargetFramerate, 60.ToString());
                        PopulateIni(section, SystemKeys.VSyncCount, 0.ToString());
                        PopulateIni(section, SystemKeys.EnforceAspectRatio, 1.ToString());
                    }
                    break;
                case Sections.Time:
                    if (IniDictionary.TryGetValue(section.ToString(), out nested))
                    {
                        if (!nested.TryGetValue(TimeKeys.FixedTimestep.ToString(), out value))
                        {
                            // Timing defaults come from FIXED_TIMESTEP, MAX_TIMESTEP and
                            // MAX_PARTICLE_TIME. Changing those constants changes what a new file
                            // contains, but not values an existing file already holds.
                            PopulateIni(section, TimeKeys.FixedTimestep, FIXED_TIMESTEP.ToString());
                        }
                        if (!nested.TryGetValue(TimeKeys.MaxAllowedTimestep.ToString(), out value))
                        {
                            PopulateIni(section, TimeKeys.MaxAllowedTimestep, MAX_TIMESTEP.ToString());
                        }
                        if (!nested.TryGetValue(TimeKeys.MaxParticleTime.ToString(), out value))
                        {
                            PopulateIni(section, TimeKeys.MaxParticleTime, MAX_PARTICLE_TIME.ToString());
                        }
                    }
                    else
                    {
                        // defaults
                        PopulateIni(section, TimeKeys.FixedTimestep, FIXED_TIMESTEP.ToString());
                        PopulateIni(section, TimeKeys.MaxAllowedTimestep, MAX_TIMESTEP.ToString());
                        PopulateIni(section, TimeKeys.MaxParticleTime, MAX_PARTICLE_TIME.ToString());
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
