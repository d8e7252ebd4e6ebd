using System;
using UnityEngine;
using UnityEngine.UI;

namespace Briralio
{
    /// <summary>
    /// On-screen notification slots, top slot first. NotificationProvider_Standard decides which
    /// message sits in which slot and shows or hides each slot every frame.
    /// </summary>
    public class HUDNotificationQueue : MonoBehaviour
    {
        /// <summary>
        /// One slot: its root object, shown while the slot holds a message, and its parts.
        /// </summary>
        [Serializable]
        private class Slot
        {
            public GameObject root = null;
            public Text title = null;
            public Text subtitle = null;
            public Image icon = null;
        }

        [SerializeField] private Slot[] slots = new Slot[0];

        private SpriteTypeDictionaryDatabase spriteDatabase;

        private const string SPRITE_DATABASE_PATH = "Sprites";

        /// <summary>
        /// How many messages can show at once.
        /// </summary>
        public int maxNotifications { get { return slots.Length; } }

        private void Awake()
        {
            spriteDatabase = Resources.Load<SpriteTypeDictionaryDatabase>(SPRITE_DATABASE_PATH);
            HideMessage();
        }

        public void Display(int slot, string message, string subtitle, SpriteType icon)
        {
            Slot s = slots[slot];
            s.title.text = message;
            s.subtitle.text = subtitle;
            s.icon.sprite = spriteDatabase ? spriteDatabase.GetElementAt(icon) : null;
            // An icon with no sprite would draw as a blank square, so it is hidden instead.
            s.icon.enabled = s.icon.sprite != null;
            if (!s.root.activeSelf) s.root.SetActive(true);
        }

        public void HideMessage(int slot)
        {
            if (slots[slot].root.activeSelf) slots[slot].root.SetActive(false);
        }

        /// <summary>
        /// Hides every slot.
        /// </summary>
        public void HideMessage()
        {
            for (int i = 0; i < slots.Length; ++i)
            {
                HideMessage(i);
            }
        }
    }
}
