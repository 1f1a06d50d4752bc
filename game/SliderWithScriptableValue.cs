using UnityEngine;
using UnityEngine.UI;
using BraneZa.Scriptables;

/// <summary>
/// Two-way binding between a slider's normalized value and a float scriptable value. OnEnable
/// copies the stored value into the slider and follows later updates until disabled. UpdateValue
/// writes the slider position back.
/// </summary>
public class SliderWithScriptableValue : MonoBehaviour
{
    [SerializeField] private ScriptableValueFloat value;
    [SerializeField] private Slider slider;

    private void OnEnable()
    {
        slider.normalizedValue = value;
        value.OnValueUpdated += UpdateSlider;
    }

    private void OnDisable()
    {
        value.OnValueUpdated -= UpdateSlider;
    }

    public void UpdateValue()
    {
        // normalizedValue is 0 to 1 across the slider's range, whatever its min and max.
        value.Value = slider.normalizedValue;
    }

    private void UpdateSlider(ScriptableValue<float> scriptableValue)
    {
        slider.normalizedValue = scriptableValue.Value;
    }
}
