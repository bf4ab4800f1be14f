/*
 * Checks that a parts read fills one grid row per part with its channel, bank, tone name and sound
 * bank, and titles the grid with the Studio Set read from the module.
 */
using System.Windows.Forms;
using Xunit;

namespace MidiControl.Tests
{
    public class PartsTests
    {
        [Fact]
        public void ReadPartsShowsTheSixteenPartsAndTheStudioSet()
        {
            Ui.Run(() =>
            {
                Form1Integra7 form = MainWindow.Open();
                DataGridView parts = MainWindow.Parts(form);
                ((Integra7Link)Ui.Call(form, "GetIntegra7Link")).SelectStudioSet(1);
                // The Tag is cleared so the wait below can tell this read apart from the one Open
                // waited for.
                parts.Rows[0].Tag = null;
                Ui.Click(form, "buttonReadParts_Click");
                Assert.True(Ui.Until(() => parts.Rows[0].Tag != null));
                Assert.Equal("1", parts.Rows[0].Cells[3].Value);
                Assert.Equal("16", parts.Rows[15].Cells[3].Value);
                Assert.Equal("89:64", parts.Rows[0].Cells[4].Value);
                Assert.Equal("Full Grand 1 Piano", parts.Rows[0].Cells[6].Value);
                Assert.Contains("Preset SN Acoustic Tone", (string)parts.Rows[0].Cells[7].Value);
                Assert.Equal("Integra-7 Studio Set Maintenance: 1 - INIT STUDIO", Ui.Get<Label>(form, "labelPartsTitle").Text);
            });
        }
    }
}
