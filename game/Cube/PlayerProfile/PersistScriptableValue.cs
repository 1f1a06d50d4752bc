/*
 * Keeps a ScriptableValue asset in step with PlayerPrefs under the key held by playerPrefsKey. On
 * Awake a stored entry, if any, is loaded into the asset. While the component is enabled, each
 * OnValueUpdated notification writes the new value back. The bool, float, int and string
 * subclasses supply the typed read and write, with bool stored as the int 1 or 0.
 */
using UnityEngine;
using BraneZa.Scriptables;

namespace Cube.PlayerProfile
{
    public abstract class PersistScriptableValue<T, G> 
        : MonoBehaviour 
        where G : ScriptableValue<T> {

        [SerializeField] protected G value = null;
        [SerializeField] protected ScriptableValueString playerPrefsKey = null;

        protected abstract void AssignValue();
        protected abstract void SaveValue<TG>(TG value) where TG : ScriptableValue<T>;

        /// <summary>
        /// Awake runs before OnEnable subscribes SaveValue, so loading the stored value does not
        /// immediately write it back.
        /// </summary>
        void Awake() {
            // if there is already a value for this scriptableobject then apply it
            if (PlayerPrefs.HasKey(playerPrefsKey)) {
                AssignValue();
            }
        }

        protected virtual void OnEnable() {
            // Must be undone in OnDisable, or the asset keeps a handler pointing at this component
            // after it is disabled.
            value.OnValueUpdated += SaveValue;
        }

        protected virtual void OnDisable() {
            value.OnValueUpdated -= SaveValue;
        }
    }

    public class PersistScriptableValueBool : PersistScriptableValue<bool, ScriptableValueBool> {

        protected override void AssignValue() {
            // Any stored int other than 1, such as 0 or 2, reads as false.
            value.Value = PlayerPrefs.GetInt(playerPrefsKey) == 1;
        }

        /// <summary>
        /// The parameter hides the value field: it is the updated asset passed by OnValueUpdated,
        /// not the serialized reference.
        /// </summary>
        protected override void SaveValue<TG>(TG value) {
            PlayerPrefs.SetInt(playerPrefsKey, value ? 1 : 0);
        }
    }

    public class PersistScriptableValueFloat : PersistScriptableValue<float, ScriptableValueFloat> {

        protected override void AssignValue() {
            value.Value = PlayerPrefs.GetFloat(playerPrefsKey);
        }

        protected override void SaveValue<TG>(TG value) {
            PlayerPrefs.SetFloat(playerPrefsKey, value);
        }
    }

    public class PersistScriptableValueInt : PersistScriptableValue<int, ScriptableValueInt> {

        protected override void AssignValue() {
            value.Value = PlayerPrefs.GetInt(playerPrefsKey);
        }

        protected override void SaveValue<TG>(TG value) {
            PlayerPrefs.SetInt(playerPrefsKey, value);
        }
    }

    public class PersistScriptableValueString : PersistScriptableValue<string, ScriptableValueString> {

        protected override void AssignValue() {
            value.Value = PlayerPrefs.GetString(playerPrefsKey);
        }

        protected override void SaveValue<TG>(TG value) {
            PlayerPrefs.SetString(playerPrefsKey, value);
        }
    }
}
