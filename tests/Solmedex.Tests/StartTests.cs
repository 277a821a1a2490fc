/*
 * Starts the app as a guest and checks the main page, the help link from menu item 3, and the exit
 * item 4. On exit, "no" must return to the menu page and "yes" must close the app.
 */
using Xunit;

namespace Solmedex.Tests
{
    public class StartTests : AppTest
    {
        [Fact]
        public void StartShowsTheGuestMainPageWithItsMenu()
        {
            var screen = Start();
            Assert.StartsWith("MainPage > NavigationPage > MainPageDetail", screen);
            Assert.DoesNotContain("crash:", screen);
            Assert.Contains("آموزشگاه زبان سلمدکس", screen);
            var menu = Do("menu");
            Assert.Contains("ورود به ناحیه کاربری", menu);
            Assert.Contains("link: " + Url + "/Help/App/index.html", Do("item MenuItemsListView 3"));

            Do("menu");
            Assert.Contains("alert \"اخطار\": آیا می خواهید از برنامه خارج شوید؟", Do("item MenuItemsListView 4"));
            Assert.StartsWith("MainPage > MainPageMaster", Do("answer خیر"));
            Do("item MenuItemsListView 4");
            Assert.Contains("exit: the app is closed", Do("answer بله"));
        }
    }
}
