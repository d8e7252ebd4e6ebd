/*
 * Drives the screen shown between stages. It stays disabled until a calendar query arrives, then
 * forwards that query as a scene change and turns itself on. While on, a two-state machine runs on
 * unscaled time. The first state zooms and fades in the stage image for two seconds and then
 * pushes a wait state. The wait state's entry announces the swap, moves the image to the next
 * stage and updates the labels. After the last stage, the wait state plays a victory sequence with
 * fading art and confetti instead of the image wipe.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

namespace Briralio
{
    /// <summary>
    /// Takes care of the visuals for the level change processes, such as a calendar.
    /// </summary>
    public class HUDCalendar : MonoBehaviour
    {
        /// <summary>
        /// Object scaled for the zoom effect. When unassigned, Awake falls back to this component's
        /// own transform.
        /// </summary>
        [SerializeField] private Transform zoomTransform;

        [Space]
        [FormerlySerializedAs("seasonText")]
        [SerializeField] private Text seasonText;
        [SerializeField] private Text stageText;

        [Space]
        [FormerlySerializedAs("seasonImage")]
        [SerializeField] private Image seasonImage;
        [SerializeField] private Image bgImage;
        [SerializeField] private Image blurImage;
        /// <summary>
        /// Created only in Revengeance mode, as a copy of the stage image. It keeps showing the
        /// current map while the real image switches to the next one. Its alpha is drained while
        /// the title is typed and during victory.
        /// </summary>
        private Image dummyImage;

        /// <summary>
        /// Set when the swap runs on the last stage. It switches the wait state from the image wipe
        /// to the victory sequence.
        /// </summary>
        private bool isVictory = false;
        /// <summary>
        /// Seconds until the next confetti burst. It starts at zero, so the first burst fires on
        /// the first victory frame; after each burst it is reset to a random 0 to 0.5 seconds.
        /// </summary>
        private float confettiTimer = 0.0f;
        /// <summary>
        /// Set to one second on entering the wait state. The victory text only starts shrinking and
        /// fading after it runs out.
        /// </summary>
        private float victoryTimer = 0.0f;
        private FSM<float> fsm;
        /// <summary>
        /// Index 0 is the zoom and fade-in state and index 1 is the wait state. Both are built once
        /// and reused on every enable.
        /// </summary>
        private Dictionary<int, FSMState<float>> fsmStateLookup;

        [SerializeField] private AspectRatioFitter aspectRatioFitter;

        /// <summary>
        /// Display text for each stage scene. Classic entries hold the season and stage number on
        /// two lines; Revengeance entries hold a place name. Indexing a scene not listed throws
        /// KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<SceneID, string> calendarDisplayLookup = new Dictionary<SceneID, string>(new SceneIDComparer())
        {
            {  SceneID.ClassicStage1_1,     "Spring\n1-1"       },
            {  SceneID.ClassicStage1_2,     "Spring\n1-2"       },
            {  SceneID.ClassicStage2_1,     "Summer\n2-1"       },
            {  SceneID.ClassicStage2_2,     "Summer\n2-2"       },
            {  SceneID.ClassicStage3_1,     "Autumn\n3-1"       },
            {  SceneID.ClassicStage3_2,     "Autumn\n3-2"       },
            {  SceneID.ClassicStage4_1,     "Winter\n4-1"       },
            {  SceneID.ClassicStage4_2,     "Winter\n4-2"       },
            {  SceneID.RevengeanceStage1,     "Beach"           },
            {  SceneID.RevengeanceStage2,     "Stronghold"      },
            {  SceneID.RevengeanceStage3,     "Grasslands"      },
            {  SceneID.RevengeanceStage4,     "Harbor"          },
            {  SceneID.RevengeanceStage5,     "Pirate Ship"     },
            {  SceneID.RevengeanceStage6,     "Forest"          },
            {  SceneID.RevengeanceStage7,     "Castle"          },
            {  SceneID.RevengeanceStage8,     "Lair" }
        };

        /// <summary>
        /// Only Revengeance stages have an entry, and both places that index this table are in
        /// Revengeance branches.
        /// </summary>
        private static readonly Dictionary<SceneID, string> romanNumeralLookup = new Dictionary<SceneID, string>(new SceneIDComparer())
        {
            {  SceneID.RevengeanceStage1,     "I"       },
            {  SceneID.RevengeanceStage2,     "II"      },
            {  SceneID.RevengeanceStage3,     "III"     },
            {  SceneID.RevengeanceStage4,     "IV"      },
            {  SceneID.RevengeanceStage5,     "V"       },
            {  SceneID.RevengeanceStage6,     "VI"      },
            {  SceneID.RevengeanceStage7,     "VII"     },
            {  SceneID.RevengeanceStage8,     "VIII"    }
        };

        private const string VICTORY_MESSAGE = "Victory!";
        private const string REV_MAP_IMAGE_PATH = "Asset Holders/Revengeance Maps";
        private const string CALENDAR_IMAGE_PATH = "Asset Holders/Calendar Images";
        /// <summary>
        /// Seconds the initial state runs before pushing the wait state. It is also the value the
        /// countdown is reset to on every enable.
        /// </summary>
        private const float CALENDAR_UPDATE_DELAY = 2.0f;
        private const SceneID LAST_CLASSIC_STAGE_ID = SceneID.ClassicStage4_2;
        private float changeDelayTimer = CALENDAR_UPDATE_DELAY;

        private void Awake()
        {
            if(!zoomTransform)
            {
                zoomTransform = transform;
            }

            // In Revengeance the fitter lets width drive height. A duplicate of the stage image is
            // made under the same parent to serve as the dummy image.
            switch(GameMode)
            {
                case GameMode.Revengeance:
                    aspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.WidthControlsHeight;
                    dummyImage = Instantiate(seasonImage, seasonImage.transform.parent);
                    break;
            }

            SetupFSM();

            EventManager.AddGlobalListener<QueryCalendarSceneChangeEvent>(HandleOnCalendarQuery);
            // Starts disabled, so OnEnable and Update only run once a calendar query turns it on.
            // The query listener stays registered while the component is disabled.
            enabled = false;

            // Loads the current stage's image before the dummy copies it, so the dummy shows the
            // stage being left.
            UpdateBackgroundImage(GetCurrentStage());
            UpdateDummyImage();
        }

        private void OnDestroy()
        {
            EventManager.RemoveGlobalListener<QueryCalendarSceneChangeEvent>(HandleOnCalendarQuery);
        }

        private void SetupFSM()
        {
            fsm = new FSM<float>();

            fsmStateLookup = new Dictionary<int, FSMState<float>>
            {
                {
                    0, new FSMState<float>
                    (
                        InitialState_Update,
                        null,
                        null
                    )
                },
                {
                    1, new FSMState<float>
                    (
                        WaitState_Update,
                        WaitState_Enter,
                        null
                    )
                }
            };

            // The initial state sits at the bottom of the stack. OnDisable pops back down to it,
            // so every re-enable restarts from the zoom and fade-in.
            fsm.PushState(fsmStateLookup[0]);
        }

        private void OnEnable()
        {
            if(bgImage)
            {
                bgImage.SetAlpha(0.0f);
            }

            // The stage image starts transparent and fully filled, and the initial state then
            // fades it in.
            seasonImage.SetAlpha(0.0f);
            seasonImage.fillAmount = 1.0f;
            seasonImage.fillOrigin = 1;
            changeDelayTimer = CALENDAR_UPDATE_DELAY;

            UpdateCalendarSeasonText(GetCurrentStageID());
            EnableVisuals(true);

            // Calendar music is queued on every stage except the final one.
            if(!SceneManager.IsFinalStage())
            {
                ServiceLocator<MusicProvider>.GetService().EnqueueMusic(MusicType.Calendar);
            }            
        }

        private void OnDisable()
        {
            while (fsm.StateCount > 1) { fsm.PopState(); }
            EnableVisuals(false);
            // Clears the stage numeral so it is not left over for the next enable.
            stageText.text = string.Empty;
        }

        // Update is called once per frame
        void Update()
        {
            // Runs on unscaled time, so the transition still animates when the time scale is zero.
            fsm.m_Update(Time.unscaledDeltaTime);
        }

        private void UpdateDummyImage()
        {
            if (dummyImage) { dummyImage.sprite = seasonImage.sprite; }
        }

        /// <summary>
        /// Sets the stage image to the sprite for the given stage index, keeping the old sprite
        /// when no holder loads, and returns whether the sprite changed. For example, two classic
        /// stages in the same season load the same resource path, so the sprite stays the same and
        /// false is returned. When no sprite results at all, the image and the blur are disabled.
        /// </summary>
        private bool UpdateBackgroundImage(int stageIndex)
        {
            Sprite tempSprite = seasonImage.sprite;
            Holder_Sprite newSpriteHolder = GetSpriteHolder(stageIndex);
            seasonImage.sprite = newSpriteHolder ? newSpriteHolder.m_Class : tempSprite;

            if(!seasonImage.sprite)
            {
                seasonImage.enabled = false;  //Spooky hack

                EnableBlurImage(false);
            }

            return seasonImage.sprite != tempSprite;
        }

        private void InitialState_Update(float deltaTime)
        {
            // Revengeance zooms out and other modes zoom in, both at 0.1 scale units per second.
            float zoomDir = 0.0f;

            switch(GameMode)
            {
                case GameMode.Revengeance:
                    zoomDir = -1.0f;
                    break;
                default:
                    zoomDir = 1.0f;
                    break;
            }

            //Zoom overlay
            zoomTransform.localScale += Vector3.one * zoomDir * deltaTime * 0.1f;

            // Only the upper bound is clamped, at 1.15; this state sets no lower bound for the
            // zoom-out.
            if (zoomTransform.localScale.x > 1.15f)
            {
                zoomTransform.localScale = Vector3.one * 1.15f;
            }

            //Fade in
            seasonImage.color += new Color(0.0f, 0.0f, 0.0f, deltaTime);

            if(bgImage)
            {
                // The background gains alpha only while at or below 0.975. For example, at 0.97 a
                // 0.02 step takes it to 0.99, after which it stops rising.
                if (bgImage.color.a <= 0.975f)
                {
                    bgImage.color += new Color(0.0f, 0.0f, 0.0f, deltaTime);
                }
            }

            changeDelayTimer -= deltaTime;

            // Once the countdown ends, after about 120 frames at 60 fps for the 2 s delay, the
            // wait state is pushed on top of this one.
            if (changeDelayTimer > 0.0f) { return; }

            fsm.PushState(fsmStateLookup[1]);
        }

        private void WaitState_Enter()
        {
            UpdateToNextLevel();

            // Asks for the image of the stage after the current one. In classic modes a changed
            // sprite has its fill reset to zero, so the wait state wipes it in over about one
            // second. Revengeance swaps the map without a wipe.
            if (UpdateBackgroundImage(GetCurrentStage() + 1))
            {
                switch(GameMode)
                {
                    case GameMode.Revengeance:
                        break;
                    default:
                        seasonImage.fillAmount = 0.0f;
                        break;
                }
            }

            // Punches the scale of the season text and arms the one-second pause before the
            // victory text starts to shrink.
            iTween.PunchScale(seasonText.gameObject, Vector3.one, 0.5f);
            victoryTimer = 1.0f;
        }

        private void WaitState_Update(float deltaTime)
        {
            // During victory, the dummy, background and stage images lose one alpha unit per
            // second, and the stage image also darkens. The blur fades at half that rate and is
            // disabled once its alpha is gone.
            if(isVictory)
            {
                if (dummyImage)
                {
                    dummyImage.color -= new Color(0.0f, 0.0f, 0.0f, 1.0f * deltaTime);
                }
                
                if(bgImage)
                {
                    bgImage.color -= new Color(0.0f, 0.0f, 0.0f, 1.0f * deltaTime);
                }

                if (seasonImage)
                {
                    seasonImage.color -= new Color(deltaTime, deltaTime, deltaTime, 1.0f * deltaTime);
                }

                if (blurImage)
                {
                    blurImage.color -= new Color(0.0f, 0.0f, 0.0f, 0.5f * deltaTime);
                    blurImage.enabled = blurImage.color.a > float.Epsilon;
                }

                // After victoryTimer runs out, the victory text fades at half a unit per second
                // and shrinks by one scale unit per second while its x scale stays above
                // float.Epsilon.
                if(victoryTimer <= 0.0f)
                {
                    seasonText.color -= new Color(0.0f, 0.0f, 0.0f, 0.5f * deltaTime);

                    if (seasonText.transform.localScale.x > float.Epsilon)
                    {
                        seasonText.transform.localScale -= Vector3.one * deltaTime;
                    }
                }
                else
                {
                    victoryTimer -= deltaTime;
                }
                    
                if(confettiTimer <= 0.0f)
                {
                    // Each burst spawns confetti and a sound at the same random point in view.
                    Vector2 targetPoint = GetTargetPointInView();
                    ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.Confetti, targetPoint);
                    ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.SmokePoof, targetPoint);
                    confettiTimer = Random.value * 0.5f;
                }
                else
                {
                    confettiTimer -= deltaTime;
                }
            }
            else
            {
                // Without victory, this advances the wipe of the next stage's image. fillAmount
                // spans 0 to 1, so the wipe takes about one second.
                seasonImage.fillAmount += deltaTime;
            }

            // Eases the zoom back toward scale 1 every frame. For example, from 1.15 with a 0.016
            // s step it closes about 1.6% of the remaining gap.
            zoomTransform.localScale = Vector3.Lerp(zoomTransform.localScale, Vector3.one, deltaTime);
        }

        private Vector2 GetTargetPointInView()
        {
            Camera cam = GameCamera.m_Camera;
            // Picks a random viewport point within the middle 80% on each axis and converts it to
            // world space, passing the camera's own z as the depth argument.
            Vector3 point = cam.ViewportToWorldPoint(new Vector3(Random.Range(0.1f, 0.9f), Mathf.Min(Random.Range(0.1f, 0.9f), 1.0f), cam.transform.position.z));
            return point;
        }

        private void UpdateToNextLevel()
        {
            // Announces the swap both as a typed event and as a string ID event. The stage-clear
            // HUD reacts to the typed event by disabling itself.
            EventManager.QueueGlobalEvent(new CalendarSwapEvent(this, 0.0f));
            EventManager.QueueGlobalEvent(new IdEvent(this, "CALENDAR_SWAP", 0.0f));

            // Before the last stage, the labels switch to the next stage. Revengeance sets the
            // numeral at once and types the place name letter by letter.
            if(GetCurrentStageID() != GetLastStageID())
            {
                switch(GameMode)
                {
                    case GameMode.Revengeance:
                        stageText.text = romanNumeralLookup[GetNextStageID()];
                        StartCoroutine(UpdateCalendarTextRoutine(calendarDisplayLookup[GetNextStageID()].ToCharArray()));
                        break;
                    default:
                        UpdateCalendarSeasonText(GetNextStageID());
                        break;
                }
            }
            else
            {
                if(GetCurrentStageID() == GetLastStageID())
                {
                    // On the last stage, applause and game-clear music play and the labels change
                    // to the victory message. isVictory then turns the wait state into the victory
                    // sequence.
                    ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.Applause);
                    ServiceLocator<MusicProvider>.GetService().EnqueueMusic(MusicType.GameClear);
                }

                stageText.text = string.Empty;
                seasonText.text = VICTORY_MESSAGE;
                isVictory = true;
            }
        }

        private void UpdateCalendarSeasonText(SceneID id)
        {
            switch(GameMode)
            {
                case GameMode.Classic:
                case GameMode.ClassicPlus:
                    seasonText.text = calendarDisplayLookup[id];
                    break;
                // Revengeance also resizes the season text and gives both labels the same anchor
                // box, so the numeral sits with the place name.
                case GameMode.Revengeance:
                    seasonText.text = calendarDisplayLookup[id];
                    seasonText.fontSize = 40;
                    seasonText.rectTransform.anchorMin = new Vector2(0.25f, 0.2f);
                    seasonText.rectTransform.anchorMax = new Vector2(0.5f, 0.6f);

                    stageText.text = romanNumeralLookup[id];
                    stageText.rectTransform.anchorMin = new Vector2(0.25f, 0.2f);
                    stageText.rectTransform.anchorMax = new Vector2(0.5f, 0.6f);
                    break;
                default:
                    // Modes not listed fall back to the raw scene ID name.
                    seasonText.text = id.ToString();
                    break;
            }
        }

        /// <summary>
        /// Types one character every 0.15 s, or one per frame while the time scale is zero or
        /// below. Each character plays a tally sound and removes an equal share of one full alpha
        /// unit from the dummy image. For example, "Beach" has five letters, so alpha drops by 0.2
        /// per letter.
        /// </summary>
        private IEnumerator UpdateCalendarTextRoutine(char[] characters)
        {
            seasonText.text = string.Empty;

            for (int i = 0; i < characters.Length; i++)
            {
                ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.ScoreTally, 0.5f, 0.5f);
                seasonText.text += characters[i];

                if (dummyImage)
                {
                    dummyImage.color -= new Color(0.0f, 0.0f, 0.0f, 1.0f) * (1.0f / characters.Length);
                }

                if (Time.timeScale <= 0.0f) { yield return null; }
                else { yield return YieldUtility.Get(0.15f); }
            }
        }

        private void EnableVisuals(bool value)
        {
            seasonText.enabled = value;
            stageText.enabled = value;
            // The texts and the stage image must be assigned; the dummy, background and blur
            // images are optional and null-checked.
            seasonImage.enabled = value;

            if (dummyImage) { dummyImage.enabled = value; }
            if(bgImage) { bgImage.enabled = value; }

            EnableBlurImage(value);
        }

        private void EnableBlurImage(bool value)
        {
            if (blurImage) { blurImage.enabled = value; }
        }

        private SceneID GetCurrentStageID()
        {
            return SceneManager.GetCurrentSceneID();
        }

        private SceneID GetNextStageID()
        {
            return SceneManager.GetNextSceneID();
        }

        private int GetCurrentStage()
        {
            return SceneManager.GetCurrentSceneIndex();
        }

        private void HandleOnCalendarQuery(QueryCalendarSceneChangeEvent e)
        {
            enabled = true;
            float queryDelay = e.SceneQueryDelay;

            // Turns the calendar on and passes the request on as a plain scene change. When the
            // target is the score tally, 4 s are added, so a 5 s delay becomes 9 s.
            if (e.TargetSceneID == SceneID.ScoreTally)
            {
                queryDelay += 4.0f;
            }

            EventManager.QueueGlobalEvent(new QuerySceneChangeEvent(this, e.TargetSceneID, queryDelay));
        }

        /// <summary>
        /// The last stage for each mode. Reaching it in UpdateToNextLevel starts the victory
        /// sequence.
        /// </summary>
        private SceneID GetLastStageID()
        {
            switch(GameMode)
            {
                case GameMode.Revengeance:
                    return SceneID.RevengeanceStage8;
                default:
                    return LAST_CLASSIC_STAGE_ID;
            }
        }

        /// <summary>
        /// The season name of the scene at the given index, used as the classic calendar image's
        /// resource name.
        /// </summary>
        private string GetSeasonName(int stageIndex)
        {
            return SceneManager.GetSceneID(stageIndex).GetSeason().ToString();
        }

        /// <summary>
        /// In Revengeance the index is only compared with the current stage: a later index loads
        /// the next scene's map, and any other index loads the current one. Other modes load the
        /// image named after the season of the stage at that index.
        /// </summary>
        public Holder_Sprite GetSpriteHolder(int stageIndex)
        {
            switch(GameMode)
            {
                case GameMode.Revengeance:
                    return Resources.Load<Holder_Sprite>(Path.Combine(REV_MAP_IMAGE_PATH, GetCurrentStage() < stageIndex ?
                        GetNextStageID().ToString() :
                        GetCurrentStageID().ToString())
                    );
                default:
                    return Resources.Load<Holder_Sprite>(Path.Combine(CALENDAR_IMAGE_PATH, GetSeasonName(stageIndex)));
            }
        }

        private GameMode GameMode
        {
            get
            {
                return GameManager.m_GameMode;
            }
        }
    }
}
