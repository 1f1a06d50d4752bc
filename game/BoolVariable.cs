/*
 * Keeps a bool in a ScriptableObject asset, raises OnVariableChange only when an assignment
 * actually changes it, converts implicitly to bool, and resets to _initialValue whenever the asset
 * is deserialized.
 */
using UnityEngine;

[CreateAssetMenu(fileName ="BoolVariable")]
public class BoolVariable : ScriptableObject, ISerializationCallbackReceiver
{
    public delegate void OnVariableChangeDelegate();

    [SerializeField] private bool _initialValue;
    [SerializeField] private bool _value;

    public event OnVariableChangeDelegate OnVariableChange;

    public bool Value {
        get { return _value; }
        set
        {
            if (_value == value) return;
            _value = value;
            if (OnVariableChange != null) OnVariableChange();
        }
    }

    public static implicit operator bool(BoolVariable boolVariable) {
        return boolVariable.Value;
    }

    public void OnBeforeSerialize() {}

    public void OnAfterDeserialize() {
        // Going through Value fires OnVariableChange if the loaded value differed from the initial
        // one.
        Value = _initialValue;
    }
}
