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
            Assert.Contains("آموزشگاه زبان سلمدکس", screen);
            var menu = Do("menu");
            Assert.Contains("ورود به ناحیه کاربری", menu);
            Assert.Contains("link: " + Url + "/Help/App/index.html", Do("item MenuItemsListView 3"));
        }

        [Fact]
        public void LoginWithAnEmptyNationalCodeAsksForIt()
        {
            Start();
            Do("menu");
            Do("item MenuItemsListView 2");
            Do("type EntryPassword 1234");
            Assert.Contains("toast: کد ملی یا نام کاربری را وارد نمایید", Do("tap 3"));
        }
    }
}
