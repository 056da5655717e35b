/*
 * Starts the app through PhoneDriver and checks that the landing screen shows both training
 * choices. It then opens each of the four menu entries in turn and returns to the landing page
 * after each one.
 */
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace NeoNatalie.Tests.App
{
    [Collection("App")]
    public class StartTests
    {
        [Fact]
        public async Task The_landing_page_menu_opens_each_menu_page()
        {
            var phone = await PhoneDriver.Start();
            var landing = string.Join("\n", await phone.Screen());
            Assert.Contains("Individual skill training", landing);
            Assert.Contains("Scenario team training", landing);

            var menu = new[] { ("Learners", "LearnersListPage"), ("Prebriefs", "ListScenariosPage"), ("Settings", "SettingsPage"), ("Session queue", "SessionQueuePage") };
            for (var i = 0; i < menu.Length; i++)
            {
                // Menu positions are one-based, so array entry i is opened as item i + 1, with the
                // page name in Item2 passed alongside it.
                await phone.OpenMenu(i + 1, menu[i].Item2);
                await phone.Back();
                // Waiting for LandingPage after Back makes the next OpenMenu start from the
                // landing page.
                await phone.WaitForPage("LandingPage");
            }
        }
    }
}
