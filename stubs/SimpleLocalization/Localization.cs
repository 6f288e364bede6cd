// Stand-in for Simple Localization (Assets.SimpleLocalization): LocalizationManager reading the CSV sheets in Resources "Localization", LocalizedText, Sheet.
using System;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.SimpleLocalization
{
    public static class LocalizationManager
    {
        public static event Action LocalizationChanged = () => { };
        // language -> key -> text, filled from every sheet on first use
        public static Dictionary<string, Dictionary<string, string>> Dictionary = new Dictionary<string, Dictionary<string, string>>();
        static string language = "English";
        static readonly HashSet<string> warned = new HashSet<string>();
        static string readFrom;

        public static string Language { get => language; set { language = value; LocalizationChanged(); } }

        // Every TextAsset under Resources/<path>. Each sheet: a header "Key,English,German,…", then one row per key. Quoted cells may hold commas, "" and line breaks.
        public static void Read(string path = "Localization")
        {
            Dictionary.Clear(); readFrom = Engine.ResourcesFolder;
            foreach (var sheet in Resources.LoadAll<TextAsset>(path))
            {
                var rows = ParseCsv(sheet.text);
                if (rows.Count == 0) continue;
                var languages = rows[0];
                for (int l = 1; l < languages.Count; l++) if (!Dictionary.ContainsKey(languages[l])) Dictionary[languages[l]] = new Dictionary<string, string>();
                for (int r = 1; r < rows.Count; r++)
                {
                    var key = rows[r][0];
                    if (key.Length == 0) continue;
                    for (int l = 1; l < languages.Count && l < rows[r].Count; l++) Dictionary[languages[l]][key] = rows[r][l].Replace("\\n", "\n");
                }
            }
        }

        // As the asset does: the text in the current language, else the English text, else the key itself (with a warning, once).
        public static string Localize(string localizationKey)
        {
            // The asset reads only when the dictionary is empty, but this stub also reads again
            // whenever Engine.ResourcesFolder differs from the folder it last read.
            if (Dictionary.Count == 0 || readFrom != Engine.ResourcesFolder) Read();
            if (string.IsNullOrEmpty(localizationKey)) return localizationKey ?? "";
            // A language with no column falls through to the English fallback here, whereas the
            // asset throws KeyNotFoundException for it.
            if (Dictionary.TryGetValue(Language, out var texts) && texts.TryGetValue(localizationKey, out var text) && !string.IsNullOrEmpty(text)) return text;
            // Warns once per language and key, or once in all when no sheet was read, whereas the
            // asset warns on every call.
            if (warned.Add(Dictionary.Count == 0 ? "" : Language + "/" + localizationKey))
                Debug.LogWarning(Dictionary.Count == 0 ? "Localization: no sheets found in Resources/Localization" : $"Translation not found: {localizationKey} ({Language}).");
            return Dictionary.TryGetValue("English", out var en) && en.TryGetValue(localizationKey, out var english) && !string.IsNullOrEmpty(english) ? english : localizationKey;
        }

        public static string Localize(string localizationKey, params object[] args) => string.Format(Localize(localizationKey), args);

        static List<List<string>> ParseCsv(string csv)
        {
            var rows = new List<List<string>>(); var row = new List<string>(); var cell = new StringBuilder(); bool quoted = false;
            for (int i = 0; i < csv.Length; i++)
            {
                char c = csv[i];
                if (quoted) { if (c != '"') cell.Append(c); else if (i + 1 < csv.Length && csv[i + 1] == '"') { cell.Append('"'); i++; } else quoted = false; }
                else if (c == '"') quoted = true;
                else if (c == ',') { row.Add(cell.ToString()); cell.Clear(); }
                else if (c == '\n' || c == '\r')
                {
                    if (c == '\r' && i + 1 < csv.Length && csv[i + 1] == '\n') i++;
                    row.Add(cell.ToString()); cell.Clear(); rows.Add(row); row = new List<string>();
                }
                else cell.Append(c);
            }
            if (cell.Length > 0 || row.Count > 0) { row.Add(cell.ToString()); rows.Add(row); }
            rows.RemoveAll(r => r.Count == 1 && r[0].Length == 0);
            return rows;
        }
    }

    // Puts the localised text of its key into the Text or TextMeshPro text on its object, at Start and whenever the language changes.
    public class LocalizedText : MonoBehaviour
    {
        [SerializeField] string localizationKey;
        [NonSerialized] bool started;
        public string LocalizationKey { get => localizationKey; set { localizationKey = value; if (started) Localize(); } }

        void Start() { started = true; Localize(); LocalizationManager.LocalizationChanged += Localize; }
        void OnDestroy() => LocalizationManager.LocalizationChanged -= Localize;
        void Localize()
        {
            if (this == null) return;
            var text = LocalizationManager.Localize(localizationKey);
            var ui = GetComponent<Text>();
            if (ui != null) ui.text = text;
            else { var tmp = GetComponent<TMP_Text>(); if (tmp != null) tmp.text = text; }
        }
    }

    [Serializable]
    public class Sheet
    {
        public string Name;
        public long Id;
        public TextAsset TextAsset;
    }
}
