/*
 * Sends Unity Analytics custom events when the player opens the level editor. Every entry sends an
 * open event, and the first entry in this controller's lifetime also sends a first-opened event.
 * Both carry the seconds since the application started. While GameController reports editing,
 * Update adds frame time to a per-session editor timer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

namespace Cube
{
    public class AnalyticsController : MonoBehaviour
    {
        public static AnalyticsController Instance;
        private float secondsInEditorCurrentSession;
        private bool hasEnteredEditor = false;

        private void Awake()
        {
            Instance = this;
        }

        private void Update()
        {
            if (GameController.Instance.Editing)
            {
                // Adds each frame's delta while editing. Nothing in this class resets the timer.
                secondsInEditorCurrentSession = secondsInEditorCurrentSession + Time.deltaTime;
                
            }
        }

        internal void TriggerEditorAnalytics(bool isEditing)
        {
            string eventName;
            // Only entering the editor sends events; a false argument does nothing.
            if (isEditing)
            {
                //Triggered when the player enters the editor
                eventName = "Level_Editor_Open";
                AnalyticsResult openResult = Analytics.CustomEvent(eventName, new Dictionary<string, object>
                {
                    {"secondsInApplication", Time.realtimeSinceStartup }
                });
                Debug.Log($"Analytics Call: {eventName}. Result: {openResult}");
                // The flag lives on this instance, so "first" means first since this controller
                // was created.
                if (!hasEnteredEditor)
                {
                    //Triggered when the player enters the editor for the first time
                    eventName = "Level_Editor_First_Opened";
                    AnalyticsResult firstOpenResult = Analytics.CustomEvent(eventName, new Dictionary<string, object>
                    {
                        {"secondsInApplication", Time.realtimeSinceStartup }
                    });
                    Debug.Log($"Analytics Call: {eventName}. Result: {firstOpenResult}");
                }
                hasEnteredEditor = true;
            }
        }
    }
}
