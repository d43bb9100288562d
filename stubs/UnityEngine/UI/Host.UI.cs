// The engine stand-in's host hook for the UI: a pointer click on a Selectable.
using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class Host
    {
        // Clicks a Button (onClick) or Toggle (flips isOn) as the pointer would: only when it is active, enabled and interactable.
        // Listener exceptions are logged, as the event system does. Returns whether the click did anything.
        public static bool Click(Selectable s)
        {
            if (s == null || !s.gameObject.activeInHierarchy || !s.Pressable) return false;
            bool did = false;
            try
            {
                if (s is Button b) { b.onClick.Invoke(); did = true; }
                else if (s is Toggle t) { t.isOn = !t.isOn; did = true; }
            }
            catch (Exception e) { Debug.LogException(e); }
            Trigger(s.gameObject, EventTriggerType.PointerClick);
            return did;
        }

        static void Trigger(GameObject go, EventTriggerType type)
        {
            if (go == null || !go.activeInHierarchy) return;
            foreach (var trigger in go.GetComponents<EventTrigger>())
            {
                if (!trigger.isActiveAndEnabled) continue;
                try { trigger.Execute(type, new BaseEventData(EventSystem.current)); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
