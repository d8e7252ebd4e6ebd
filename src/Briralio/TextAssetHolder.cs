/*
 * Fills a UI Text from an XML database parsed from a TextAsset, always reading the English entry
 * for id.
 */
using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;


namespace Briralio
{
    public class TextAssetHolder : MonoBehaviour
    {
        [SerializeField]
        private string id;

        [Space, SerializeField]
        private Text text;
        [SerializeField]
        private TextAsset textAsset;


        private const string ENGLISH = "EN";
        /// <summary>
        /// Static, so the first instance to run Start parses its own textAsset, and every later
        /// instance reuses that database whatever textAsset it holds.
        /// </summary>
        private static XmlDatabase database;


        public void Start()
        {
            if (database == null)
            {
                XmlSerializer _ = new XmlSerializer(typeof(XmlDatabase));
                using (TextReader reader = new StringReader(textAsset.text))
                {
                    database = (XmlDatabase)_.Deserialize(reader);
                }
            }

            text.text = database.GetEntry(id, ENGLISH);
        }
        private void OnValidate()
        {
            if (id.IsNullOrEmpty()) { return; }

            // Upper-cases id in the editor; it neither trims it nor replaces spaces.
            id = id.ToUpper();
        }
    }
}
