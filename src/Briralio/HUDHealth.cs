using UnityEngine;
using UnityEngine.UI;

namespace Briralio
{
    /// <summary>
    /// A health bar that follows one actor's health each frame. Enabling or disabling the
    /// component shows or hides the bar (HUDBossHealth toggles it).
    /// </summary>
    public class HUDHealth : MonoBehaviour
    {
        [SerializeField] private Image fillImage = null;

        private Actor targetActor;

        public void SetTargetActor(Actor actor)
        {
            targetActor = actor;
            UpdateFill();
        }

        private void OnEnable()
        {
            SetGraphicsEnabled(true);
        }

        private void OnDisable()
        {
            SetGraphicsEnabled(false);
        }

        private void Update()
        {
            UpdateFill();
        }

        private void UpdateFill()
        {
            // A destroyed or missing actor reads as empty.
            fillImage.fillAmount = targetActor ? targetActor.Health01 : 0f;
        }

        private void SetGraphicsEnabled(bool value)
        {
            foreach (Graphic graphic in GetComponentsInChildren<Graphic>(true))
            {
                graphic.enabled = value;
            }
        }
    }
}
