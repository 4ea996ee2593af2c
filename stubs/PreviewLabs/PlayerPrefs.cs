// Replacement for PreviewLabs.PlayerPrefs (no registry serves it): own code written from the game's calls; prefs kept in a file under Application.persistentDataPath.
// File format: one pref per line, "<type>\t<key>\t<value>" with type s/i/f/b and backslash escapes for \ tab CR LF.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace PreviewLabs
{
    /// <summary>
    /// Keeps the prefs in one dictionary behind a single lock, read from the file on the first
    /// access after start or Reload. Setters and deletes only change that dictionary and mark it
    /// dirty. Only Flush writes the whole dictionary back to the file, and it does nothing when
    /// nothing has changed. On load, a line is skipped if it lacks exactly three fields, has an
    /// unknown type letter or holds a number that does not parse. A later line for a key overrides
    /// an earlier one, and a bool is true only for the text True.
    /// </summary>
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.txt";
        static readonly object gate = new object();
        static Dictionary<string, object> prefs; // null until first access reads the file
        static bool dirty;

        static string FilePath { get { return Path.Combine(UnityEngine.Application.persistentDataPath ?? "", FileName); } }

        // For the engine stand-in's host when it simulates a restart: drops the in-memory prefs (unflushed changes are lost); the next access re-reads the file.
        public static void Reload()
        {
            lock (gate) { prefs = null; dirty = false; }
        }

        public static bool HasKey(string key) { lock (gate) return key != null && Prefs.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (gate) { if (Prefs.Remove(key)) dirty = true; } }
        public static void DeleteAll() { lock (gate) { Prefs.Clear(); dirty = true; } }

        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetBool(string key, bool value) { Set(key, value); }

        // A value stored with another setter reads as its text through GetString, and as the default through the other getters.
        public static string GetString(string key, string defaultValue = "")
        {
            object v = Get(key);
            return v == null ? defaultValue : Convert.ToString(v, CultureInfo.InvariantCulture);
        }
        public static int GetInt(string key, int defaultValue = 0) { object v = Get(key); return v is int ? (int)v : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { object v = Get(key); return v is float ? (float)v : defaultValue; }
        public static bool GetBool(string key, bool defaultValue = false) { object v = Get(key); return v is bool ? (bool)v : defaultValue; }

        public static void Flush()
        {
            lock (gate)
            {
                if (prefs == null || !dirty) return;
                var sb = new StringBuilder();
                foreach (var kv in prefs)
                {
                    object v = kv.Value;
                    string type = v is int ? "i" : v is float ? "f" : v is bool ? "b" : "s";
                    string text = v is float ? ((float)v).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(v, CultureInfo.InvariantCulture);
                    sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(text)).Append('\n');
                }
                string path = FilePath;
                string dir = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                File.WriteAllText(path, sb.ToString(), new UTF8Encoding(false));
                dirty = false;
            }
        }

        static void Set(string key, object value) { lock (gate) { Prefs[key] = value; dirty = true; } }
        static object Get(string key) { lock (gate) { object v; return key != null && Prefs.TryGetValue(key, out v) ? v : null; } }

        static Dictionary<string, object> Prefs
        {
            get
            {
                if (prefs == null) prefs = Load(FilePath);
                return prefs;
            }
        }

        static Dictionary<string, object> Load(string path)
        {
            var d = new Dictionary<string, object>();
            if (!File.Exists(path)) return d;
            foreach (string line in File.ReadAllText(path, Encoding.UTF8).Split('\n'))
            {
                string[] f = line.Split('\t');
                if (f.Length != 3) continue;
                string key = Unescape(f[1]), text = Unescape(f[2]);
                int i; float fl;
                switch (f[0])
                {
                    case "s": d[key] = text; break;
                    case "i": if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) d[key] = i; break;
                    case "f": if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out fl)) d[key] = fl; break;
                    case "b": d[key] = text == "True"; break;
                }
            }
            return d;
        }

        static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        static string Unescape(string s)
        {
            if (s.IndexOf('\\') < 0) return s;
            var sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c != '\\' || i + 1 >= s.Length) { sb.Append(c); continue; }
                char e = s[++i];
                sb.Append(e == 't' ? '\t' : e == 'r' ? '\r' : e == 'n' ? '\n' : e);
            }
            return sb.ToString();
        }
    }
}
