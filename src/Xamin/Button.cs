/*
 * Menu entry that can show a sprite on its Image and runs its UnityEvent whenever ExecuteAction is
 * called.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Xamin
{
    [RequireComponent(typeof(Image))]
    public class Button : MonoBehaviour
    {
        public UnityEngine.Events.UnityEvent action;

        public Sprite image;
        public bool unlocked;

        public string id;

        void Start()
        {
            // Without a sprite, the Image keeps whatever sprite it already has.
            if (image)
            {
                GetComponent<Image>().sprite = image;
            }
        } // Start

        public void ExecuteAction()
        {
            action.Invoke();
        }
    } // Button
}
