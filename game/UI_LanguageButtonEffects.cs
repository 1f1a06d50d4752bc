using UnityEngine;
using UnityEngine.UI;
using BraneZa.Scriptables;

/// <summary>
/// Disables the button for the language already selected, leaving the other clickable. It re-checks
/// at Start and whenever currentLanguage updates while enabled.
/// </summary>
public class UI_LanguageButtonEffects : MonoBehaviour
{
    [SerializeField] private Button EnglishLanguageButton;
    [SerializeField] private Button MaoriLanguageButton;
    [SerializeField] private ScriptableValueString currentLanguage;

    private void OnEnable()
    {
        currentLanguage.OnValueUpdated += SetButtonShown;
    }

    private void OnDisable()
    {
        currentLanguage.OnValueUpdated -= SetButtonShown;
    }

    private void Start()
    {
        SetButtonShown(currentLanguage);
    }

    /// <summary>
    /// The argument is not read; the buttons follow currentLanguage itself, so any event payload
    /// type fits.
    /// </summary>
    public void SetButtonShown<T>(T value)
    {
        // Only "English" and "Maori" are handled. Any other value leaves both buttons as they
        // were.
        if (currentLanguage == "English")
        {
            EnglishLanguageButton.interactable = false;
            MaoriLanguageButton.interactable = true;
        }
        else if (currentLanguage == "Maori")
        {
            EnglishLanguageButton.interactable = true;
            MaoriLanguageButton.interactable = false;
        }
    }
}
