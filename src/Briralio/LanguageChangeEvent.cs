/*
 * Payload-free; the localized text components listen for it and rebuild their strings.
 */
using UnityEngine;


namespace Briralio
{
    public class LanguageChangeEvent : GameEvent
    {
        public LanguageChangeEvent(object sender, float dispatchDelay = 0f)
            : base(sender, dispatchDelay)
        {
        }
    }
}
