using System;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

namespace Briralio
{
    /// <summary>
    /// Looks up localized text by id in the table at Resources/Localization.xml, read once on
    /// first use. GameManager accepts only English, so every lookup reads the English entry.
    /// </summary>
    public static class LocalizationExtensions
    {
        private const string FILE_NAME = "Localization";
        private const string ENGLISH = "EN";
        private static XmlDatabase database;

        private static XmlDatabase m_Database
        {
            get
            {
                if (database == null)
                {
                    XmlSerializer _ = new XmlSerializer(typeof(XmlDatabase));
                    using (TextReader reader = new StringReader(Resources.Load<TextAsset>(FILE_NAME).text))
                    {
                        database = (XmlDatabase)_.Deserialize(reader);
                    }
                }
                return database;
            }
        }

        /// <summary>
        /// An unknown id gives XmlDatabase's placeholder text rather than null.
        /// </summary>
        public static string GetLocalizedText(this string id)
        {
            return m_Database.GetEntry(id, ENGLISH);
        }

        /// <summary>
        /// The member name is the id, e.g. GameMode.ClassicPlus looks up "ClassicPlus".
        /// </summary>
        public static string GetLocalizedText(this Enum id)
        {
            return id.ToString().GetLocalizedText();
        }

        public static void SetLocalizedText(this Text text, string id)
        {
            text.text = id.GetLocalizedText();
        }

        /// <summary>
        /// Shows each id's text on its own line, in order; an empty id gives an empty line.
        /// </summary>
        public static void SetLocalizedText(this Text text, string[] ids)
        {
            string[] lines = new string[ids.Length];
            for (int i = 0; i < ids.Length; ++i)
            {
                lines[i] = ids[i].IsNullOrEmpty() ? string.Empty : ids[i].GetLocalizedText();
            }
            text.text = string.Join("\n", lines);
        }
    }
}
