/*
 * Fades and grows a sprite on each update until it is fully transparent, then deactivates it.
 * ResetGraphic restores the tint and scale so a deactivated instance can be shown again.
 */
using UnityEngine;

namespace Briralio
{
    /// <summary>
    /// Base class for all effect instances.
    /// </summary>
    public class Effect : Entity
    {
        [Space]

        [SerializeField]
        private Color tint = Color.white;

        [SerializeField]
        private float fadeSpeed = 2.0f;

        [SerializeField]
        private float scaleSpeed = 2.0f;

        private Color changeColor = Color.clear;

        public void ResetGraphic()
        {
            m_Renderer.color = tint;
            m_Renderer.transform.localScale = Vector3.one;
        }

        public override void m_Update(float deltaTime)
        {
            base.m_Update(deltaTime);
      
            if (!m_Renderer)
                return;

            // Only alpha is non-zero, so RGB stays untouched. With fadeSpeed 2, an opaque effect
            // vanishes after 0.5 seconds, by which time a scaleSpeed of 2 has grown it to scale 2.
            changeColor.a = fadeSpeed * deltaTime;

            m_Renderer.color -= changeColor;
            m_Renderer.transform.localScale += Vector3.one * (scaleSpeed * deltaTime);

            if (m_Renderer.color.a <= 0f)
            {
                gameObject.SetActive(false);
                m_Renderer.transform.localScale = Vector3.one;
            }
        }
    }
}
