/*
 * Checks behaviour that spans the whole window: a language switch that is kept for the next start,
 * licence deactivation and activation, menu and window buttons, tooltips, and the licence helpers
 * reached by reflection. Each test opens an App against a one-wire Device. The language test opens
 * three App instances in a row inside one Device, so the choice stored by one start is seen by the
 * next.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using Xunit;

namespace ValteRo.Tests
{
    public class WindowTests
    {
        /// <summary>
        /// German resources from the form's assembly give the expected texts after the switch.
        /// </summary>
        private static readonly ResourceManager German = new ResourceManager("ValteRo.Language.LangResDE", typeof(Form1).Assembly);

        [Fact]
        public void Language_switch_changes_the_texts_and_is_used_at_the_next_start()
        {
            using (new Device("--interface onewire"))
            {
                using (App app = new App())
                {
                    app.Click("bunifuImageButton7");
                    Assert.Equal(German.GetString("Head_Soft_Info"), app.Text("label35"));
                    Assert.Equal(German.GetString("Butt_ReadParam"), app.Text("ReadParam_btn"));
                    Assert.Equal(German.GetString("Head_Param"), app.Text("label10"));
                    // Message texts fetched through app.Get follow the switch as well, not only
                    // the visible labels.
                    Assert.Equal(German.GetString("MsgW01"), app.Get<string>("MsgW01"));
                }
                // A second start with no click already shows German and puts language=DE into
                // url2, so the choice outlives the first App.
                using (App app = new App())
                {
                    Assert.Equal(German.GetString("Head_Soft_Info"), app.Text("label35"));
                    Assert.Contains("language=DE", app.Get<string>("url2"));
                    // bunifuImageButton1 switches back to English, checked against the fixed
                    // English heading.
                    app.Click("bunifuImageButton1");
                    Assert.Equal("Software information and licence", app.Text("label35"));
                }
                // The third start shows English is stored again, and url2 now carries language=EN.
                using (App app = new App())
                {
                    Assert.Equal("Software information and licence", app.Text("label35"));
                    Assert.Equal("https://www.brivenor.example/application-modules/devicemanager/news.php?version=1.00.00&language=EN", app.Get<string>("url2"));
                }
            }
        }

        [Fact]
        public void Deactivate_and_Activate_switch_the_licence_rows_and_pages()
        {
            using (new Device("--interface onewire"))
            using (App app = new App())
            {
                app.Click("btnDeactivate");
                Assert.Equal("Inactive", app.Text("label39"));
                Assert.Equal("Inactive", app.Text("label41"));
                // Deactivation disables tabPage4 and tabPage5, stops timer1 and shows btnActivate.
                Assert.False(app.Control("tabPage4").Enabled);
                Assert.False(app.Control("tabPage5").Enabled);
                Assert.False(app.Get<System.Windows.Forms.Timer>("timer1").Enabled);
                Assert.True(app.Control("btnActivate").Visible);
                // Activation turns both rows back to Active, enables tabPage4 again and shows
                // btnDeactivate.
                app.Click("btnActivate");
                Assert.Equal("Active", app.Text("label39"));
                Assert.Equal("Active", app.Text("label41"));
                Assert.True(app.Control("tabPage4").Enabled);
                Assert.True(app.Control("btnDeactivate").Visible);
            }
        }

        [Fact]
        public void Menu_and_window_buttons_switch_pages_size_and_tooltips()
        {
            using (new Device("--interface onewire"))
            using (App app = new App())
            {
                TabControl pages = app.Get<TabControl>("bunifuPages1");
                app.Click("bunifuButton4");
                Assert.Same(app.Control("tabPage5"), pages.SelectedTab);
                app.Click("bunifuImageButton5");
                Assert.Same(app.Control("tabPage2"), pages.SelectedTab);
                // Hover is raised directly through the control's OnMouseHover method; the button
                // then takes the colour 217, 218, 219.
                app.Raise("bunifuButton3", "OnMouseHover");
                Assert.Equal(Color.FromArgb(217, 218, 219), app.Control("bunifuButton3").BackColor);
                // bunifuImageButton6 and bunifuImageButton4 swap visibility, so only one of the
                // pair is shown at a time.
                app.Click("bunifuImageButton6");
                Assert.True(app.Control("bunifuImageButton4").Visible);
                Assert.False(app.Control("bunifuImageButton6").Visible);
                app.Click("bunifuImageButton4");
                Assert.True(app.Control("bunifuImageButton6").Visible);
                Assert.False(app.Control("bunifuImageButton4").Visible);
                ToolTip tips = app.Get<ToolTip>("toolTip1");
                // Each button gets one mouse move event first; the three tooltip texts are checked
                // afterwards.
                foreach (string button in new[] { "bunifuImageButton1", "bunifuImageButton3", "bunifuImageButton2" })
                {
                    app.Raise(button, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 1, 1, 0));
                }
                Assert.Equal("Eng", tips.GetToolTip(app.Control("bunifuImageButton1")));
                Assert.Equal("Minimize", tips.GetToolTip(app.Control("bunifuImageButton3")));
                Assert.Equal("Close", tips.GetToolTip(app.Control("bunifuImageButton2")));
            }
        }

        [Fact]
        public void Licence_helpers_stay_behind_the_refusing_licence_library()
        {
            // TPUtility is reached by reflection, and each helper is called as a public static
            // method with no arguments that returns an int.
            Type utility = typeof(Form1).Assembly.GetType("ValteRo.TPUtility");
            Func<string, int> call = name => (int)utility.GetMethod(name).Invoke(null, null);
            using (new Device("--interface onewire"))
            using (App app = new App())
            {
                int result = 0;
                // Run through app.Ui, DNA_MD5_Check returns 4 and shows the message that DNA.DLL
                // was not found.
                app.Ui(() => result = call("DNA_MD5_Check"));
                Assert.Equal(4, result);
                Assert.Contains("DNA.DLL file was not found.", app.Messages);

                // app.Answer handles the dialog the next call opens; pressing its Cancel button
                // makes DNA_Rapid return 98.
                app.Answer = dialog => ((Button)dialog.CancelButton).PerformClick();
                app.Ui(() => result = call("DNA_Rapid"));
                Assert.Equal(98, result);

                bool refusedBadEmail = false;
                // The Accept button is recorded while the email reads "nobody", and it must be
                // disabled then. A well-formed address is typed before accepting, which makes
                // DNA_Rapid return 1.
                app.Answer = dialog =>
                {
                    Fill(dialog, "Licen_Code", "ABC-123");
                    Fill(dialog, "Licen_Pass", "Secret12");
                    Fill(dialog, "Licen_Email", "nobody");
                    refusedBadEmail = !((Button)dialog.AcceptButton).Enabled;
                    Fill(dialog, "Licen_Email", "user@example.com");
                    ((Button)dialog.AcceptButton).PerformClick();
                };
                app.Ui(() => result = call("DNA_Rapid"));
                Assert.True(refusedBadEmail);
                Assert.Equal(1, result);
            }
        }

        /// <summary>
        /// Sets a text box of the dialog by its public field name, looked up by reflection on the
        /// dialog's type.
        /// </summary>
        private static void Fill(Form dialog, string field, string text)
        {
            ((TextBox)dialog.GetType().GetField(field).GetValue(dialog)).Text = text;
        }
    }
}
