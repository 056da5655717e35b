/*
 * Drives the app through the hidden tester settings to the firmware update page of the manikin
 * listed as B. One test starts an update, leaves and reopens the page while it runs, then answers
 * the success alert and checks the new version. The other takes the manikin out of range once the
 * process has started and expects the failure alert.
 */
using System.Threading.Tasks;
using Xunit;
using Zalrevel.BLE.Simulation;

namespace NeoNatalie.Tests.App
{
    [Collection("App")]
    public class FirmwareUpdateTests
    {
        [Fact]
        public async Task An_update_from_the_debug_page_completes_and_the_manikin_reports_the_new_firmware()
        {
            // TimeScale multiplies the DFU stub's 30 ms pause before each 20-byte packet, so 1
            // keeps the full pause and leaves time to reopen the page mid-update.
            SimulatedManikin.TimeScale = 1;
            var phone = await PhoneDriver.Start();
            await OpenUpdatePageForManikinB(phone);
            await phone.Shows("Manikin firmware 1.1.0.3, latest firmware 1.2.0.5");
            await phone.Tap("<Start update>");

            // Reopened while it runs, the page follows the running update instead of offering a start.
            await phone.Back();
            await phone.WaitForPage("DebugPage");
            await phone.Tap("NeoNatalie B");
            await phone.WaitForPage("FirmwareUpdatePage");
            Assert.DoesNotContain("[1] <Start update>", await phone.Screen());

            await phone.Answer("The manikin has the new firmware.", 1);
            await phone.WaitForPage("LandingPage");
            await OpenUpdatePageForManikinB(phone);
            await phone.Shows("Manikin firmware 1.2.0.5");
        }

        [Fact]
        public async Task A_manikin_that_leaves_during_the_update_ends_in_the_failure_alert()
        {
            SimulatedManikin.TimeScale = 1;
            var phone = await PhoneDriver.Start();
            await OpenUpdatePageForManikinB(phone);
            await phone.Tap("<Start update>");
            // Waiting for this stage text puts the loss of range after the process has started,
            // rather than at connect.
            await phone.Shows("ProcessStarted");
            await phone.Phone.Ui.Run(() => phone.Phone.Adapter.Manikins[1].GoOutOfRange());

            await phone.Answer("The update failed: Device out of range", 1);
            await phone.WaitForPage("LandingPage");
        }

        private static async Task OpenUpdatePageForManikinB(PhoneDriver phone)
        {
            await phone.OpenHiddenSettings();
            await phone.Tap("<View babies>");
            await phone.WaitForPage("DebugPage");
            await phone.Shows("NeoNatalie B");
            await phone.Tap("NeoNatalie B");
            await phone.WaitForPage("FirmwareUpdatePage");
        }
    }
}
