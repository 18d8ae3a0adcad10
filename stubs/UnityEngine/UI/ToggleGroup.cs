// Engine stand-in: UnityEngine.UI.ToggleGroup: turning one toggle on turns the others off (no Unity code).
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class ToggleGroup : MonoBehaviour
    {
        [NonSerialized] internal List<Toggle> toggles = new List<Toggle>();
        public Toggle GetFirstActiveToggle() => toggles.Find(t => t.isOn);
        internal void NotifyToggleOn(Toggle on)
        {
            foreach (Toggle t in toggles.ToArray()) if (t != on) t.isOn = false;
        }
    }
}
