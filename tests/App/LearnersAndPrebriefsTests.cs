/*
 * Exercises the learner list and the prebrief list through the phone driver: adding, renaming and
 * removing a learner, the alerts for a taken name and for the guest, and a prebrief whose Save
 * waits for both title and text. The expected item orders show that both lists are sorted by name,
 * with the add button last.
 */
using System.Threading.Tasks;
using Xunit;

namespace NeoNatalie.Tests.App
{
    [Collection("App")]
    public class LearnersAndPrebriefsTests
    {
        [Fact]
        public async Task Learners_are_added_renamed_and_removed_and_a_taken_name_or_the_guest_is_refused()
        {
            var phone = await PhoneDriver.Start();
            await phone.OpenMenu(1, "LearnersListPage");
            await SaveNewLearner(phone, "Zoe");
            await phone.ShowsItems("Guest", "Zoe", "<Add learner>");

            // With an alert expected, SaveNewLearner answers it and stays on the edit page, so
            // Cancel is needed to get back to the list.
            await SaveNewLearner(phone, "Zoe", expectedAlert: "The name Zoe is already taken.");
            await phone.Tap("<Cancel>");
            await phone.WaitForPage("LearnersListPage");
            await phone.Tap("Guest");
            await phone.Answer("The guest learner cannot be edited.", 1);

            await phone.Tap("Zoe");
            await phone.WaitForPage("EditLearnerPage");
            // The second argument is handed to Phone.Use as the text typed into the matched entry.
            await phone.Tap("entry", "Anna");
            await phone.Tap("<Save>");
            await phone.WaitForPage("LearnersListPage");
            await phone.ShowsItems("Anna", "Guest", "<Add learner>");

            await phone.Tap("Anna");
            await phone.WaitForPage("EditLearnerPage");
            await phone.Tap("<Remove>");
            await phone.WaitForPage("LearnersListPage");
            await phone.ShowsItems("Guest", "<Add learner>");
        }

        [Fact]
        public async Task A_prebrief_saves_only_with_title_and_text_and_its_edit_shows_in_the_list()
        {
            var phone = await PhoneDriver.Start();
            await phone.OpenMenu(2, "ListScenariosPage");
            await phone.Tap("<Add prebrief>");
            await phone.WaitForPage("EditScenarioPage");
            await phone.Tap("entry", "Breech birth");
            // With only the title typed, Save stays disabled until the editor text is also filled.
            await phone.Shows("<Save> (disabled)");
            await phone.Tap("editor", "Born in breech position, floppy.");
            await phone.Tap("<Save>");
            await phone.WaitForPage("ListScenariosPage");
            await phone.ShowsItems("Breech birth", "Scenario 1", "<Add prebrief>");

            await phone.Tap("Breech birth");
            await phone.WaitForPage("EditScenarioPage");
            await phone.Tap("entry", "Twins");
            await phone.Tap("<Save>");
            await phone.WaitForPage("ListScenariosPage");
            // Renamed to Twins, the prebrief moves after Scenario 1, which shows the edit reached
            // the sorted list.
            await phone.ShowsItems("Scenario 1", "Twins", "<Add prebrief>");
        }

        /// <summary>
        /// Internal so the sync tests can reuse it. Without an expected alert it waits for the
        /// list; with one it answers the alert and stays on the edit page. Either way the final
        /// check only needs the name somewhere on the screen.
        /// </summary>
        internal static async Task SaveNewLearner(PhoneDriver phone, string name, string expectedAlert = null)
        {
            await phone.Tap("<Add learner>");
            await phone.WaitForPage("EditLearnerPage");
            await phone.Tap("entry", name);
            await phone.Tap("<Save>");
            if (expectedAlert != null) await phone.Answer(expectedAlert, 1);
            else await phone.WaitForPage("LearnersListPage");
            await phone.Shows(name);
        }
    }
}
