// Stand-in for Lean Localization (Lean.Localization.LeanLocalization), static API of 1.x. The phrases of a
// language are read from the text asset "Languages/<language>" (src/Assets/Resources/Languages/<language>.txt):
// UTF-8, one phrase a line `Key = Text`, split at the first " = "; empty lines and lines starting with # are
// skipped; a literal \n in the text is a line break. A key the language lacks answers null, as Lean does.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Localization
{
    public class LeanLocalization : MonoBehaviour
    {
        private const string Folder = "Languages/";
        private const string Separator = " = ";

        private static string currentLanguage = "English";
        private static Dictionary<string, string> phrases;

        // Setting it loads that language's phrases.
        public static string CurrentLanguage
        {
            get => currentLanguage;
            set
            {
                currentLanguage = value;
                phrases = Load(value);
            }
        }

        public static string GetTranslationText(string name)
        {
            phrases ??= Load(currentLanguage);
            return name != null && phrases.TryGetValue(name, out var text) ? text : null;
        }

        private static Dictionary<string, string> Load(string language)
        {
            var result = new Dictionary<string, string>();
            var asset = language == null ? null : Resources.Load<TextAsset>(Folder + language);
            if (asset == null || asset.text == null) return result;
            foreach (var raw in asset.text.Split('\n'))
            {
                var line = raw.TrimEnd('\r');
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#", StringComparison.Ordinal)) continue;
                int at = line.IndexOf(Separator, StringComparison.Ordinal);
                if (at < 0) continue;
                var key = line.Substring(0, at).Trim();
                if (key.Length == 0) continue;
                result[key] = line.Substring(at + Separator.Length).Replace("\\n", "\n");
            }
            return result;
        }
    }
}
