using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Briralio.Tests
{
	public class LocalisationTests
	{
		[Fact]
		public void TextHoldersShowTheEnglishEntryOfTheirIdOrTheMissingMarker()
		{
			using (var game = new Game())
			{
				Assert.Equal("Classic Leaderboard", Holder("ClassicLeaderboard").text);
				// An id missing from the table shows this fixed marker.
				Assert.Equal("MISSING ID ENTRY!!!", Holder("NO_SUCH_ID").text);
			}
		}

		/// <summary>A text holder as a menu would hold it, reading the English table through XmlDatabase.</summary>
		private static Text Holder(string id)
		{
			GameObject prefab = GameObject.CreateAsset("Text Holder");
			Text text = prefab.AddComponent<Text>();
			TextAssetHolder holder = prefab.AddComponent<TextAssetHolder>();
			Game.Set(holder, "id", id);
			Game.Set(holder, "text", text);
			Game.Set(holder, "textAsset", Resources.Load<TextAsset>("Localization"));
			Text instance = Object.Instantiate(text);
			// One frame lets the holder write its entry into the Text.
			EngineLoop.Step(Game.FRAME);
			return instance;
		}
	}
}
