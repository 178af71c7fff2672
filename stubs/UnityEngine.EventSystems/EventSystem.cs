// Stand-in for the Unity UI event system (UnityEngine.EventSystems). Not the real library.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        static List<EventSystem> enabledOnes = new List<EventSystem>();
        // Host side: whether the pointer is over a UI element.
        public static bool PointerOverUI;
        static EventSystem() => Host.OnReset += () => { enabledOnes.Clear(); PointerOverUI = false; };

        // The last enabled one still alive.
        public static EventSystem current
        {
            get
            {
                enabledOnes.RemoveAll(e => e == null);
                return enabledOnes.Count > 0 ? enabledOnes[enabledOnes.Count - 1] : null;
            }
        }

        GameObject selected;
        public GameObject currentSelectedGameObject => selected;

        void OnEnable() { enabledOnes.Remove(this); enabledOnes.Add(this); }
        void OnDisable() => enabledOnes.Remove(this);

        public void SetSelectedGameObject(GameObject selected) => this.selected = selected;
        public bool IsPointerOverGameObject() => PointerOverUI;
    }
}
