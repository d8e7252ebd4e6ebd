/*
 * Shows a tracked actor's kill, death and stage-clear tallies and score on debug HUD text. It
 * refreshes on enable, on start, and on every death or stage-complete event. Each value is cached,
 * and its text is rewritten and given a scale punch only when the new value differs from the
 * cached one. Visibility is toggled by enabling or disabling every Graphic under this object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Briralio
{
    public class HUDDebugRecords : MonoBehaviour
    {
        /// <summary>
        /// Assigned through SetTargetActor. UpdateDisplay does nothing while no player info is
        /// found for this actor.
        /// </summary>
        private Actor actor;

        [SerializeField] private Text killsText;
        [SerializeField] private Text deathsText;
        [SerializeField] private Text clearsText;
        [SerializeField] private Text scoreText;

        /// <summary>
        /// Cached last-shown values, starting at zero. A stat that is still zero therefore leaves
        /// its text as authored until it changes.
        /// </summary>
        private int kills;
        private int deaths;
        private int clears;
        private int score;

        private void OnEnable()
        {
            UpdateDisplay();
            SetVisibility(true);
        }

        private void OnDisable()
        {
            SetVisibility(false);
        }

        // Start is called before the first frame update
        void Start()
        {
            EventManager.AddGlobalListener<DeathEvent>(HandleDeath);
            EventManager.AddGlobalListener<StageCompleteEvent>(HandleStageComplete);

            UpdateDisplay();
        }

        private void OnDestroy()
        {
            EventManager.RemoveGlobalListener<DeathEvent>(HandleDeath);
            EventManager.RemoveGlobalListener<StageCompleteEvent>(HandleStageComplete);
        }

        private void SetVisibility(bool value)
        {
            // Collected on each call, so graphics added as children later are included.
            Graphic[] colors = GetComponentsInChildren<Graphic>();

            for (int i = 0; i < colors.Length; i++)
            {
                colors[i].enabled = value;
            }
        }

        private void HandleDeath(GameEvent e)
        {
            UpdateDisplay();
        }

        private void HandleStageComplete(GameEvent e)
        {
            UpdateDisplay();
        }

        public void SetTargetActor(Actor a)
        {
            actor = a;
        }

        public void UpdateDisplay()
        {
            PlayerInfo playerInfo = ServiceLocator<PlayerProvider>.GetService().GetPlayerInfoOfPlayer(actor);

            if (playerInfo == null)
                return;

            PlayerStats stats = playerInfo.stats;

            UpdateTallyText(ref killsText, ref kills, stats.kills);
            UpdateTallyText(ref deathsText, ref deaths, stats.deaths);
            UpdateTallyText(ref clearsText, ref clears, stats.stagesCleared);

            // The score is compared with the leaderboard's computed value and fetched again to
            // store it.
            if (score != ServiceLocator<LeaderboardProvider>.GetService().GetScore(stats))
            {
                score = ServiceLocator<LeaderboardProvider>.GetService().GetScore(stats);
                scoreText.text = string.Format("{0}", score);
                Animate(scoreText.gameObject);
            }
        }

        /// <summary>
        /// Writes "x" followed by the tally, for example "x3", only when the tally differs from the
        /// cached value.
        /// </summary>
        private void UpdateTallyText(ref Text text, ref int prevTally, int tally)
        {
            if (prevTally == tally) { return; }

            prevTally = tally;
            text.text = string.Format("x{0}", tally);
            Animate(text.gameObject);
        }

        private void Animate(GameObject go)
        {
            // Stops any running tween and resets the scale first, so repeated punches start from
            // scale 1 instead of stacking.
            iTween.Stop(go);
            go.transform.localScale = Vector3.one;
            iTween.PunchScale(go, Vector3.one * 1.1f, 0.5f);
        }
    }
}
