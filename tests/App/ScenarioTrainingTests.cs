/*
 * Runs scenario team training as the guest, once with the simulated manikin and once without one.
 * With the manikin, taps and manikin input are registered as actions, and the debrief carries the
 * chosen prebrief and a results graph. Without it, the debrief has no ventilation feedback. Both
 * tests end the training and reopen the saved session from the session queue. StartTeam and
 * EndAndFindInSessionQueue hold the shared first and last steps.
 */
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using Zalrevel.BLE.Simulation;

namespace NeoNatalie.Tests.App
{
    [Collection("App")]
    public class ScenarioTrainingTests
    {
        [Fact]
        public async Task A_scenario_with_the_manikin_registers_each_action_and_ends_in_a_debrief_with_its_prebrief()
        {
            // TimeScale is static, so it stays set for later tests. The no-manikin test below sets
            // none and keeps whatever an earlier test left.
            SimulatedManikin.TimeScale = 0.02;
            var phone = await PhoneDriver.Start();
            var manikin = phone.Phone.Adapter.Manikins[0];
            await StartTeam(phone);
            await phone.WaitForPage("SelectPreBriefPage");
            await phone.Tap("Scenario 1");
            await phone.Tap("<Continue>");
            await phone.WaitForPage("SelectPatientCasePage");
            await phone.Shows("Patient case 4");
            // With a prebrief chosen, the case list stops at case 4 and offers no random case.
            Assert.DoesNotContain(await phone.Screen(), l => l.Contains("Random") || l.Contains("Patient case 5"));
            await phone.Tap("Patient case 2");
            await phone.Tap("<Continue>");
            await phone.WaitForPage("ScenarioIntroPage");
            await phone.Tap("The baby is born");
            await phone.WaitForPage("ScenarioPage");

            // Two taps count the action twice, shown as Check airway 2 below. Lungs open then
            // turns into Lungs closed.
            await phone.Tap("Check airway");
            await phone.Tap("Check airway");
            await phone.Tap("<Lungs open>");
            await phone.Shows("Check airway 2");
            await phone.Shows("<Lungs closed>");
            // The tilt and the breaths that follow lead the app to register Open airway, which is
            // awaited next.
            await phone.Phone.Ui.Run(() => manikin.TiltHead(true));
            await phone.Phone.Ui.Run(() => manikin.Ventilate(6, 30, 1000));
            await phone.Shows("Open airway");
            // Manual override removes the Open airway entry just registered, so it is also missing
            // from the four actions counted in the graph.
            await phone.Tap("<Manual override>");
            Assert.DoesNotContain("Open airway", await phone.Screen());
            await phone.Tap("<Timeout>");

            await phone.WaitForPage("DebriefPage");
            await phone.Shows("Scenario: Scenario 1");
            await phone.Shows("What went well?");
            await phone.Tap("Show results");
            await phone.WaitForPage("DebriefGraphPage");
            await phone.Shows("graph action icons");
            // Check airway twice, lungs opened, and the timeout that ended it.
            Assert.Equal(4, (await phone.Screen()).Single(l => l.StartsWith("graph action icons")).Split(',').Length);
            await EndAndFindInSessionQueue(phone, "Patient case 2");
        }

        [Fact]
        public async Task A_scenario_without_a_manikin_saves_at_finish_and_its_debrief_has_no_ventilation_feedback()
        {
            var phone = await PhoneDriver.Start();
            await StartTeam(phone);
            await phone.WaitForPage("ConnectionPage");
            // Tapped after a manikin was sighted: the connect that would follow the sighting is cancelled.
            await Task.Delay(500);
            await phone.Tap("<Continue without manikin>");
            await phone.WaitForPage("SelectPreBriefPage");
            // After three seconds no connect may have gone through: every simulated manikin must
            // still be disconnected.
            await Task.Delay(3000);
            Assert.All(phone.Phone.Adapter.Manikins, m => Assert.Equal(Zalrevel.BLE.DeviceState.Disconnected, m.State));
            await phone.Tap("<Continue>");
            await phone.WaitForPage("ScenarioIntroPage");
            // Without a manikin, the intro page offers Start the scenario, and the scenario page
            // has no lungs toggle as item 9.
            await phone.Tap("Start the scenario");
            await phone.WaitForPage("ScenarioPage");
            Assert.DoesNotContain("[9] <Lungs open>", await phone.Screen());
            await phone.Tap("Suction");
            await phone.Shows("Suction 1");
            await phone.Tap("<Timeout>");

            await phone.WaitForPage("DebriefPage");
            await phone.Shows("What went well?");
            Assert.DoesNotContain(await phone.Screen(), l => l.Contains("Ventilation feedback") || l.Contains("Show results"));
            // No patient case was chosen here, so the session is found by its learner, Guest.
            await EndAndFindInSessionQueue(phone, "Guest");
        }

        private static async Task StartTeam(PhoneDriver phone)
        {
            await phone.Tap("Scenario team training");
            await phone.WaitForPage("SelectLearnersPage");
            await phone.Tap("Guest");
            await phone.Tap("<Continue>");
        }

        /// <summary>
        /// Ends the training from the debrief, then checks that the session queue lists the session
        /// by the given text and opens its debrief.
        /// </summary>
        private static async Task EndAndFindInSessionQueue(PhoneDriver phone, string text)
        {
            await phone.Tap("<End training>");
            await phone.WaitForPage("LandingPage");
            await phone.OpenMenu(4, "SessionQueuePage");
            await phone.Tap(text);
            await phone.WaitForPage("DebriefPage");
        }
    }
}
