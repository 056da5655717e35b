/*
 * Runs individual skill training as the guest with the simulated manikins. It covers a round
 * without head tilt and a repeated round with it, each ending in a debrief whose feedback and
 * graph are checked, then the session queue's read-only copy. It also covers a manikin leaving
 * mid-round, and a failed connect followed by a successful one. Manikin actions go through the
 * phone's UI runner, and two helpers share the way to the connection and intro pages.
 */
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using Zalrevel.BLE.Simulation;

namespace NeoNatalie.Tests.App
{
    [Collection("App")]
    public class SkillTrainingTests
    {
        [Fact]
        public async Task A_skill_round_with_the_simulated_manikin_ends_in_a_debrief_with_its_feedback()
        {
            var phone = await StartSkillRound();
            var manikin = phone.Phone.Adapter.Manikins[0];

            // Head not tilted: every breath is a head-tilt fail.
            await phone.Phone.Ui.Run(() => manikin.Ventilate(12, 30, 1200));
            // The first breath moves the intro page on to training, which this wait confirms.
            await phone.WaitForPage("SkillTrainingPage");
            // Stopping the manikin ends the round and leads to its debrief.
            await phone.Phone.Ui.Run(() => manikin.Stop());
            await phone.WaitForPage("DebriefPage");
            await phone.Shows("Tilt the head to open the airway.");

            // Repeat case returns to the intro of the same case, which again waits for a breath;
            // this time the head is tilted first.
            await phone.Tap("<Repeat case>");
            await phone.WaitForPage("SkillIntroPage");
            await phone.Phone.Ui.Run(() => manikin.TiltHead(true));
            await phone.Phone.Ui.Run(() => manikin.Ventilate(12, 30, 1200));
            await phone.WaitForPage("SkillTrainingPage");
            await phone.Phone.Ui.Run(() => manikin.Stop());
            await phone.WaitForPage("DebriefPage");
            await phone.Shows("Good, you tilted the head this time.");
            // Graph opens the results page, and its lines are joined so the rate can be found in
            // any of them.
            Assert.Contains("Ventilation rate: 50", string.Join("\n", await Graph(phone)));

            // The session queue lists the newest round first and opens its debrief read-only.
            await phone.Tap("<End training>");
            await phone.WaitForPage("LandingPage");
            await phone.OpenMenu(4, "SessionQueuePage");
            await phone.Tap("Patient case 1");
            await phone.WaitForPage("DebriefPage");
            await phone.Shows("Ventilation feedback");
            var newest = await phone.Screen();
            // Only the newest round's feedback shows, so the first round's tilt advice must be
            // missing.
            Assert.DoesNotContain("Tilt the head to open the airway.", newest);
            // Opened from the queue, the debrief is read-only: neither Repeat case nor End
            // training is offered.
            Assert.DoesNotContain(newest, l => l.Contains("<Repeat case>") || l.Contains("<End training>"));
        }

        [Fact]
        public async Task A_manikin_that_leaves_during_training_returns_to_the_landing_page_with_the_disconnected_alert()
        {
            var phone = await StartSkillRound();
            // A few breaths move the round from the intro to the training page before the manikin
            // leaves.
            await phone.Phone.Ui.Run(() => phone.Phone.Adapter.Manikins[0].Ventilate(3, 30, 1000));
            await phone.WaitForPage("SkillTrainingPage");

            await phone.Phone.Ui.Run(() => phone.Phone.Adapter.Manikins[0].GoOutOfRange());
            await phone.Answer("The connection to the manikin was lost.", 1);
            await phone.WaitForPage("LandingPage");
        }

        [Fact]
        public async Task A_failed_connect_is_told_and_the_next_sighting_connects()
        {
            var phone = await ChooseGuestForSkillTraining();
            await phone.WaitForPage("ConnectionPage");
            await phone.Shows("Connect to manikin");
            // Both manikins were sighted and leave before the connect that follows the first sighting.
            await Task.Delay(500);
            // With every manikin out of range, the connect has nothing to reach, so the app shows
            // its failure alert.
            await phone.Phone.Ui.Run(() => { foreach (var m in phone.Phone.Adapter.Manikins) m.GoOutOfRange(); });
            await phone.Answer("Could not connect to the manikin.", 1);
            // Once the manikins return, a new sighting connects and the flow goes on to case
            // selection with no further tap.
            await phone.Phone.Ui.Run(() => { foreach (var m in phone.Phone.Adapter.Manikins) m.ComeBackInRange(); });
            await phone.WaitForPage("SelectPatientCasePage");
        }

        /// <summary>Guest, patient case 1, up to the intro page that waits for the first breath.</summary>
        private static async Task<PhoneDriver> StartSkillRound()
        {
            // TimeScale is static and set again here, since tests in the collection run one after
            // another with whatever value the last one left.
            SimulatedManikin.TimeScale = 0.02;
            var phone = await ChooseGuestForSkillTraining();
            await phone.WaitForPage("SelectPatientCasePage");
            // Waiting for the third case row makes sure the list has loaded before case 1 is
            // tapped.
            await phone.Shows("Patient case 3 | Normal | Difficult");
            await phone.Tap("Patient case 1");
            await phone.Tap("<Continue>");
            await phone.WaitForPage("SkillIntroPage");
            return phone;
        }

        /// <summary>Starts the app and chooses the guest for skill training, which opens the connection page.</summary>
        private static async Task<PhoneDriver> ChooseGuestForSkillTraining()
        {
            var phone = await PhoneDriver.Start();
            await phone.Tap("Individual skill training");
            await phone.WaitForPage("SelectLearnersPage");
            await phone.Tap("Guest");
            await phone.Tap("<Continue>");
            return phone;
        }

        /// <summary>
        /// Opens the results graph from the debrief and returns its screen lines.
        /// </summary>
        private static async Task<string[]> Graph(PhoneDriver phone)
        {
            await phone.Tap("Show results");
            await phone.WaitForPage("DebriefGraphPage");
            return await phone.Screen();
        }
    }
}
