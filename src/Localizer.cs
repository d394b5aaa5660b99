/*
 * Loads a key=value text asset for the system language into a static dictionary that GetText
 * reads. A language asset is chosen when its asset name equals the SystemLanguage name; otherwise
 * defaultLang is used.
 */
using System.Collections.Generic;
using UnityEngine;

public class Localizer : MonoBehaviour
{
    static Dictionary<string, string> dict = new Dictionary<string, string>();
    static string[] langText;
    public TextAsset defaultLang;
    public TextAsset[] langs;

    void Awake()
    {       
        // The dictionary is static, so each Awake rebuilds it from scratch.
        dict.Clear();
        string curLang = Application.systemLanguage.ToString();
        langText = defaultLang.text.Split(new string[] { "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
        for (int ind = 0; ind  < langs.Length; ++ind)
        {
            if (curLang.Equals(langs[ind].name))
            {
                langText = langs[ind].text.Split(new string[] { "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
                break;
            }
            else langText = defaultLang.text.Split(new string[] { "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
        }

        foreach (string line in langText)
        {
            // Each line is key=value, split at the first '=' only; a line with no value throws.
            string[] pair = line.Split(new string[] { "=" }, 2, System.StringSplitOptions.RemoveEmptyEntries);

            string text = pair[0];

            // Lines whose untrimmed key part is two characters or fewer, and lines starting with
            // //, are skipped; a duplicate key makes Add throw.
            if (text.Length > 2)
            {
                if (text.Remove(2) != "//")
                    dict.Add(pair[0].Trim(), pair[1].Trim());
            }
        }
    }

    public static string GetText(string textKey)
    {
        string text;
        // A missing key returns null.
        dict.TryGetValue(textKey, out text);

        return text;
    }
}
