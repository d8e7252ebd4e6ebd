using UnityEngine;

namespace Briralio {
    /// <summary>
    /// Description: This service enqueues a text/number meant for display, until it's Updated.
    /// Reason: Since pooling is used for pretty popup animations, there needs to be a max known value to pool for. 
    /// This script aims to solve that problem.
    /// </summary>
    public class PopupProvider : Service {
        /// <summary>
        /// Struct is used for popup instances. Unnecessary, but nice to have. 
        /// </summary>
        protected struct PlayMessage {
            public PopupDisplayType id;
            public Entity entity;
            public Color32 color32;
            public string message;
            public int amount;

            public PlayMessage(PopupDisplayType type, Entity e, Color32 c, string message, int amount) {
                this.id = type;
                this.entity = e;
                this.message = message;
                this.amount = amount;
                this.color32 = c;
            }
        }

        private const string EMPTY = "";
        private const float COMBO_POPUP_OFFSET_MULTIPLIER = 1.5f;
        private const float POPUP_RANDOM_RANGE = 0.5f;
        /// <summary>
        /// Queue slots in the ring buffer. At most 63 can be held at once, because head equal to
        /// tail means the queue is empty.
        /// </summary>
        protected const int MAX_PENDING = 64; // Max amount of popups to pool. 

        /// <summary>
        /// Static, so every instance and subclass shares the same queue.
        /// </summary>
        protected static PlayMessage[] pending = new PlayMessage[MAX_PENDING];
        protected static int head, tail;

        public PopupProvider() {

        }

        /// <summary> Keep this in a Manager's Update loop. </summary>
        public void m_Update() {
            if (head == tail)
                return;

            Vector2 offset = UnityEngine.Random.insideUnitCircle * POPUP_RANDOM_RANGE;
            // The random jitter is kept level with or above the entity.
            if (offset.y < 0f)
                offset.y = 0f;

            switch (pending[head].id) {
                case PopupDisplayType.Message:
                PlayEffect(offset + pending[head].entity.GraphicPosition + Vector2.up, pending[head].message, pending[head].color32);
                break;

                case PopupDisplayType.Both:
                // Combined popups appear 1.5 units higher so they do not overlap plain ones.
                const float ADD_YPOS = COMBO_POPUP_OFFSET_MULTIPLIER;
                Vector2 comboYOffset = Vector2.up * ADD_YPOS;
                PlayEffect(offset + pending[head].entity.GraphicPosition + comboYOffset, pending[head].message + pending[head].amount, pending[head].color32);
                break;

                default:
                PlayEffect(offset + pending[head].entity.GraphicPosition, pending[head].amount, pending[head].color32);
                break;
            }

            // Advances head and wraps around; for example, 63 becomes 0.
            head = (head + 1) % MAX_PENDING;
        }

        /// <summary> 
        /// Enqueues effect request in a local list, to be popped at a later frame. 
        /// This is to avoid using too many popups to display, per frame.
        /// </summary>
        public virtual void EnqueueEffect(PopupDisplayType id, Entity e, int count, string message, Color c) {
            // base for no-popup scripts.
        }

        /// <summary> Displays popup. </summary>
        public virtual void PlayEffect(Vector2 pos, int amount, Color32 c) {
            // base for no-popup scripts.
        }

        /// <summary> Displays popup. </summary>
        public virtual void PlayEffect(Vector2 pos, string message, Color32 c) {
            // base for no-popup scripts.
        }

        public override void Cleanup() {
            // pass
        }
    }
}
