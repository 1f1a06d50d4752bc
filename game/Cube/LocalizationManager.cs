using System.IO;
using BraneZa.Scriptables;
using Lean.Localization;
using UnityEngine;

namespace Cube
{
    /// <summary>
    /// Fills the scene's LeanLocalization with the phrases of StreamingAssets/Localisation.csv (a
    /// header "Phrase,English,Maori" naming the languages, then one phrase a line; no commas in
    /// the texts) and applies the language chosen through UI_SetLanguage, at start (a saved
    /// choice is loaded by then) and whenever it changes.
    /// </summary>
    public class LocalizationManager : MonoBehaviour
    {
        private const string PhrasesFileName = "Localisation.csv";

        public static LocalizationManager Instance;

        [SerializeField] internal LeanLocalization _localisation;
        [SerializeField] private ScriptableValueString _selectedLanguage;

        private void Awake()
        {
            Instance = this;
            string[] lines = File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, PhrasesFileName));
            string[] languages = lines[0].Split(',');
            for (int i = 1; i < lines.Length; i++)
            {
                string[] texts = lines[i].Split(',');
                for (int l = 1; l < texts.Length; l++)
                {
                    _localisation.AddTranslation(languages[l], texts[0]).Text = texts[l];
                }
            }
            LeanLocalization.UpdateTranslations();
        }

        private void OnEnable()
        {
            _selectedLanguage.OnValueUpdated += ApplyLanguage;
        }

        private void OnDisable()
        {
            _selectedLanguage.OnValueUpdated -= ApplyLanguage;
        }

        private void Start()
        {
            ApplyLanguage(_selectedLanguage);
        }

        private void ApplyLanguage(ScriptableValue<string> language)
        {
            if (!string.IsNullOrEmpty(language.Value)) _localisation.SetCurrentLanguage(language.Value);
        }
    }
}
