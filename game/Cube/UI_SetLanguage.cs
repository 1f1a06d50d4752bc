/*
 * Stores a language name in a shared scriptable string value, then invokes LanguageSetEvent so
 * listeners set in the Inspector can react.
 */
using UnityEngine;
using BraneZa.Scriptables;

namespace Cube
{
    public class UI_SetLanguage : MonoBehaviour
    {
        [SerializeField] ScriptableValueString selectedLanguage;

        public UnityEngine.Events.UnityEvent LanguageSetEvent;

        public void SetLanguage(string languageName)
        {
            selectedLanguage.Value = languageName;

            LanguageSetEvent.Invoke();
        }

    }
}
