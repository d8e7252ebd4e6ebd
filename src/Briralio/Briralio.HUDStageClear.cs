/*
 * Stage-clear overlay. On stage completion it enables the inherited fade-in, sets the music, and
 * hands off to the calendar. It does this by queueing a calendar scene-change query for the next
 * stage with the inherited duration and calendar delay. It turns itself off when the calendar
 * announces its swap, so the overlay gives way to the calendar screen.
 */
namespace Briralio
{
    using UnityEngine;

    /// <summary>
    /// Takes care of the HUD for the stage clear state.
    /// </summary>
    public class HUDStageClear : HUDEndGameSession
    {
        [SerializeField] private MusicType musicType = MusicType.StageClear;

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
                EventManager.AddGlobalListener<CalendarSwapEvent>(HandleCalendarSwap);
                EventManager.AddGlobalListener<StageCompleteEvent>(HandleOnStageComplete);
            }
            else
            {
                EventManager.RemoveGlobalListener<CalendarSwapEvent>(HandleCalendarSwap);
                EventManager.RemoveGlobalListener<StageCompleteEvent>(HandleOnStageComplete);
            }
        }

        private void HandleOnStageComplete(GameEvent e)
        {
            enabled = true;

            // On the final stage the game-clear track is queued. Otherwise a one-shot clear clip
            // plays and the main track is paused.
            if (IsFinalStage())
            {
                ServiceLocator<MusicProvider>.GetService().EnqueueMusic(MusicType.GameClear);
            }
            else
            {
                ServiceLocator<MusicProvider>.GetService().PlayOneShotMusicClip(musicType);
                ServiceLocator<MusicProvider>.GetService().PauseMusic();
            }

            EventManager.QueueGlobalEvent(new QueryCalendarSceneChangeEvent(
                this, 
                GetNextStageID(),
                duration,
                CALENDAR_DELAY));
        }

        private void HandleCalendarSwap(CalendarSwapEvent e)
        {
            // Disabling hides the graphics through the base class OnDisable.
            enabled = false;
        }

        private SceneID GetNextStageID()
        {
            return SceneManager.GetNextSceneID();
        }

        private bool IsFinalStage()
        {
            return SceneManager.IsFinalStage();
        }
    }
}
