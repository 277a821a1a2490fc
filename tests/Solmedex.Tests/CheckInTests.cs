/*
 * Drives the location check-in page as a student, a teacher and a staff member, and checks the
 * App_Attendance rows the server stores. Locate sets the phone's position and taps the locate
 * button, granting the permission when asked; the page compares the distance to the branch centre
 * with the radius to enable check-in. Today reads back a user's rows dated today, and Followers
 * counts the check-in pages subscribed to the geolocator's position event, to show the page is
 * subscribed only while it is on screen.
 */
using System;
using System.Linq;
using System.Reflection;
using Plugin.Geolocator;
using Plugin.Settings;
using Solmedex.Model.Tables;
using Xunit;

namespace Solmedex.Tests
{
    // The central branch is at 35.701, 51.391 with a radius of 150 m.
    public class CheckInTests : AppTest
    {
        /// <summary>
        /// Matching on the date part keeps only rows stamped today, which is why the student test
        /// avoids moving a check-in across midnight.
        /// </summary>
        App_Attendance[] Today(long customer) => Store.L<App_Attendance>().Where(x => x.Attendance_Customer_Ref == customer && x.Attendance_Date.Date == DateTime.Today).ToArray();

        // The check-in pages following the phone's position.
        static int Followers() => ((Delegate)typeof(GeolocatorImplementation).GetField("PositionChanged", BindingFlags.NonPublic | BindingFlags.Instance)
            .GetValue(CrossGeolocator.Current))?.GetInvocationList().Count(d => d.Target is Solmedex.Views.GPSAttendPage) ?? 0;

        // Sets the phone's location, then "find my location" (granting the permission if it is asked).
        static string Locate(string lat, string lon)
        {
            Do("location " + lat + " " + lon);
            var screen = Do("tap btnLocation");
            // When the screen shows the permission prompt's buttons, the permission is granted and
            // the screen after that answer is returned.
            return screen.Contains("[1 اجازه]") ? Do("answer اجازه") : screen;
        }

        [Fact]
        public void StudentChecksInAndOutInsideTheRadiusAndSeesTheDay()
        {
            Login("0012345678", "1234");
            var others = Followers();
            Do("tap btnAttendance");
            // Locating twice checks that the distance and the map follow the latest position.
            Locate("35.7016", "51.3913");
            var screen = Locate("35.7015", "51.3912");
            // From the centre, 0.0005° north and 0.0002° east come to about 55.6 m and 18.1 m,
            // giving 58.46 m, inside the 150 m radius.
            Assert.Contains("lbllocationDesc Label: در محدوده هستید. فاصله از مرکز: 58.46 متر", screen);
            Assert.Contains("MyMap Map: map 35.70150,51.39120", screen);
            Assert.Contains("btnCheckin Button: ثبت ورود", screen);
            Assert.Equal(others + 1, Followers());

            Do("tap btnCheckin");
            Assert.Contains("alert \"پیام\": ورود شما با موفقیت ثبت شد", Do("answer بله"));
            Do("answer تایید");
            var checkin = Assert.Single(Today(1));
            Assert.Equal(0, checkin.Attendance_Kind);
            Assert.Equal(1, checkin.Attendance_Branch_Ref);

            // The check-in is moved 90 minutes back, except before 02:00, when that could push it
            // into yesterday and out of Today; the check-out's duration in seconds must then fall
            // between 5400 and 5430 (or 0 and 30), the 30 s allowing for the test's own running
            // time.
            var back = DateTime.Now.TimeOfDay > TimeSpan.FromHours(2) ? 90 : 0;
            checkin.Attendance_Date = checkin.Attendance_Date.AddMinutes(-back);
            Do("tap btnCheckout");
            Assert.Contains("alert \"پیام\": خروج شما با موفقیت ثبت شد", Do("answer بله"));
            Do("answer تایید");
            var checkout = Today(1).Single(x => x.Attendance_Kind == 1);
            Assert.InRange(checkout.Attendance_Duration, back * 60, back * 60 + 30);

            screen = Do("tab 2");
            Assert.Contains("AttendListView ListView: 2 items", screen);
            Assert.Contains("2. خروج | " + checkout.Attendance_Date.ToShortTimeString() + " | شعبه مرکزی | " + TimeSpan.FromSeconds(checkout.Attendance_Duration).ToString(@"hh\:mm\:ss"), screen);

            // the page follows the position only while it shows
            Assert.Equal((false, others), (CrossGeolocator.Current.IsListening, Followers()));
            Do("tab 1");
            Assert.Equal((true, others + 1), (CrossGeolocator.Current.IsListening, Followers()));
            Do("back");
            Assert.Equal((false, others), (CrossGeolocator.Current.IsListening, Followers()));
        }

        // The check-in button follows the distance (on the Earth, against the branch's radius); the check-out button
        // is never disabled, the server refuses it.
        [Fact]
        public void OutsideTheRadiusTheTeacherCannotCheckIn()
        {
            Login("0023456789", "2345");
            Do("tap btnCheckIn");
            var screen = Locate("35.70244", "51.391");
            // 0.00144° north of the centre is about 160 m, beyond the radius, so check-in is
            // disabled.
            Assert.Contains("lbllocationDesc Label: در محدوده نیستید. فاصله از مرکز: 160.12 متر", screen);
            Assert.Contains("btnCheckin Button (disabled): ثبت ورود", screen);
            Do("tap btnCheckout");
            // The server refuses a check-out with no check-in, and no row is stored.
            Assert.Contains("alert \"خطا\": ابتدا ورود خود را ثبت نمایید", Do("answer بله"));
            Do("answer تایید");
            Assert.Empty(Today(2));

            // Setting the position alone updates the page, because it follows position changes;
            // 0.00165° east is 148.99 m, just inside.
            screen = Do("location 35.701 51.39265");
            Assert.Contains("در محدوده هستید. فاصله از مرکز: 148.99 متر", screen);
            Do("tap btnCheckin");
            Do("answer بله");
            Do("answer تایید");
            var checkin = Assert.Single(Today(2));
            Do("tap btnCheckin");
            // A second check-in on the same day is refused with the first one's HH:mm and adds no
            // row.
            Assert.Contains("alert \"خطا\": ورود شما قبلا در ساعت " + checkin.Attendance_Date.ToString("HH:mm") + " ثبت شده است", Do("answer بله"));
            Assert.Single(Today(2));
        }

        // The permission is asked until granted, then never again; no fix and no server each give their message.
        [Fact]
        public void StaffLocationErrorsAndTheRecordsOfAPickedDay()
        {
            LoginMenu("0034567890", "3456", 3);
            Assert.Contains("[1 اجازه] [2 رد]", Do("tap btnLocation"));
            // Denying the permission gives an error alert; the next tap shows a notice before
            // asking again.
            Assert.Contains("alert \"خطا\": بدون دسترسی به سرویس مکان یاب شما کاری نمیشه کرد!", Do("answer رد"));
            Do("answer تایید");
            Assert.Contains("alert \"پیام مهم\": دسترسی به سرویس مکان یاب لازم است", Do("tap btnLocation"));
            Do("answer تایید");
            var screen = Do("answer اجازه");
            Assert.Contains("lbllocationDesc Label: متاسفانه خطایی رخ داده است", screen);
            Assert.Contains("btnCheckin Button (disabled)", screen);

            Do("location 35.7012 51.3913");
            screen = Do("tap btnLocation");
            Assert.DoesNotContain("اجازه", screen);
            Assert.Contains("در محدوده هستید.", screen);

            // The API address is pointed away from the test server so the check-in request fails:
            // a toast shows, the shell stays and no row is stored; then the address is restored.
            CrossSettings.Current.AddOrUpdateValue("API_URL", "http://127.0.0.1:1");
            Do("tap btnCheckin");
            screen = Do("answer بله");
            Assert.Contains("toast: متاسفانه خطایی رخ داده است", screen);
            Assert.StartsWith("StaffMDPage", screen);
            CrossSettings.Current.AddOrUpdateValue("API_URL", Url);
            Assert.Empty(Today(3));

            Do("tab 2");
            screen = PickDate("entDate", "stackDate", DateTime.Today.AddDays(-1));
            Assert.Contains("AttendListView ListView: 2 items", screen);
            // The check-in row's duration reads 00:00:00 and the check-out's reads 08:00:00, the
            // span from 8:00 to 16:00.
            Assert.Contains("1. ورود | " + DateTime.Today.AddHours(8).ToShortTimeString() + " | شعبه مرکزی | 00:00:00", screen);
            Assert.Contains("2. خروج | " + DateTime.Today.AddHours(16).ToShortTimeString() + " | شعبه مرکزی | 08:00:00", screen);

            // without the server the page cannot learn where the branch is, and says so
            Offline();
            Assert.Contains("toast: متاسفانه خطایی رخ داده است", Menu(3));
        }
    }
}
