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
        }
    }
}
