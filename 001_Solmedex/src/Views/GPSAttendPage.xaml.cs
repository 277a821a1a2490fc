/*
 * Lets the user record an attendance only while the device is within the saved branch's radius.
 * The constructor starts loading the branch by Settings.Branch_ID and subscribes
 * Current_PositionChanged to geolocator updates. Each update takes a fresh fix, centres the map,
 * shows the distance to the branch centre and enables btnCheckin only when that distance is within
 * Branch_Radius. The branch field is the shared state: while it is null, position updates return
 * early and OnAppearing does not resubscribe. Handle_Clicked runs the same check on demand after
 * securing location permission, and Handle_Clicked_1 and Handle_Clicked_2 post attendance records
 * of kind 0 and kind 1.
 */
using Plugin.Geolocator;
using Rg.Plugins.Popup.Services;
using Solmedex.Helpers;
using Solmedex.Model.Tables;
using Solmedex.Services;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Views
{
    public partial class GPSAttendPage : ContentPage
    {
        /// <summary>
        /// Branch record loaded from the API by Settings.Branch_ID; it supplies the centre
        /// coordinates and Branch_Radius for the distance test, and stays null if loading failed or
        /// has not finished yet.
        /// </summary>
        Pub_Branch branch;

        public GPSAttendPage()
        {
            InitializeComponent();

            // InitializeLocation is async void and is not awaited, so the constructor returns
            // before the branch is loaded; OnAppearing can then run with branch still null and
            // leaves the subscription to this call.
            InitializeLocation();
        }

        protected override async void OnAppearing()
        {
            // The button starts disabled on every appearance and is re-enabled only by a position
            // check that finds the user in range.
            btnCheckin.IsEnabled = false;
            btnCheckin.TextColor = Color.White;
            base.OnAppearing();

            // back on the page: the location is followed again
            if (branch != null)
            {
                // Removing the handler before adding it keeps a single subscription on the shared
                // CrossGeolocator.Current even if it was already attached, so one position change
                // triggers one check rather than several.
                CrossGeolocator.Current.PositionChanged -= Current_PositionChanged;
                CrossGeolocator.Current.PositionChanged += Current_PositionChanged;
                if (!CrossGeolocator.Current.IsListening)
                {
                    // Listens with a minimum interval of one second and a minimum distance of 0.01
                    // metres, so almost any movement raises PositionChanged.
                    await CrossGeolocator.Current.StartListeningAsync(TimeSpan.FromSeconds(1), 0.01);
                }
            }
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
            // Detaching and stopping here keeps location updates from reaching this page after
            // another page or tab is shown; OnAppearing reattaches them when branch is already
            // loaded.
            CrossGeolocator.Current.PositionChanged -= Current_PositionChanged;
            await CrossGeolocator.Current.StopListeningAsync();
        }

        private async void InitializeLocation()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                btnCheckin.IsEnabled = false;
                btnCheckin.TextColor = Color.White;
            });

            // IsSupported is checked before any use of CrossGeolocator.Current, and each early
            // return leaves the button disabled with no subscription; Handle_Clicked can retry
            // later.
            if (!CrossGeolocator.IsSupported)
            {
                await DisplayAlert("خطا", "سرویس مکان یاب پشتیبانی نمی شود", "تایید");
                return;
            }

            if (!CrossGeolocator.Current.IsGeolocationEnabled || !CrossGeolocator.Current.IsGeolocationAvailable)
            {
                await DisplayAlert("خطا", "سرویس مکان یاب خاموش است", "تایید");
                return;
            }
            
            try
            {
                // انشعاب ها 
                ApiBase apiBase = new ApiBase();
                // A failure is only reported with a short message; execution still subscribes
                // below, but with branch null every position update returns before any check.
                branch = await apiBase.SelectBranchAsync(Settings.Branch_ID);
            }
            catch (Exception)
            {
                DependencyService.Get<IMessage>().ShortTime("متاسفانه خطایی رخ داده است");
            }

            CrossGeolocator.Current.PositionChanged -= Current_PositionChanged;
            CrossGeolocator.Current.PositionChanged += Current_PositionChanged;
            if (!CrossGeolocator.Current.IsListening)
            {
                await CrossGeolocator.Current.StartListeningAsync(TimeSpan.FromSeconds(1), 0.01);
            }

        }

        /// <summary>
        /// Runs on each geolocator update. It ignores the position in e and requests a fresh fix
        /// instead. Example: with radius 100 and distance 87.456 the label turns green, shows 87.46
        /// and the button is enabled; with distance 120 the label is red and the button stays
        /// disabled.
        /// </summary>
        private async void Current_PositionChanged(object sender, Plugin.Geolocator.Abstractions.PositionEventArgs e)
        {
            // Disabling first keeps the button off while the fresh fix is fetched, and leaves it
            // off if either early return below is taken.
            Device.BeginInvokeOnMainThread(() =>
            {
                btnCheckin.IsEnabled = false;
                btnCheckin.TextColor = Color.White;
            });

            // Once listening has stopped, the button stays disabled and no fix is requested.
            if (!CrossGeolocator.Current.IsListening)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    btnCheckin.IsEnabled = false;
                });
                return;
            }

            if (branch == null)
                return;

            // DesiredAccuracy is set on the shared geolocator before each request; 10 asks for a
            // fix within about 10 metres.
            CrossGeolocator.Current.DesiredAccuracy = 10;
            var position = await CrossGeolocator.Current.GetPositionAsync();

            // Centres the map on the fix with a 0.1-mile radius, about 161 metres.
            MyMap.MoveToRegion(Xamarin.Forms.Maps.MapSpan.FromCenterAndRadius(new Xamarin.Forms.Maps.Position(position.Latitude, position.Longitude), Xamarin.Forms.Maps.Distance.FromMiles(0.1)));
            MyMap.IsShowingUser = true;
            
            double branch_radius = branch.Branch_Radius;
            
            // GetDistance takes the branch point first and the device point second; its result is
            // compared directly with Branch_Radius, so both must use the same unit.
            double distance = GlobalFunctions.GetDistance(branch.Branch_Latitude, branch.Branch_Longitude, position.Latitude, position.Longitude);
            // The same test, distance <= radius, decides the colour, the message and the button,
            // so a distance exactly equal to the radius counts as inside.
            lbllocationDesc.TextColor = distance <= branch_radius ? Color.Green : Color.Red;

            var msg = distance <= branch_radius ? "در محدوده هستید. " : "در محدوده نیستید. ";
            // The format "0.##" keeps at most two decimals and drops trailing zeros: 87.456
            // becomes 87.46 and 50.0 becomes 50.
            msg += "فاصله از مرکز: " + distance.ToString("0.##") + " متر";

            // Label text and button state are set through the main thread because this handler may
            // run off it.
            Device.BeginInvokeOnMainThread(() =>
            {
                lbllocationDesc.Text = msg;
            });

            if (distance <= branch_radius)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    btnCheckin.IsEnabled = true;
                    btnCheckin.TextColor = Color.White;
                });

            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    btnCheckin.IsEnabled = false;
                    btnCheckin.TextColor = Color.White;
                });

            }
        }

        /// <summary>
        /// On-demand version of the range check: it secures location permission, reloads the
        /// branch, takes one fix, shows the same result as Current_PositionChanged and then makes
        /// sure the listener is attached. Any exception, including a failed branch load, sets an
        /// error text on the label and shows a short message with the exception text.
        /// </summary>
        private async void Handle_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                btnCheckin.IsEnabled = false;
                btnCheckin.TextColor = Color.White;
            });


            try
            {
                var status = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Location);
                // When permission is not yet granted, an explanatory alert appears only if the
                // platform says a rationale should be shown; the permission is then requested and
                // the status is read back from the result dictionary.
                if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    if (await Plugin.Permissions.CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Plugin.Permissions.Abstractions.Permission.Location))
                    {
                        await DisplayAlert("پیام مهم", "دسترسی به سرویس مکان یاب لازم است", "تایید");
                    }

                    var results = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(new[] { Plugin.Permissions.Abstractions.Permission.Location });
                    status = results[Plugin.Permissions.Abstractions.Permission.Location];
                }

                // Only a granted status goes on to the check; other statuses clear the user marker
                // and the description and show an alert, except Unknown, which does nothing.
                if (status == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {

                    if (!CrossGeolocator.IsSupported)
                    {
                        await DisplayAlert("خطا", "سرویس مکان یاب پشتیبانی نمی شود", "تایید");

                    }
                    else if (!CrossGeolocator.Current.IsGeolocationEnabled || !CrossGeolocator.Current.IsGeolocationAvailable)
                    {
                        await DisplayAlert("خطا", "سرویس مکان یاب خاموش است", "تایید");
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            lbllocationDesc.Text = "درحال یافتن موقعیت شما...";
                        });

                        // انشعاب ها 
                        ApiBase apiBase = new ApiBase();
                        // Reloading here refreshes the shared field, so a branch load that failed
                        // at construction is recovered by pressing the button, and later position
                        // updates use the new value.
                        branch = await apiBase.SelectBranchAsync(Settings.Branch_ID);
                       
                        CrossGeolocator.Current.DesiredAccuracy = 10;
                        var position = await CrossGeolocator.Current.GetPositionAsync();

                        MyMap.MoveToRegion(Xamarin.Forms.Maps.MapSpan.FromCenterAndRadius(new Xamarin.Forms.Maps.Position(position.Latitude, position.Longitude), Xamarin.Forms.Maps.Distance.FromMiles(0.1)));
                        MyMap.IsShowingUser = true;

                        double branch_radius = branch.Branch_Radius;

                        double distance = GlobalFunctions.GetDistance(branch.Branch_Latitude, branch.Branch_Longitude, position.Latitude, position.Longitude);
                        lbllocationDesc.TextColor = distance <= branch_radius ? Color.Green : Color.Red;

                        var msg = distance <= branch_radius ? "در محدوده هستید. " : "در محدوده نیستید. ";
                        msg += "فاصله از مرکز: " + distance.ToString("0.##") + " متر";

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            lbllocationDesc.Text = msg;
                        });

                        if (distance <= branch_radius)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                btnCheckin.IsEnabled = true;
                                btnCheckin.TextColor = Color.White;
                            });

                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                btnCheckin.IsEnabled = false;
                                btnCheckin.TextColor = Color.White;
                            });

                        }

                        // The listener is attached after the one-off check so that later movement
                        // keeps the result current; remove-then-add keeps one subscription.
                        CrossGeolocator.Current.PositionChanged -= Current_PositionChanged;
                        CrossGeolocator.Current.PositionChanged += Current_PositionChanged;
                        if (!CrossGeolocator.Current.IsListening)
                        {
                            await CrossGeolocator.Current.StartListeningAsync(TimeSpan.FromSeconds(1), 0.01);
                        }
                    }
                }
                else if (status != Plugin.Permissions.Abstractions.PermissionStatus.Unknown)
                {
                    MyMap.IsShowingUser = false;
                    lbllocationDesc.Text = "";
                    await DisplayAlert("خطا", "بدون دسترسی به سرویس مکان یاب شما کاری نمیشه کرد!", "تایید");
                }
            }
            catch (Exception ex)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    lbllocationDesc.Text = "متاسفانه خطایی رخ داده است";
                });
                DependencyService.Get<IMessage>().ShortTime("متاسفانه خطایی رخ داده است" + ex.Message);
            }

        }

        /// <summary>
        /// After a yes/no confirmation, posts an App_Attendance of kind 0 for the saved customer
        /// and branch, stamped with the local DateTime.Now, while a loading page is shown. A
        /// success status shows a confirmation; otherwise the response body is shown as the error.
        /// </summary>
        private async void Handle_Clicked_1(object sender, EventArgs e)
        {
            try
            {
                bool result = await DisplayAlert("اخطار", "آیا مطمئن هستید؟", "بله", "خیر");
                if (result == false)
                    return;

                // A new loading page is created for each post, and it is hidden on both the normal
                // path and the exception path.
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiCustomer apiCustomer = new ApiCustomer();
                // long.Parse throws if either saved ID is empty or not numeric, and the catch then
                // shows the generic error.
                App_Attendance attendance = new App_Attendance()
                {
                    Attendance_Customer_Ref = long.Parse(Settings.Customer_ID),
                    Attendance_Branch_Ref = long.Parse(Settings.Branch_ID),
                    Attendance_Date = DateTime.Now,
                    Attendance_Kind = 0
                };
                var response = await apiCustomer.InsertAttendanceAsync(attendance, Settings.AccessToken);

                DependencyService.Get<ILodingPageService>().HideLoadingPage();

                if (response.IsSuccessStatusCode)
                {
                    await DisplayAlert("پیام", "ورود شما با موفقیت ثبت شد", "تایید");
                }
                else
                {
                    var msg = response.Content.ReadAsStringAsync().Result;
                    // Turns a JSON-encoded string body into plain text by removing backslashes and
                    // trimming surrounding double quotes, so a body of "abc", quotes included, is
                    // shown as abc.
                    msg = msg.Replace("\\", "").Trim(new char[] { '"' });
                    await DisplayAlert("خطا", msg, "تایید");
                }
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                // Only an exception whose message contains "401" opens Login; any other failure
                // gets the generic short message.
                if (ex.Message.Contains("401"))
                {
                    await Navigation.PushAsync(new Login());
                }
                else
                {
                    DependencyService.Get<IMessage>().ShortTime("متاسفانه خطایی رخ داده است");
                }
            }
        }

        /// <summary>
        /// Same confirm-and-post flow as Handle_Clicked_1; only Attendance_Kind, here 1, and the
        /// success text differ.
        /// </summary>
        private async void Handle_Clicked_2(object sender, EventArgs e)
        {
            try
            {
                bool result = await DisplayAlert("اخطار", "آیا مطمئن هستید؟", "بله", "خیر");
                if (result == false)
                    return;

                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiCustomer apiCustomer = new ApiCustomer();
                App_Attendance attendance = new App_Attendance()
                {
                    Attendance_Customer_Ref = long.Parse(Settings.Customer_ID),
                    Attendance_Branch_Ref = long.Parse(Settings.Branch_ID),
                    Attendance_Date = DateTime.Now,
                    Attendance_Kind = 1
                };
                var response = await apiCustomer.InsertAttendanceAsync(attendance, Settings.AccessToken);

                DependencyService.Get<ILodingPageService>().HideLoadingPage();

                if (response.IsSuccessStatusCode)
                {
                    await DisplayAlert("پیام", "خروج شما با موفقیت ثبت شد", "تایید");
                }
                else
                {
                    var msg = response.Content.ReadAsStringAsync().Result;
                    msg = msg.Replace("\\", "").Trim(new char[] { '"' });
                    await DisplayAlert("خطا", msg, "تایید");
                }
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                if (ex.Message.Contains("401"))
                {
                    await Navigation.PushAsync(new Login());
                }
                else
                {
                    DependencyService.Get<IMessage>().ShortTime("متاسفانه خطایی رخ داده است");
                }
            }

        }
    }
}
