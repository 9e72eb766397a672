// Stand-in for the few Silverlight for Windows Phone types that the app's shared code touches, so
// that code builds and runs on the .NET SDK. It is compiled into core/ only, never into the phone
// project, where the Windows Phone SDK supplies the real types.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace System.IO.IsolatedStorage
{
    /// <summary>
    /// One key/value store for the process. Save writes it to a file beside the program, and the
    /// store reads that file on first use, so settings outlive a run as they do on the phone.
    /// </summary>
    public sealed class IsolatedStorageSettings
    {
        private static IsolatedStorageSettings applicationSettings;
        private static readonly string FilePath = Path.Combine(AppContext.BaseDirectory, "ApplicationSettings.txt");
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                lock (FilePath)
                {
                    if (applicationSettings == null)
                    {
                        applicationSettings = new IsolatedStorageSettings();
                        applicationSettings.Load();
                    }
                    return applicationSettings;
                }
            }
        }

        public object this[string key]
        {
            get { lock (values) return values[key]; }
            set { lock (values) values[key] = value; }
        }

        public void Add(string key, object value)
        {
            lock (values) values.Add(key, value);
        }

        /// <summary>
        /// One line a key: the key, the value's type and the value as JSON, separated by tabs.
        /// </summary>
        public void Save()
        {
            StringBuilder text = new StringBuilder();
            lock (values)
            {
                foreach (KeyValuePair<string, object> pair in values)
                {
                    string type = pair.Value == null ? "" : pair.Value.GetType().AssemblyQualifiedName;
                    string json = pair.Value == null ? "null" : ToJson(pair.Value);
                    text.Append(pair.Key).Append('\t').Append(type).Append('\t').Append(json).Append('\n');
                }
            }
            lock (FilePath) File.WriteAllText(FilePath, text.ToString(), Encoding.UTF8);
        }

        private void Load()
        {
            if (!File.Exists(FilePath))
                return;
            foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
            {
                string[] parts = line.Split('\t', 3);
                if (parts.Length < 3)
                    continue;
                values[parts[0]] = parts[1].Length == 0 ? null : FromJson(Type.GetType(parts[1], true), parts[2]);
            }
        }

        private static string ToJson(object value)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                new DataContractJsonSerializer(value.GetType()).WriteObject(ms, value);
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        private static object FromJson(Type type, string json)
        {
            using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                return new DataContractJsonSerializer(type).ReadObject(ms);
            }
        }
    }
}

namespace System.Windows
{
    /// <summary>
    /// An element of the visual tree; here it only holds its children.
    /// </summary>
    public class DependencyObject
    {
        public List<DependencyObject> Children { get; } = new List<DependencyObject>();
    }
}

namespace System.Windows.Media
{
    public static class VisualTreeHelper
    {
        public static int GetChildrenCount(DependencyObject reference)
        {
            return reference.Children.Count;
        }

        public static DependencyObject GetChild(DependencyObject reference, int childIndex)
        {
            return reference.Children[childIndex];
        }
    }
}

namespace System.Windows.Controls { }
namespace System.Windows.Media.Animation { }
namespace System.Windows.Ink { }
namespace System.Windows.Interop { }
