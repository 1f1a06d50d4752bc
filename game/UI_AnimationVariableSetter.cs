using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Raises _onEvent or _offEvent to match a bool variable. On enable it subscribes and fires once
/// for the current value, so listeners start in the right state. ToggleChange can also be called
/// directly with a value.
/// </summary>
public class UI_AnimationVariableSetter : MonoBehaviour
{
    [SerializeField] private BoolVariable _isOn;
    [SerializeField] private UnityEvent _onEvent;
    [SerializeField] private UnityEvent _offEvent;

    public void ToggleChange(bool value)
    {
        if (!value)
        {
            _offEvent.Invoke();
        }
        else if (value)
        {
            _onEvent.Invoke();
        }
    }

    private void OnEnable()
    {
        _isOn.OnVariableChange += OnVariableUpdated;
        OnVariableUpdated();
    }

    private void OnDisable()
    {
        _isOn.OnVariableChange -= OnVariableUpdated;
    }

    private void OnVariableUpdated()
    {
        // Passes the variable's current bool value, not a stored one.
        ToggleChange(_isOn);
    }
}
