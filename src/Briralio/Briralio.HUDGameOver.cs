/*
 * Game-over overlay. On a game-over event it enables the inherited fade-in, plays a one-shot music
 * clip, pauses the music track and queues a scene change after the inherited duration. Duel mode
 * returns to the title scene; every other mode goes to the score tally.
 */
using UnityEngine;

namespace Briralio
{
    /// <summary>
    /// Takes care of the HUD for the game over state.
    /// </summary>
    public class HUDGameOver : HUDEndGameSession
    {
        [Space]
        [SerializeField] private MusicType musicType = MusicType.GameOver;

        protected override void Enable()
        {

        }

        protected override void Disable()
        {

        }

        protected override void SubscribeLifetimeEvents(bool value)
        {
            if (value)
            {
                EventManager.AddGlobalListener<GameOverEvent>(HandleOnGameOver);
            }
            else
            {
                EventManager.RemoveGlobalListener<GameOverEvent>(HandleOnGameOver);
            }
        }

        private void HandleOnGameOver(GameOverEvent e)
        {
            enabled = true;
            ServiceLocator<MusicProvider>.GetService().PlayOneShotMusicClip(musicType);
            ServiceLocator<MusicProvider>.GetService().PauseMusic();
            EventManager.QueueGlobalEvent(new QuerySceneChangeEvent(this, GetNextSceneID(), duration));
        }

        /// <summary>
        /// Registered as a CUDLR console command that queues a game-over event with no sender,
        /// which reaches the same handler as a normal game over.
        /// </summary>
        [CUDLR.Command("game over", "trigger a game over immediately", true)]
        public static void ForceGameOver()
        {
            EventManager.QueueGlobalEvent(new GameOverEvent(null));
        }

        private SceneID GetNextSceneID()
        {
            // Duel sessions return to the title screen; every other mode goes on to the score
            // tally.
            return m_GameMode == GameMode.Duel ? SceneID.Title : SceneID.ScoreTally;
        }

        private int GetNextSceneIndex()
        {
            return m_GameMode == GameMode.Duel ? SceneManager.GetStageIndex(SceneID.Title) : SceneManager.GetStageIndex(SceneID.ScoreTally);
        }

        private GameMode m_GameMode
        {
            get
            {
                return GameManager.m_GameMode;
            }
        }
    }
}
