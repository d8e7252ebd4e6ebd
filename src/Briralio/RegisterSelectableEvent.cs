/*
 * Event that carries a Selectable to its listeners, with an optional dispatch delay passed to
 * GameEvent.
 */
using UnityEngine;

namespace Briralio
{
    public class RegisterSelectableEvent : GameEvent
    {
        public Selectable m_Selectable { get; private set; }

        public RegisterSelectableEvent(object sender, Selectable selectable, float dispatchDelay = 0) : base(sender, dispatchDelay)
        {
            m_Selectable = selectable;
        }
    }
}
