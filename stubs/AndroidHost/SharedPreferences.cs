// Stand-in for Android's SharedPreferences: string values kept in an XML file under the data folder's
// shared_prefs, as on a device.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;

namespace AndroidHost
{
    internal sealed class SharedPreferences : ISharedPreferences
    {
        private readonly string path;
        private readonly Dictionary<string, string> values;

        internal SharedPreferences(string name)
        {
            path = Path.Combine(Host.DataDirectory, "shared_prefs", name + ".xml");
            // Only string entries load, and Apply saves only strings; Android's file also keeps
            // int, long, float, boolean and set entries.
            values = File.Exists(path)
                ? XDocument.Load(path).Root.Elements("string").ToDictionary(e => (string)e.Attribute("name"), e => e.Value)
                : new Dictionary<string, string>();
        }

        public bool Contains(string key)
        {
            lock (values)
            {
                return values.ContainsKey(key);
            }
        }

        public string GetString(string key, string defValue)
        {
            lock (values)
            {
                return values.TryGetValue(key, out var value) ? value : defValue;
            }
        }

        public ISharedPreferencesEditor Edit() => new Editor(this);

        private void Apply(bool clear, Dictionary<string, string> changes)
        {
            lock (values)
            {
                if (clear)
                {
                    values.Clear();
                }

                foreach (var change in changes)
                {
                    if (change.Value == null)
                    {
                        values.Remove(change.Key);
                    }
                    else
                    {
                        values[change.Key] = change.Value;
                    }
                }

                Directory.CreateDirectory(Path.GetDirectoryName(path));
                new XDocument(new XElement("map", values.Select(v => new XElement("string", new XAttribute("name", v.Key), v.Value)))).Save(path);
            }
        }

        private sealed class Editor : ISharedPreferencesEditor
        {
            private readonly SharedPreferences preferences;
            private readonly Dictionary<string, string> changes = new Dictionary<string, string>();
            private bool clear;

            internal Editor(SharedPreferences preferences)
            {
                this.preferences = preferences;
            }

            public ISharedPreferencesEditor Clear()
            {
                clear = true;
                return this;
            }

            public ISharedPreferencesEditor PutString(string key, string value)
            {
                changes[key] = value;
                return this;
            }

            /// <summary>A removal is kept as a null value.</summary>
            public ISharedPreferencesEditor Remove(string key)
            {
                changes[key] = null;
                return this;
            }

            public bool Commit()
            {
                preferences.Apply(clear, changes);
                // Always true here, and the editor keeps its changes afterwards; Android's commit
                // returns false if writing fails and empties the editor.
                return true;
            }
        }
    }
}
