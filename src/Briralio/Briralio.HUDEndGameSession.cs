/*
 * Base for end-of-session overlays that start disabled and fade their graphics in once a subclass
 * enables them from an event. Awake records each graphic's authored alpha as its fade target,
 * disables the component and lets the subclass subscribe to events; OnDestroy lets it unsubscribe.
 * Enabling zeroes the alphas and shows the graphics. Update then raises alpha by one unit per
 * second of scaled time until each target is reached. Disabling stops coroutines and hides the
 * graphics, and the Enable and Disable hooks let subclasses add their own steps.
 */
namespace Briralio
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Holds the visual elements for indicating session end, such as game over and stage clear.
    /// </summary>
    public abstract class HUDEndGameSession : MonoBehaviour
    {
        /// <summary>
        /// Seconds that subclasses pass on as the scene-change delay.
        /// </summary>
        [SerializeField] protected float duration = 5.0f;

        [Space]
        [SerializeField] private Graphic[] uiGraphics;

        private Color alphaColor = Color.clear;
        /// <summary>
        /// Matches uiGraphics index for index and is built in Awake, before the first enable.
        /// </summary>
        private float[] targetAlphas;

        /// <summary>
        /// Extra delay that subclasses pass along with calendar scene-change queries.
        /// </summary>
        protected const float CALENDAR_DELAY = 4.0f;

        private void Awake()
        {
            SetupTargetAlphas();

            enabled = false;
            SubscribeLifetimeEvents(true);
        }

        private void OnDestroy()
        {
            SubscribeLifetimeEvents(false);
        }

        private void SetupTargetAlphas()
        {
            targetAlphas = new float[uiGraphics.Length];

            for (int i = 0; i < targetAlphas.Length; i++)
            {
                //Store init alpha value
                targetAlphas[i] = uiGraphics[i].color.a;
            }
        }

        private void OnEnable()
        {
            SetGraphicAlphas(0.0f);
            SetGraphicVisibility(true);
            Enable();
        }

        private void OnDisable()
        {
            StopAllCoroutines();
            SetGraphicVisibility(false);
            Disable();
        }

        // Update is called once per frame
        private void Update()
        {
            // Uses scaled time, so the fade stops while the time scale is zero. For example, a
            // target alpha of 0.8 is reached after about 0.8 s at normal speed.
            alphaColor.a = Time.deltaTime;

            for (int i = 0; i < uiGraphics.Length; i++)
            {
                uiGraphics[i].color += alphaColor;

                if (uiGraphics[i].color.a > targetAlphas[i])
                {
                    uiGraphics[i].color = new Color(
                        uiGraphics[i].color.r,
                        uiGraphics[i].color.g,
                        uiGraphics[i].color.b,
                        targetAlphas[i]);
                }
            }
        }

        private void SetGraphicAlphas(float value)
        {
            for (int i = 0; i < uiGraphics.Length; i++)
            {
                uiGraphics[i].color = new Color(
                    uiGraphics[i].color.r,
                    uiGraphics[i].color.g,
                    uiGraphics[i].color.b,
                    value);
            }
        }

        private void SetGraphicVisibility(bool value)
        {
            for (int i = 0; i < uiGraphics.Length; i++)
            {
                uiGraphics[i].enabled = value;
            }
        }

        protected abstract void SubscribeLifetimeEvents(bool value);
        protected abstract void Enable();
        protected abstract void Disable();
    }
}
