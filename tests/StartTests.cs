/*
 * Starts the application with a one-wire Device and checks the first screen. It verifies that the
 * Home page is selected, the version is shown and both licence rows read Active. Headings and
 * button text are compared with the English resource strings, so the test follows the language
 * file rather than fixed text.
 */
using System.Resources;
using System.Windows.Forms;
using Xunit;

namespace ValteRo.Tests
{
    public class StartTests
    {
        [Fact]
        public void Start_opens_the_Home_page_in_English_with_the_licence_rows_active()
        {
            using (new Device("--interface onewire"))
            using (App app = new App())
            {
                ResourceManager english = new ResourceManager("ValteRo.Language.LangResEN", typeof(Form1).Assembly);
                Assert.Same(app.Control("tabPage2"), app.Get<TabControl>("bunifuPages1").SelectedTab);
                // label36 only has to end with the version, whatever text comes before it.
                Assert.EndsWith("1.00.00", app.Text("label36"));
                Assert.Equal("Active", app.Text("label39"));
                Assert.Equal("Active", app.Text("label41"));
                Assert.Equal(english.GetString("Head_Soft_Info"), app.Text("label35"));
                Assert.Equal(english.GetString("Butt_Deactive"), app.Text("btnDeactivate"));
                Assert.True(app.Control("btnDeactivate").Visible);
            }
        }
    }
}
