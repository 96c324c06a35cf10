using System.Collections.Generic;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// The game's texts, read once from Resources/Localization/strings (a "key=value" line each).
    /// A key without a text is returned as it is.
    /// </summary>
    public static class GameLocalization
    {
        private static Dictionary<string, string> s_Texts;

        public static string Get(string key)
        {
            if (s_Texts == null)
            {
                s_Texts = new Dictionary<string, string>();
                var asset = Resources.Load<TextAsset>("Localization/strings");
                if (asset != null)
                {
                    foreach (var line in asset.text.Split('\n'))
                    {
                        var index = line.IndexOf('=');
                        if (index > 0)
                        {
                            s_Texts[line.Substring(0, index).Trim()] = line.Substring(index + 1).Trim().Replace("\\n", "\n");
                        }
                    }
                }
            }
            string text;
            return s_Texts.TryGetValue(key, out text) ? text : key;
        }
    }
}
