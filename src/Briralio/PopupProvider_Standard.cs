/*
 * Shows floating number and text popups from a pool of animated UI objects, and fills in the
 * queueing that the base popup service leaves empty. The constructor builds a persistent root
 * object and instantiates, under it, the pool prefab loaded from Resources; Cleanup destroys that
 * root. EnqueueEffect writes requests into the shared ring buffer, and the base m_Update drains
 * one per call into PlayEffect, which places and activates a pooled popup.
 */
using UnityEngine;
using Object = UnityEngine.Object;

namespace Briralio {
    /// <summary> 
    /// Description: Instantiates the pooling gameObject, holds popup animation classes, and whatnot.
    /// Please see Briralio.PopupProvider.cs for references. 
    /// </summary>
    public class PopupProvider_Standard : PopupProvider {
        private const string PREFAB_PATH = "Asset Holders/Popups Pool Holder";
        private const string GO_NAME = "Popups Service";
        private const float NEAR_BUFFER = 2f;

        private GameObject gameObject;
        private Transform parent;

        private DamagePopupsPool damagePopupsPoolInstance;

        public PopupProvider_Standard() : base() {
            gameObject = new GameObject(GO_NAME);
            // DontDestroyOnLoad keeps the pool alive across scene loads, so only Cleanup removes
            // it.
            Object.DontDestroyOnLoad(gameObject);
            parent = gameObject.transform;

            Holder_PopupsPool instantiable = Resources.Load<Holder_PopupsPool>(PREFAB_PATH);
            damagePopupsPoolInstance = Object.Instantiate(instantiable.m_Class);
            damagePopupsPoolInstance.transform.SetParent(parent);
        }

        public override void Cleanup() {
            base.Cleanup();
            Object.Destroy(gameObject);
        }

        public override void EnqueueEffect(PopupDisplayType id, Entity e, int count, string message, Color c) {
            if (id == PopupDisplayType.None)
                return;

            // Walks the ring from head to tail, wrapping at 64 slots. A request matching a waiting
            // entry's type, colour and entity is merged into it, so two 5-point hits on one entity
            // before the next update show as one popup of 10.
            for (int i = head; i != tail; i = (i + 1) % MAX_PENDING) {
                // if already added and it is the same entity
                if (pending[i].id == id && (Color)pending[i].color32 == c && pending[i].entity == e) {
                    pending[i].amount += count;
                    pending[i].color32 = c;
                    return;
                }
            }

            // Otherwise the request fills the tail slot, and tail then advances modulo
            // MAX_PENDING.
            pending[tail].id = id;
            pending[tail].amount = count;
            pending[tail].color32 = c;
            pending[tail].message = message;
            pending[tail].entity = e; //entity cannot be null because null entities have null positions, and popups.

            tail = (tail + 1) % MAX_PENDING;
        }

        public override void PlayEffect(Vector2 pos, int amount, Color32 c) {
            Popup(amount, pos, c);
        }


        public override void PlayEffect(Vector2 pos, string message, Color32 c) {
            Popup(message, pos, c);
        }

        private void PopupMultiplier(int amount, Vector2 pos, Color c) {
            // Returns silently when the pool object has been destroyed or has no popup to hand
            // out.
            if (!damagePopupsPoolInstance)
                return;

            const int MULT_POPUP_INDEX = 0;

            UIDamagePopupAnim damagePopup = damagePopupsPoolInstance.GetPooledComponent(MULT_POPUP_INDEX);
            if (!damagePopup)
                return;

            damagePopup.transform.position = pos;
            damagePopup.SetMultiplierText(amount, c);
            damagePopup.Activate();
        }

        private void Popup(int amount, Vector2 pos, Color c) {
            if (!damagePopupsPoolInstance)
                return;

            const int POPUP_INDEX = 0;

            UIDamagePopupAnim damagePopup = damagePopupsPoolInstance.GetPooledComponent(POPUP_INDEX);
            if (!damagePopup)
                return;

            // Flattens the position to z = 0 so the popup sits on the 2D plane.
            damagePopup.transform.position = new Vector3(pos.x, pos.y, 0f);
            damagePopup.SetIntText(amount, c);
            damagePopup.Activate();
        }

        private void Popup(string display, Vector2 pos, Color c) {
            if (!damagePopupsPoolInstance)
                return;

            const int POPUP_INDEX = 0;
            UIDamagePopupAnim damagePopup = damagePopupsPoolInstance.GetPooledComponent(POPUP_INDEX);
            if (!damagePopup)
                return;

            damagePopup.transform.position = new Vector3(pos.x, pos.y, 0f);
            damagePopup.SetText(display, c);
            damagePopup.Activate();
        }
    }
}
