// Stand-in for Xamarin.Essentials: the phone is online; opening a link shows it in the browser; secure storage.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Internet
    }

    public static class Connectivity
    {
        /// <summary>
        /// Fixed at Internet whatever the host's network state, whereas Xamarin.Essentials reads
        /// the device's current connectivity, which can also be None, Local or another value.
        /// </summary>
        public static NetworkAccess NetworkAccess => NetworkAccess.Internet;
    }

    public static class Launcher
    {
        /// <summary>
        /// Only reports the link to the device host and completes, whereas Xamarin.Essentials hands
        /// the URI to the platform to open.
        /// </summary>
        public static Task OpenAsync(Uri uri)
        {
            DeviceHost.Report("link: " + uri);
            return Task.CompletedTask;
        }
    }

    public static class Platform
    {
    }

    // The phone's secure storage: each value encrypted (AES-GCM) in a file of its own, apart from the app's settings,
    // under a key that the phone's keystore holds (here a file of the phone's data folder that the app never reads).
    public static class SecureStorage
    {
        static readonly object gate = new object();

        static string FilePath => Path.Combine(DeviceHost.DataFolder, "securestorage.json");

        static string KeyPath => Path.Combine(DeviceHost.DataFolder, "keystore");

        static byte[] Key()
        {
            if (!File.Exists(KeyPath))
            {
                Directory.CreateDirectory(DeviceHost.DataFolder);
                File.WriteAllBytes(KeyPath, RandomNumberGenerator.GetBytes(32));
            }
            return File.ReadAllBytes(KeyPath);
        }

        static Dictionary<string, string> Load()
        {
            return File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
                : new Dictionary<string, string>();
        }

        public static Task<string> GetAsync(string key)
        {
            lock (gate)
            {
                if (!Load().TryGetValue(key, out var text))
                    return Task.FromResult<string>(null);
                var data = Convert.FromBase64String(text);
                var plain = new byte[data.Length - 28];
                using (var aes = new AesGcm(Key(), 16))
                    aes.Decrypt(data.AsSpan(0, 12), data.AsSpan(28), data.AsSpan(12, 16), plain);
                return Task.FromResult(Encoding.UTF8.GetString(plain));
            }
        }

        public static Task SetAsync(string key, string value)
        {
            lock (gate)
            {
                var plain = Encoding.UTF8.GetBytes(value);
                var data = new byte[28 + plain.Length];
                RandomNumberGenerator.Fill(data.AsSpan(0, 12));
                using (var aes = new AesGcm(Key(), 16))
                    aes.Encrypt(data.AsSpan(0, 12), plain, data.AsSpan(28), data.AsSpan(12, 16));
                var values = Load();
                values[key] = Convert.ToBase64String(data);
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(values, Formatting.Indented));
                return Task.CompletedTask;
            }
        }
    }
}
