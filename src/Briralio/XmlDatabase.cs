/*
 * XML model for localized text. A Database root holds TextKey elements, each with an ID attribute
 * and Localization children that carry a language attribute and the text. A lookup scans for the
 * first key whose ID matches, then for its first localization in the requested language. Each miss
 * returns a different marker string instead of null.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Briralio
{
	[XmlRoot("Database")]
	public class XmlDatabase
	{
		public XmlDatabase()
		{

		}

		/// <summary>
		/// XmlElement on the list puts repeated TextKey elements directly under the root, with no
		/// wrapper element.
		/// </summary>
		[XmlElement("TextKey")]
		public List<XmlTextKey> Keys { get; set; }

		/// <summary>
		/// Compares IDs with ==, so matching is exact and case-sensitive. A missing ID and a
		/// missing language give different markers, so the log text shows which one failed.
		/// </summary>
		public string GetEntry(string id, string language)
		{
			for (int i = 0; i < Keys.Count; i++) 
			{
				if (Keys [i].ID == id) 
				{
					return Keys [i].GetEntry (language);
				}
			}
			return "MISSING ID ENTRY!!!";
		}
	}

	public class XmlTextKey
	{
		public XmlTextKey()
		{

		}

		[XmlAttribute("ID")]
		public string ID { get; set; }

		[XmlElement("Localization")]
		public List<XmlLocalization> m_Localizations { get; set; }

		public string GetEntry(string language)
		{
			for (int i = 0; i < m_Localizations.Count; i++) 
			{
				if (m_Localizations [i].Language == language) 
				{
					return m_Localizations [i].DisplayText;
				}
			}
			return "MISSING LANGUAGE ENTRY!!!";
		}
	}

	public class XmlLocalization
	{
		public XmlLocalization()
		{

		}

		[XmlAttribute("language")]
		public string Language { get; set; }
		/// <summary>
		/// The text of the Localization element itself becomes DisplayText.
		/// </summary>
		[XmlText]
		public string DisplayText { get; set; }
	}
}
