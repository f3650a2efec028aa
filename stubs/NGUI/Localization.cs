// Stand-in for NGUI's Localization with the game's own Get(key, args): reads the CSV file
// "Localization" from Resources (first row: KEY and the language names) and formats the
// arguments into the text of the current language. An unknown key gives the key back.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
    static Dictionary<string, string[]> s_table;
    static string[] s_languages;
    /// <summary>The column that Get reads, named as in the file's first row.</summary>
    public static string language = "English";

    static void Load()
    {
        s_table = new Dictionary<string, string[]>();
        TextAsset asset = Resources.Load("Localization") as TextAsset;
        if (asset == null) { s_languages = new string[0]; return; }
        foreach (string line in asset.text.Replace("\r", "").Split('\n'))
        {
            if (line.Length == 0) continue;
            List<string> fields = ParseLine(line);
            string[] values = fields.GetRange(1, fields.Count - 1).ToArray();
            if (s_languages == null) s_languages = values; else s_table[fields[0]] = values;
        }
    }

    static List<string> ParseLine(string line)
    {
        List<string> fields = new List<string>();
        StringBuilder sb = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < line.Length; i++)
        {
            char c = line[i];
            if (quoted && c == '"' && i + 1 < line.Length && line[i + 1] == '"') { sb.Append('"'); i++; }
            else if (c == '"') quoted = !quoted;
            else if (c == ',' && !quoted) { fields.Add(sb.ToString()); sb.Clear(); }
            else sb.Append(c);
        }
        fields.Add(sb.ToString());
        return fields;
    }

    public static string Get(string key, params object[] args)
    {
        if (s_table == null) Load();
        string[] values;
        int column = System.Array.IndexOf(s_languages, language);
        if (key == null || !s_table.TryGetValue(key, out values)) return key;
        string text = (column >= 0 && column < values.Length ? values[column] : values[0]).Replace("\\n", "\n");
        return args.Length == 0 ? text : string.Format(text, args);
    }
}
