/*
 * Sets up the application and, if a stored access token expires within the next hour and the
 * device is online, starts a token refresh before showing MainPage. ClearSettings wipes the stored
 * user, token and password, resets the customer, branch and company IDs to "0", and can optionally
 * rebuild MainPage.
 */
using System;
using Solmedex.Helpers;
using Solmedex.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using XF.Material.Forms;

namespace Solmedex
{
    public partial class App : Xamarin.Forms.Application
    {
        public bool isUserLogin = false;
        public App()
        {
            InitializeComponent();

            Material.Init(this);

            if ( !string.IsNullOrEmpty(Settings.AccessToken) )
            {
                // The token is renewed ahead of time, not only after expiry. For example, if it
                // expires at 10:30 UTC and it is now 09:45, then 10:45 > 10:30 and a refresh
                // starts.
                if ( DateTime.UtcNow.AddHours(1) > Settings.AccessTokenExpiration )
                {
                    if ( Connectivity.NetworkAccess == NetworkAccess.Internet )
                    {
                        ApiUsers apiUsers = new ApiUsers();
                        // The refresh is not awaited, so the constructor goes on and MainPage is
                        // built before the new token arrives.
                        apiUsers.GetNewTokenAsync().ConfigureAwait(false);
                    }
                }
            }

            MainPage = new MainPage();
        }


        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }

        /// <summary>
        /// Numeric IDs are reset to "0" rather than emptied, so readers that parse them still get a
        /// number.
        /// </summary>
        public static void ClearSettings(bool goMain)
        {
            Settings.User_ID = "";
            Settings.AccessToken = "";
            Settings.Customer_ID = "0";
            Settings.Password = "";
            Settings.Branch_ID = "0";
            Settings.Company_ID = "0";

            if ( goMain )
            {
                App.Current.MainPage = new MainPage();
            }
        }
    }

}
