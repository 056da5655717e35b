using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using NeoNatalie.Host;
using Xamarin.Forms;
using Xunit;

namespace NeoNatalie.Tests.App
{
    [CollectionDefinition("App", DisableParallelization = true)]
    public class AppCollection { }

    /// <summary>
    /// Starts the real App on the host's phone stand-in with a fresh data folder, and finds and
    /// taps what the current page shows, as a user of the host would.
    /// </summary>
    public class PhoneDriver
    {
        public readonly Phone Phone = new Phone();

        /// <summary>Starts the app on a fresh data folder, or again on the folder of an earlier start.</summary>
        public static async Task<PhoneDriver> Start(string dataFolder = null)
        {
            Phone.UseDataFolder(dataFolder ?? Path.Combine(Path.GetTempPath(), "neonatalie-tests", Guid.NewGuid().ToString("N")));
            var driver = new PhoneDriver();
            await driver.Phone.Start();
            await driver.WaitForPage("LandingPage");
            // A new process starts signed out; in this one the signed-in user of an earlier test is still held.
            if (Live.App.UserIsLoggedIn) await driver.Phone.Ui.Run(Live.App.LogOut);
            return driver;
        }

        public Page Page => Phone.CurrentPage;

        public async Task WaitFor(Func<bool> condition, string what, int seconds = 10)
        {
            for (var i = 0; i < seconds * 20; i++)
            {
                if (await Phone.Ui.Run(() => Task.FromResult(condition()))) return;
                await Task.Delay(50);
            }
            throw new TimeoutException($"Waited for {what}; page {Page?.GetType().Name}: {string.Join(" / ", await Screen())}");
        }

        public Task WaitForPage(string name) => WaitFor(() => Phone.App.MainPage is NavigationPage && Page.GetType().Name == name, name);

        public Task Shows(string text)
            => WaitFor(() => Phone.Render(new System.Collections.Generic.List<object>()).Any(l => l.Contains(text)), $"'{text}'");

        public Task<string[]> Screen() => Phone.Ui.Run(() => Task.FromResult(Phone.Render(new System.Collections.Generic.List<object>()).ToArray()));

        /// <summary>Taps the numbered item whose line contains the text, once it shows (lists load after their page).</summary>
        public async Task Tap(string text, string typed = null)
        {
            var items = new System.Collections.Generic.List<object>();
            System.Collections.Generic.List<string> lines;
            for (var i = 0; ; i++)
            {
                items.Clear();
                lines = await Phone.Ui.Run(() => Task.FromResult(Phone.Render(items)));
                if (i == 100 || lines.Any(l => l.StartsWith("[") && l.Contains(text))) break;
                await Task.Delay(50);
            }
            var line = lines.FirstOrDefault(l => l.StartsWith("[") && l.Contains(text))
                       ?? throw new InvalidOperationException($"No '{text}' on {string.Join(" / ", lines)}");
            var number = int.Parse(line.Substring(1, line.IndexOf(']') - 1));
            await Phone.Ui.Run(() => Phone.Use(items[number - 1], typed));
        }

        public async Task Answer(string expectedDialogText, int choice)
        {
            await WaitFor(() => Phone.PendingDialog != null, $"dialog '{expectedDialogText}'");
            Assert.Contains(expectedDialogText, Phone.Dialogs.Last());
            await Phone.Ui.Run(() => Phone.Answer(choice));
        }

        /// <summary>Opens entry N (1 Learners, 2 Prebriefs, 3 Settings, 4 Session queue) of the landing page's menu.</summary>
        public async Task OpenMenu(int entry, string page)
        {
            await Tap("(icon)");
            await Answer("Learners  [2] Prebriefs  [3] Settings  [4] Session queue", entry);
            await WaitForPage(page);
        }

        /// <summary>Opens Settings and taps the hidden feature eight times, which shows the tester's settings.</summary>
        public async Task OpenHiddenSettings()
        {
            await OpenMenu(3, "SettingsPage");
            for (var i = 0; i < 8; i++) await Tap("Show heart rate?");
            await Shows("<View babies>");
        }

        /// <summary>The numbered rows and buttons of the current page, without their numbers.</summary>
        public async Task<string[]> Items() => (await Screen()).Where(l => l.StartsWith("[")).Select(l => l.Substring(l.IndexOf(']') + 2)).ToArray();

        /// <summary>Waits until the numbered items are these (lists load after the page shows).</summary>
        public async Task ShowsItems(params string[] expected)
        {
            for (var i = 0; i < 100 && !(await Items()).SequenceEqual(expected); i++) await Task.Delay(50);
            Assert.Equal(expected, await Items());
        }

        public Task Back() => Phone.Ui.Run(() => Page.Navigation.PopAsync());
    }
}
