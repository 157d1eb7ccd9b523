// Stand-in for Xamarin.Essentials (its netstandard build throws off a device): the data folder, SecureStorage kept in a file there, Launcher and Clipboard shown on the device's screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string AppDataDirectory { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "NewsExchange");
    }

    /// <summary>
    /// Keeps the values Base64-encoded in a plain file in the data folder, unlike
    /// Xamarin.Essentials, which uses the platform's keystore.
    /// </summary>
    public static class SecureStorage
    {
        static readonly object gate = new object();

        static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "securestorage");

        static Dictionary<string, string> Read() => !File.Exists(FilePath) ? new Dictionary<string, string>()
            : File.ReadAllLines(FilePath).Select(l => l.Split(' ')).ToDictionary(p => Decode(p[0]), p => Decode(p[1]));

        static string Encode(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s));

        static string Decode(string s) => Encoding.UTF8.GetString(Convert.FromBase64String(s));

        public static Task<string> GetAsync(string key)
        {
            lock (gate)
                return Task.FromResult(Read().TryGetValue(key, out var value) ? value : null);
        }

        public static Task SetAsync(string key, string value)
        {
            lock (gate)
            {
                var values = Read();
                values[key] = value ?? throw new ArgumentNullException(nameof(value));
                Directory.CreateDirectory(FileSystem.AppDataDirectory);
                File.WriteAllLines(FilePath, values.Select(p => Encode(p.Key) + " " + Encode(p.Value)));
            }
            return Task.CompletedTask;
        }
    }

    public static class Launcher
    {
        public static event Action<string> Shown;

        /// <summary>
        /// Opens nothing here and only raises Shown, unlike Xamarin.Essentials, which hands the URI
        /// to the system.
        /// </summary>
        public static Task OpenAsync(string uri)
        {
            Shown?.Invoke("Opened " + new Uri(uri).OriginalString);
            return Task.CompletedTask;
        }
    }

    public static class Clipboard
    {
        static string text;

        public static event Action<string> Shown;

        public static Task SetTextAsync(string text)
        {
            Clipboard.text = text;
            Shown?.Invoke("Clipboard: " + text);
            return Task.CompletedTask;
        }

        public static Task<string> GetTextAsync() => Task.FromResult(text);
    }
}
