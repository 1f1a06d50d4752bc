/*
 * Lets UI events push the referenced slider to its maximum or minimum value, which triggers its
 * onValueChanged listeners.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_SliderValueSetter : MonoBehaviour
{

    public Slider SliderUI;

    public void ChangeSliderToMaxValue()
    {
        SliderUI.value = SliderUI.maxValue;
    }

    public void ChangeSliderToMinValue()
    {
        SliderUI.value = SliderUI.minValue;
    }
}
