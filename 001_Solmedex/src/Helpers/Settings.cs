/*
 * Keeps the app's login state, server addresses and per-user options in the Plugin.Settings store,
 * with one static property per key. Each key is the property's own name via nameof, and each
 * getter falls back to a fixed default when the key is missing. IDs and flags are kept as strings
 * with "0" as the unset value. Only Password goes through Xamarin.Essentials SecureStorage.
 */
using System;
using System.Collections.Generic;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace Solmedex.Helpers
{
    public static class Settings
    {
        /// <summary>
        /// Fetched on every access rather than cached, so each property reads the current platform
        /// settings instance.
        /// </summary>
        private static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }

        #region Setting Constants
        public static string Username
        {
            get
            {
                // Renaming any property here changes its key, so values saved under the old name
                // are no longer found.
                return AppSettings.GetValueOrDefault(nameof(Username), string.Empty);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(Username), value);
            }
        }
        public static string Password
        {
            get 
            {
                // Blocks the caller until SecureStorage answers; a missing key comes back null and
                // is turned into an empty string.
                return Xamarin.Essentials.SecureStorage.GetAsync(nameof(Password)).Result ?? string.Empty;
            }
            set 
            {
                // Waits for the write to finish before the setter returns. Logout writes an empty
                // string here rather than removing the key.
                Xamarin.Essentials.SecureStorage.SetAsync(nameof(Password), value).Wait();
            }
        }
        public static string AccessToken
        {
            get
            {
                // Empty when no token has been saved; the admin logout writes an empty string
                // back.
                return AppSettings.GetValueOrDefault(nameof(AccessToken), string.Empty);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(AccessToken), value);
            }
        }

        public static string Roles
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(Roles), string.Empty);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(Roles), value);
            }
        }
        public static string User_ID
        {
            get
            {
                // Defaults to empty, unlike the other IDs below, which default to "0".
                return AppSettings.GetValueOrDefault(nameof(User_ID), string.Empty);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(User_ID), value);
            }
        }
      
        public static string Customer_ID
        {
            get
            {
                // Stored as text, with "0" serving as the unset value that logout also writes
                // back.
                return AppSettings.GetValueOrDefault(nameof(Customer_ID), "0");
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(Customer_ID), value);
            }
        }
        public static string Company_ID
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(Company_ID), "0");
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(Company_ID), value);
            }
        }
        public static string Branch_ID
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(Branch_ID), "0");
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(Branch_ID), value);
            }
        }
        public static DateTime AccessTokenExpiration
        {
            get
            {
                // With no saved value, the getter returns the current UTC time at the moment of
                // the read, so an unset expiration reads as now.
                return AppSettings.GetValueOrDefault(nameof(AccessTokenExpiration), DateTime.UtcNow);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(AccessTokenExpiration), value);
            }
        }

        public static string API_URL
        {
            get
            {
                // Empty until a server address is saved; API_URL and Web_URL are stored
                // separately.
                return AppSettings.GetValueOrDefault(nameof(API_URL), "");
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(API_URL), value);
            }
        }

        public static string Web_URL
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(Web_URL), "");
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(Web_URL), value);
            }
        }

        #endregion
        #region Setting Constants of Request
        // مثلا ریال یا تومان
        public static string MoneyUnit
        {
            get
            {
                // Defaults to "0", while its display text below has its own default, so the two
                // are stored and changed independently.
                return AppSettings.GetValueOrDefault(nameof(MoneyUnit), "0");
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(MoneyUnit), value);
            }
        }
        // متن نمایش داد شود
        public static string MoneyUnitText
        {
            get
            {
                // Returns a fixed label until another text is saved.
                return AppSettings.GetValueOrDefault(nameof(MoneyUnitText), "ریال");
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(MoneyUnitText), value);
            }
        }

        // main role for this user 
        public static string RoleKind
        {
            get
            {
                // Stored as a string code, with "0" when no role has been saved; nothing here
                // checks the value.
                return AppSettings.GetValueOrDefault(nameof(RoleKind), "0");
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(RoleKind), value);
            }
        }
        public static string LastMessageID
        {
            get
            {
                // Starts at "0" when no message ID has been recorded yet.
                return AppSettings.GetValueOrDefault(nameof(LastMessageID), "0");
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(LastMessageID), value);
            }
        }
        public static string CanSwitch
        {
            get
            {
                // CanSwitch, ShowType and CanEditProfile hold string flags or codes that read as
                // "0" until set.
                return AppSettings.GetValueOrDefault(nameof(CanSwitch), "0");
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(CanSwitch), value);
            }
        }
        public static string ShowType
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(ShowType), "0");
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(ShowType), value);
            }
        }
        public static string CanEditProfile
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(CanEditProfile), "0");
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(CanEditProfile), value);
            }
        }
        #endregion
    }
}
