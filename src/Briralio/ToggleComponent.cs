/*
 * A UI toggle that passes each requested on/off value to a registered callback and the OnToggle
 * event, while its shown state and sprite change only through UpdateToggle.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


namespace Briralio
{
    public class ToggleComponent : MonoBehaviour
    {
        Action<bool> myTask = null;
        [SerializeField]
        Text toggleText = null;
        [SerializeField]
        Image toggleImage = null;
        [SerializeField,Space(15f)]
        Sprite onSprite = null;
        [SerializeField]
        Sprite offSprite = null;

        bool isOn = true;

        public event EventHandler OnToggle;
        
        public void Toggle()
        {
            // Requests the opposite of the shown state; isOn itself stays the same until
            // UpdateToggle is called.
            Toggle(!isOn);
        }
        public void Toggle(bool value)
        {
            myTask?.Invoke(value);
            OnToggle.Fire(this, System.EventArgs.Empty);
        }
        public void UpdateText(string s)
        {
            toggleText.text = s;
        }
        public void UpdateToggle(bool value)
        {
            isOn = value;
            toggleImage.sprite = value ? onSprite : offSprite;
        }
        public void UpdateTask(Action<bool> t) { myTask = t; }
    }
}
