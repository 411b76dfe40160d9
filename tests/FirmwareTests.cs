using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Bunifu.Framework.UI;
using Xunit;

namespace ValteRo.Tests
{
    public class FirmwareTests
    {
        private static readonly string HexFile = Path.Combine(Repository.Root, "tests", "data", "small.hex");

        /// <summary>The device image the file makes: its data bytes at their offsets, 0x27 elsewhere.</summary>
        private static string ExpectedImageMd5()
        {
            byte[] image = Enumerable.Repeat((byte)0x27, 0x4000).ToArray();
            string[] data = File.ReadAllLines(HexFile).Skip(1).Take(3).ToArray();
            for (int line = 0; line < data.Length; line++)
            {
                for (int k = 0; k < 16; k++)
                {
                    image[line * 16 + k] = Convert.ToByte(data[line].Substring(9 + 2 * k, 2), 16);
                }
            }
            using (MD5 md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(image)).Replace("-", "").ToLowerInvariant();
            }
        }

        private static void Upgrade(App app, string file)
        {
            app.Click("bunifuButton2");
            app.FileAnswer = file;
            app.Click("Browsee_btn");
            Assert.Equal(file, app.Text("browse_txt"));
            app.Click("Updatee_btn");
        }

        private static void AssertUpgraded(App app, Device device)
        {
            Assert.True(app.WaitFor(() => !app.Get<BackgroundWorker>("backgroundWorker1").IsBusy, 180000), "upgrade still running");
            Assert.True(app.WaitFor(() => app.Control("updted_SoftInfo").BackColor == Color.LawnGreen), string.Join(" | ", app.Messages));
            Assert.Equal(100, app.Get<BunifuCircleProgressbar>("bunifuCircleProgressbar2").Value);
            Assert.Contains(app.Get<string>("Msg07"), app.Messages);
            Assert.Equal("1.05", app.Text("updted_SoftInfo"));
            Assert.Equal("BHTC-SSR-230V Controller    ", app.Text("updted_DeviceInfo"));
            Assert.True(app.Control("tabPage1").Enabled);
            Assert.Equal(ExpectedImageMd5(), device.Ask("md5"));
            Assert.Equal("app", device.Ask("mode"));
        }

        [Fact]
        public void Upgrade_over_one_wire_writes_and_verifies_the_image()
        {
            using (Device device = new Device("--interface onewire"))
            using (App app = new App())
            {
                app.Connect();
                Upgrade(app, HexFile);
                AssertUpgraded(app, device);
            }
        }

        [Fact]
        public void Upgrade_over_RS485_writes_and_verifies_the_image()
        {
            using (Device device = new Device("--interface rs485 --address 01"))
            using (App app = new App())
            {
                app.Connect("01");
                Upgrade(app, HexFile);
                AssertUpgraded(app, device);
            }
        }

        [Fact]
        public void Upgrade_of_a_device_without_application_starts_in_its_bootloader()
        {
            using (Device device = new Device("--interface onewire --no-app"))
            using (App app = new App())
            {
                app.Click("bunifuButton1");
                app.Click("Conne_btn");
                Assert.True(app.WaitFor(() => app.Control("Soft_info").Text == "No applictaion firmware Present"));
                Assert.True(app.WaitFor(() => app.Control("Browsee_btn").Enabled));
                Upgrade(app, HexFile);
                AssertUpgraded(app, device);
            }
        }

        [Fact]
        public void Upgrade_refuses_a_file_with_a_record_beyond_the_flash_before_touching_the_device()
        {
            string file = Path.Combine(Path.GetTempPath(), "valtero-test-" + Guid.NewGuid().ToString("N") + ".hex");
            File.WriteAllLines(file, File.ReadAllLines(HexFile).Take(4).Concat(new[] { ":0440000001020304B2", ":00000001FF" }));
            using (Device device = new Device("--interface onewire"))
            using (App app = new App())
            {
                app.Connect();
                Upgrade(app, file);
                Assert.True(app.WaitFor(() => !app.Get<BackgroundWorker>("backgroundWorker1").IsBusy), "upgrade still running");
                Assert.True(app.WaitForMessage(app.Get<string>("MsgE02")), string.Join(" | ", app.Messages));
                Assert.Equal(new[] { "MsgW11", "MsgE02" }.Select(app.Get<string>).OrderBy(text => text), app.Messages.OrderBy(text => text));
                Assert.Equal("app", device.Ask("mode"));
                Assert.True(app.Control("tabPage1").Enabled);
            }
            File.Delete(file);
        }

        [Fact]
        public void Close_and_resets_are_refused_while_the_upgrade_runs()
        {
            using (Device device = new Device("--interface onewire"))
            using (App app = new App())
            {
                app.Connect();
                Upgrade(app, HexFile);
                Assert.True(app.WaitFor(() => app.Get<BunifuCircleProgressbar>("bunifuCircleProgressbar2").Value > 0));
                // The paused stand-in holds the upgrade in a read (5 s timeout) while the refusals are answered.
                Assert.Equal("ok", device.Ask("pause"));
                app.Click("bunifuImageButton2");
                app.Click("bunifuButton6");
                Assert.Equal("ok", device.Ask("resume"));
                Assert.Equal(Enumerable.Repeat(app.Get<string>("MsgW01"), 5), app.Messages);
                Assert.False(app.Form.IsDisposed);
                AssertUpgraded(app, device);
            }
        }
    }
}
