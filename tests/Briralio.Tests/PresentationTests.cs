using UnityEngine;
using Xunit;

namespace Briralio.Tests
{
	/// <summary>Music, sound and effects as the booted game's providers play them.</summary>
	public class PresentationTests
	{
		[Fact]
		public void MusicCrossfadesBetweenItsTwoSourcesAndPlaysNothingInDemo()
		{
			using (var game = new Game())
			{
				MusicProvider music = ServiceLocator<MusicProvider>.GetService();
				game.Run("play track Calendar");
				game.Step(120);
				AudioSource calendar = music.CurrentMusicSource;
				Assert.Equal("Calendar", calendar.clip.name);

				// The new track loads on the idle source and fades in while the old one fades out.
				game.Run("play track GameClear");
				game.Step(120);
				Assert.Equal("GameClear", music.CurrentMusicSource.clip.name);
				Assert.True(music.CurrentMusicSource.isPlaying);
				Assert.True(music.CurrentMusicSource.volume > 0.5f * music.GetVolume01());
				Assert.Same(calendar, music.NextMusicSource);
				Assert.Equal(0f, calendar.volume);

				GameManager.SetGameMode(GameMode.Demo);
				game.Run("play track Calendar");
				game.Step(10);
				Assert.Equal(MusicType.GameClear, MusicProvider.CurrentMusicType);
				Assert.Equal("GameClear", music.CurrentMusicSource.clip.name);
			}
		}
	}
}
