/*
 * Flashes a set of UI graphics on and off in demo mode, toggling every flashDuration seconds of
 * unscaled time. Outside demo mode it disables itself in Awake. Disabling hides the graphics and
 * deactivates the whole GameObject.
 */
namespace Briralio
{
    using UnityEngine;
    using UnityEngine.UI;

    public class HUDDemo : MonoBehaviour
    {
        [Space]
        [SerializeField] private Graphic[] uiGraphics;

        [SerializeField] private float flashDuration = 0.25f;
        private bool isVisible = true;
        private float timer = 0.0f;

        private void Awake()
        {
            enabled = GameManager.m_GameMode == GameMode.Demo;
            timer = flashDuration;
        }

        private void OnDisable()
        {
            SetGraphicVisibility(false);
            gameObject.SetActive(false);
        }

        private void SetGraphicVisibility(bool value)
        {
            for (int i = 0; i < uiGraphics.Length; i++)
            {
                uiGraphics[i].enabled = value;
            }
        }

        private void Update()
        {
            if(timer > 0.0f)
            {
                timer -= Time.unscaledDeltaTime;
                return;
            }

            isVisible = !isVisible;
            // The graphics are set to the opposite of isVisible. The first toggle, after
            // flashDuration, flips it to false and shows them.
            SetGraphicVisibility(!isVisible);
            timer = flashDuration;
        }
    }
}
