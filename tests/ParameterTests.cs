/*
 * Drives the application against a Device to check how the parameter page reads, writes, saves,
 * loads and resets device values. Each test builds a Device from option text (interface, address,
 * limiter or Fahrenheit mode), opens an App and connects. It clicks bunifuButton3 before the
 * parameter buttons, then compares box texts from app.Text with the numbers device.Hr gives for
 * each index. app.Messages keeps every message shown during one App's life in order, so later
 * assertions also see earlier messages. Message texts are fetched through app.Get so they match
 * the current language.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace ValteRo.Tests
{
    public class ParameterTests
    {
        [Fact]
        public void Read_parameters_in_limiter_mode_shows_the_limiter_registers()
        {
            // RS485 address 0x32 reading register 8 has a CRC whose low byte is 0.
            using (Device device = new Device("--interface rs485 --address 32 --limiter"))
            using (App app = new App())
            {
                app.Connect("32");
                // Waits for the LIMITER caption so the limiter layout is in place before any
                // values are changed and read.
                Assert.True(app.WaitFor(() => app.Control("groupBox3").Text == "LIMITER"));
                device.Ask("set hr 3 7");
                device.Ask("set hr 8 12");
                app.Click("bunifuButton3");
                app.Click("ReadParam_btn");
                Assert.Contains(app.Get<string>("Msg07"), app.Messages);
                // Index 3 fills Hyste_txt and index 8 fills LowWarPro_txt; the setpoint is never
                // set here, so 80 is the value this limiter device starts with.
                Assert.Equal("80", app.Text("Setpoint_txt"));
                Assert.Equal("7", app.Text("Hyste_txt"));
                Assert.Equal("12", app.Text("LowWarPro_txt"));
            }
        }

        [Fact]
        public void Write_parameters_in_limiter_mode_stores_the_limiter_registers()
        {
            using (Device device = new Device("--interface onewire --limiter"))
            using (App app = new App())
            {
                app.Connect();
                Assert.True(app.WaitFor(() => app.Control("groupBox3").Text == "LIMITER"));
                app.Click("bunifuButton3");
                app.Type("Setpoint_txt", "75");
                app.Type("Hyste_txt", "4");
                app.Type("LowWarPro_txt", "-15");
                app.Click("WriteParam_btn");
                // Exactly one message, Msg07, means the negative -15 passed the checks as a
                // number.
                Assert.Equal(new[] { app.Get<string>("Msg07") }, app.Messages);
                // In limiter mode the setpoint box goes to index 2, not 0: index 2 gets 75 while
                // index 0 keeps its starting 60.
                Assert.Equal(75, device.Hr(2));
                Assert.Equal(4, device.Hr(3));
                Assert.Equal(-15, device.Hr(8));
                Assert.Equal(60, device.Hr(0));
            }
        }

        [Fact]
        public void Write_parameters_refuses_an_empty_box_and_text_that_is_no_number()
        {
            using (Device device = new Device("--interface onewire"))
            using (App app = new App())
            {
                app.Connect();
                app.Click("bunifuButton3");
                app.Type("Setpoint_txt", "66");
                app.Type("Hyste_txt", "");
                app.Click("WriteParam_btn");
                // An empty Hyste_txt stops the write: Msg05 is shown and index 0 keeps 60,
                // although Setpoint_txt holds 66.
                Assert.Contains(app.Get<string>("Msg05"), app.Messages);
                Assert.Equal(60, device.Hr(0));
                app.Type("Hyste_txt", "5");
                app.Type("HighWarPro_txt", "5-");
                app.Click("WriteParam_btn");
                // "5-" is no number, so this click adds MsgW04 and MsgE10 after the earlier Msg05.
                // Index 0 now holds 66, so the setpoint still reached the device on this attempt.
                Assert.Equal(new[] { "Msg05", "MsgW04", "MsgE10" }.Select(app.Get<string>), app.Messages);
                Assert.Equal(66, device.Hr(0));
            }
        }

        [Fact]
        public void Set_button_writes_one_register_and_refuses_a_value_out_of_range()
        {
            using (Device device = new Device("--interface rs485 --address 01"))
            using (App app = new App())
            {
                app.Connect("01");
                app.Click("bunifuButton3");
                // -40000 is refused before anything is sent: only MsgW04 appears and index 5 keeps
                // its starting 70.
                app.Type("highWar_txt", "-40000");
                app.Click("Set_HiWarint");
                Assert.Equal(new[] { app.Get<string>("MsgW04") }, app.Messages);
                Assert.Equal(70, device.Hr(5));
                app.Type("highWar_txt", "75");
                app.Click("Set_HiWarint");
                Assert.Contains(app.Get<string>("Msg07"), app.Messages);
                Assert.Equal(75, device.Hr(5));
                // After a good write the box is back to white.
                Assert.Equal(System.Drawing.Color.White, app.Control("highWar_txt").BackColor);
                app.Type("textBox1", "");
                app.Click("Set_HiWarproc");
                // The empty textBox1 makes Set_HiWarproc add Msg01; the list shows all three
                // messages of this App in the order they came.
                Assert.Equal(new[] { "MsgW04", "Msg07", "Msg01" }.Select(app.Get<string>), app.Messages);
            }
        }

        [Fact]
        public void Saved_file_loads_back_into_the_boxes_in_Fahrenheit()
        {
            // A fresh name under the temp folder keeps repeated or parallel runs from sharing one
            // file.
            string file = Path.Combine(Path.GetTempPath(), "valtero-test-" + System.Guid.NewGuid().ToString("N") + ".bhtc");
            using (new Device("--interface onewire --fahrenheit"))
            using (App app = new App())
            {
                app.Connect();
                // Waits for the °F unit label so the boxes already show Fahrenheit before a value
                // is typed.
                Assert.True(app.WaitFor(() => app.Control("label42").Text == "°F"));
                app.Click("bunifuButton3");
                app.Type("Setpoint_txt", "150");
                app.FileAnswer = file;
                app.Click("Savefile_btn");
                Assert.Contains(app.Get<string>("Msg07"), app.Messages);
                string[] lines = File.ReadAllLines(file);
                Assert.Equal("Model Number:,BHTC-SSR-230V Controller    ", lines[2]);
                // The numbers fit a file kept in tenths of a degree Celsius: 150 °F is (150 − 32)
                // × 5/9 ≈ 65.5 °C, written as 655, and 100 in lines[9] (10.0 °C) loads back as 50
                // °F.
                Assert.EndsWith(",655", lines[4]);
                Assert.EndsWith(",100", lines[9]);
                // Both boxes are overwritten first, so the load must visibly restore 150 and 50.
                app.Type("Setpoint_txt", "1");
                app.Type("LowWarPro_txt", "2");
                app.FileAnswer = file;
                app.Click("LoadFile_btn");
                Assert.Equal("150", app.Text("Setpoint_txt"));
                Assert.Equal("50", app.Text("LowWarPro_txt"));
                // Keeping only the first six lines makes the file too short: the load shows MsgE12
                // and leaves LowWarPro_txt at the 50 it already had.
                File.WriteAllLines(file, lines.Take(6));
                app.FileAnswer = file;
                app.Click("LoadFile_btn");
                Assert.Contains(app.Get<string>("MsgE12"), app.Messages);
                Assert.Equal("50", app.Text("LowWarPro_txt"));
                File.Delete(file);
            }
        }

        [Fact]
        public void Defaults_store_factory_and_load_show_the_device_values()
        {
            using (Device device = new Device("--interface onewire"))
            using (App app = new App())
            {
                app.Connect();
                app.Click("bunifuButton3");
                device.Ask("set hr 0 61");
                // bunifuButton14 shows the device value 61 in the box.
                app.Click("bunifuButton14");
                Assert.Equal("61", app.Text("Setpoint_txt"));
                device.Ask("set hr 0 70");
                // bunifuButton13 writes factory values: the device's 70 is replaced by 60 in both
                // the box and index 0.
                app.Click("bunifuButton13");
                Assert.Equal("60", app.Text("Setpoint_txt"));
                Assert.Equal(60, device.Hr(0));
                // bunifuButton15 brings back 61, the value shown before the factory reset, not the
                // 70 set on the device, and writes it to index 0 as well.
                app.Click("bunifuButton15");
                Assert.Equal("61", app.Text("Setpoint_txt"));
                Assert.Equal(61, device.Hr(0));
                // None of the three buttons may end in MsgE10.
                Assert.DoesNotContain(app.Get<string>("MsgE10"), app.Messages);
            }
        }

        [Fact]
        public void Reset_counters_reads_back_a_reply_that_comes_with_the_echo()
        {
            using (Device device = new Device("--interface onewire"))
            using (App app = new App())
            {
                app.Connect();
                app.Click("bunifuButton3");
                device.Ask("set hr 13 4");
                // With "prompt" asked, the reply comes together with the echo. The reset must
                // still read it, showing Msg10 twice and clearing index 13 from 4 to 0.
                device.Ask("prompt");
                app.Click("bunifuButton11");
                Assert.Equal(2, app.Messages.Count(message => message == app.Get<string>("Msg10")));
                Assert.Equal(0, device.Hr(13));
            }
        }

        [Fact]
        public void Reset_buttons_reset_the_temperature_memory_and_the_counters()
        {
            using (Device device = new Device("--interface rs485 --address 01"))
            using (App app = new App())
            {
                app.Connect("01");
                device.Ask("set hr 13 4");
                device.Ask("set hr 14 9");
                app.Click("bunifuButton3");
                app.Click("bunifuButton6");
                app.Click("bunifuButton11");
                // Both reset buttons together yield six messages, every one Msg10.
                Assert.Equal(6, app.Messages.Count);
                Assert.All(app.Messages, message => Assert.Equal(app.Get<string>("Msg10"), message));
                // Indices 9 to 12 hold 100, -60, 500 and -60 after the temperature memory reset,
                // and the counters at 13 and 14 drop from 4 and 9 to 0.
                Assert.Equal(new[] { 100, -60, 500, -60, 0, 0 }, new[] { device.Hr(9), device.Hr(10), device.Hr(11), device.Hr(12), device.Hr(13), device.Hr(14) });
                // bunifuButton4 opens the page whose labels then show the reset values -60°C and
                // 0.
                app.Click("bunifuButton4");
                Assert.True(app.WaitFor(() => app.Control("bunifuCustomLabel1").Text == "-60°C"));
                Assert.Equal("0", app.Text("bunifuCustomLabel6"));
            }
        }
    }
}
