// Stand-in for Lean Localization: phrases with a text per language, the current language, and localized
// TextMesh Pro texts that follow it.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Lean.Localization
{
    [Serializable]
    public class LeanTranslation
    {
        public string Language;
        public string Text;
    }

    [Serializable]
    public class LeanPhrase
    {
        public string Name;
        public List<LeanTranslation> Translations = new List<LeanTranslation>();

        public LeanTranslation FindTranslation(string language) => Translations.Find(t => t.Language == language);

        public LeanTranslation AddTranslation(string language, string text)
        {
            LeanTranslation t = FindTranslation(language);
            if (t == null) Translations.Add(t = new LeanTranslation { Language = language });
            t.Text = text;
            return t;
        }
    }

    // The first active LeanLocalization serves the phrases; setting its language updates every active localized text.
    public class LeanLocalization : MonoBehaviour
    {
        [SerializeField] private string currentLanguage;
        public List<string> Languages = new List<string>();
        public List<LeanPhrase> Phrases = new List<LeanPhrase>();

        public string CurrentLanguage
        {
            get => currentLanguage;
            set
            {
                if (currentLanguage == value) return;
                currentLanguage = value;
                UpdateTranslations();
            }
        }

        public void SetCurrentLanguage(string newLanguage) => CurrentLanguage = newLanguage;

        public LeanPhrase AddPhrase(string phraseName)
        {
            LeanPhrase p = Phrases.Find(x => x.Name == phraseName);
            if (p == null) Phrases.Add(p = new LeanPhrase { Name = phraseName });
            return p;
        }

        // Lean's form: the translation of that phrase into that language, made if missing (its Text to be set).
        public LeanTranslation AddTranslation(string language, string phraseName)
        {
            if (!Languages.Contains(language)) Languages.Add(language);
            LeanPhrase p = AddPhrase(phraseName);
            return p.FindTranslation(language) ?? p.AddTranslation(language, null);
        }

        public static LeanTranslation GetTranslation(string phraseName)
        {
            LeanLocalization l = FindObjectOfType<LeanLocalization>();
            if (!l) return null;
            return l.Phrases.Find(p => p.Name == phraseName)?.FindTranslation(l.currentLanguage);
        }

        public static void UpdateTranslations()
        {
            foreach (LeanLocalizedBehaviour b in FindObjectsOfType<LeanLocalizedBehaviour>())
                if (b.isActiveAndEnabled) b.UpdateLocalization();
        }

        protected virtual void OnEnable() => UpdateTranslations();
    }

    public abstract class LeanLocalizedBehaviour : MonoBehaviour
    {
        [SerializeField] private string phraseName;

        public string PhraseName
        {
            get => phraseName;
            set
            {
                phraseName = value;
                UpdateLocalization();
            }
        }

        public void UpdateLocalization() => UpdateTranslation(LeanLocalization.GetTranslation(phraseName));

        public abstract void UpdateTranslation(LeanTranslation translation);

        protected virtual void OnEnable() => UpdateLocalization();
    }

    // Shows the phrase's text in the current language on the TMP text of its object; without a translation it shows
    // FallbackText (when empty, the text the label had before its first translation).
    public class LeanLocalizedTextMeshPro : LeanLocalizedBehaviour
    {
        public string FallbackText;

        public override void UpdateTranslation(LeanTranslation translation)
        {
            TMP_Text label = GetComponent<TMP_Text>();
            if (!label) return;
            if (string.IsNullOrEmpty(FallbackText)) FallbackText = label.text;
            label.text = translation != null ? translation.Text : FallbackText;
        }
    }
}
