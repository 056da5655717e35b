/*
 * Covers the settings page against the training API. It checks logging in and out and what that
 * does to the learner list, a learner carried from one phone to another through a local
 * TrainingApiServer, and a setting kept across a restart on the same data folder. LogInAndSync
 * points the app at the server through the hidden settings, logs in and starts a sync. FreePort
 * gives the server its port.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using NeoNatalie.TrainingApi;
using Xunit;

namespace NeoNatalie.Tests.App
{
    [Collection("App")]
    public class SettingsAndSyncTests
    {
        [Fact]
        public async Task Logging_in_moves_the_guests_learners_to_the_user_and_logging_out_returns_to_the_guest()
        {
            // The variable belongs to the whole test process, so the finally below clears it even
            // when an assertion fails; otherwise later tests in the collection would still see it.
            Environment.SetEnvironmentVariable("NEONATALIE_USER_APPROVED", "false");
            try
            {
                var phone = await PhoneDriver.Start();
                await phone.OpenMenu(3, "SettingsPage");
                await phone.Tap("<Log in>");
                await phone.Shows("Logged in as: trainer");
                await phone.Shows("Your organisation has no data agreement");
                await phone.Back();
                await phone.OpenMenu(1, "LearnersListPage");
                await phone.ShowsItems("Guest", "<Add learner>");
                await phone.Back();

                await phone.OpenMenu(3, "SettingsPage");
                await phone.Tap("<Log out>");
                await phone.Shows("Not logged in");
                await phone.Back();
                await phone.OpenMenu(1, "LearnersListPage");
                // After logging out, even the guest is gone and only the add button remains.
                await phone.ShowsItems("<Add learner>");
            }
            finally
            {
                Environment.SetEnvironmentVariable("NEONATALIE_USER_APPROVED", null);
            }
        }

        [Fact]
        public async Task A_learner_synced_from_one_phone_reaches_another_phone_of_the_same_user()
        {
            // The server is disposed at the end of the test by the using declaration.
            using var server = new TrainingApiServer(FreePort());
            var first = await PhoneDriver.Start();
            await first.OpenMenu(1, "LearnersListPage");
            await LearnersAndPrebriefsTests.SaveNewLearner(first, "Anna");
            await first.Back();
            var userId = await LogInAndSync(first, server.Endpoint);
            // The sync runs on after the tap; it is done when the scenarios, synced after the learners, are on the server.
            using var http = new HttpClient();
            // Polls for up to 100 × 50 ms, five seconds, and goes on without failing if the
            // scenarios never appear; the final item check then fails instead.
            for (var i = 0; i < 100 && !(await http.GetStringAsync($"{server.Endpoint}scenarios?owner={userId}")).Contains("Scenario 1"); i++)
                await Task.Delay(50);

            // Started without a folder, the second phone gets a fresh data folder, so Anna can
            // only arrive through the server.
            var second = await PhoneDriver.Start();
            await LogInAndSync(second, server.Endpoint);
            // The list is read when its page opens, so the page is reopened up to 50 times until
            // more than the two local items show.
            for (var i = 0; i < 50; i++)
            {
                await second.OpenMenu(1, "LearnersListPage");
                await Task.Delay(100);
                if ((await second.Items()).Length > 2) break;
                await second.Back();
            }
            await second.ShowsItems("Anna", "Guest", "Guest", "<Add learner>");
        }

        [Fact]
        public async Task Settings_are_still_set_after_a_restart()
        {
            var phone = await PhoneDriver.Start();
            await phone.OpenMenu(3, "SettingsPage");
            await phone.Tap("switch off");
            await phone.Shows("switch on");

            // Passing HOME as the folder makes the restart reuse a data folder instead of a fresh
            // one, so the switch has to come back from stored settings.
            var dataFolder = Environment.GetEnvironmentVariable("HOME");
            var restarted = await PhoneDriver.Start(dataFolder);
            await restarted.OpenMenu(3, "SettingsPage");
            // The exact numbered line pins the saved state to the second item of the page.
            await restarted.Shows("[2] switch on");
        }

        /// <summary>Points the app at the server (test mode, custom endpoint), logs in and syncs; gives the user id.</summary>
        private static async Task<string> LogInAndSync(PhoneDriver phone, string endpoint)
        {
            await phone.OpenHiddenSettings();
            // The search text includes the number, so only item 5 matches; per the summary above,
            // this is the test-mode switch.
            await phone.Tap("[5] switch");
            // The entry is found by the start of its current text, and the server endpoint is
            // typed into it before Custom selects it.
            await phone.Tap("entry \"https://203.0.113.10", endpoint);
            await phone.Tap("<Custom>");
            await phone.Shows("Selected:");
            await phone.Tap("<Log in>");
            await phone.Shows("Logged in as: trainer");
            // Captured before Sync. The line after Logged in as: trainer holds the user id, which
            // is returned and used to query the server.
            var screen = await phone.Screen();
            await phone.Tap("<Sync>");
            await phone.Back();
            await phone.WaitForPage("LandingPage");
            return screen[Array.IndexOf(screen, "Logged in as: trainer") + 1];
        }

        /// <summary>
        /// Port 0 lets the operating system pick an unused port. The listener is stopped so the
        /// server can bind that port, and nothing reserves it in between.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
