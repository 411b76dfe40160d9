using System.Drawing;
using System.IO.Ports;
using System.Linq;
using Xunit;

namespace ValteRo.Tests
{
    public class ConnectTests
    {
        [Fact]
        public void Connect_in_one_wire_mode_shows_the_device_and_fills_the_parameters()
        {
            using (new Device("--interface onewire"))
            using (App app = new App())
            {
                Assert.Equal("Brivenor OneWire-Interface (/dev/ttyUSB-COM7)", app.Text("comboBox1"));
                Assert.False(app.Control("textBox1").Enabled);
                app.Connect();
                Assert.Equal("1.05", app.Text("Soft_info"));
                Assert.Equal("BHTC-SSR-230V Controller    ", app.Text("DeviceInfo_conn"));
                Assert.Equal(Color.LawnGreen, app.Control("Soft_info").BackColor);
                Assert.Equal("60", app.Text("Setpoint_txt"));
                Assert.Equal("10", app.Text("LowWarPro_txt"));
                Assert.True(app.Control("DisConne_btn").Visible);
                Assert.False(app.Control("Conne_btn").Visible);
                Assert.Empty(app.Messages);
            }
        }

        [Fact]
        public void Connect_in_RS485_mode_uses_the_typed_address()
        {
            using (new Device("--interface rs485 --address 01"))
            using (App app = new App())
            {
                Assert.True(app.Control("textBox1").Enabled);
                app.Connect("01");
                Assert.Equal("1.05", app.Text("Soft_info"));
                Assert.Equal("5", app.Text("Hyste_txt"));
                Assert.Empty(app.Messages);
            }
        }

        [Fact]
        public void Connect_refuses_a_bad_RS485_address_a_silent_device_and_the_wrong_interface()
        {
            using (Device device = new Device("--interface rs485 --address 01"))
            using (App app = new App())
            {
                // Address 01 answers, but with the wrong-interface marker in its identity.
                device.Ask("identity 1.05xBHTC-SSR-230V Controller   SN000012345$");
                app.Click("bunifuButton1");
                // A refused connect's worker still runs on after its message; a click while it is busy is ignored.
                foreach (string address in new[] { "", "02", "G1", "01" })
                {
                    app.Type("textBox1", address);
                    app.Click("Conne_btn");
                    Assert.True(app.WaitFor(() => !app.Get<System.ComponentModel.BackgroundWorker>("backgroundWorker2").IsBusy), "still connecting");
                }
                Assert.Equal(new[] { "Msg01", "MsgE01", "Msg01", "MsgW12" }.Select(app.Get<string>), app.Messages);
                Assert.Equal("?", app.Text("Soft_info"));
                Assert.True(app.Control("Conne_btn").Visible);
                Assert.False(app.Control("DisConne_btn").Visible);
            }
        }

        [Fact]
        public void Disconnect_closes_the_port_and_stops_polling()
        {
            using (new Device("--interface onewire"))
            using (App app = new App())
            {
                app.Connect();
                app.Click("bunifuButton4");
                app.Click("DisConne_btn");
                Assert.Same(app.Control("tabPage1"), app.Get<System.Windows.Forms.TabControl>("bunifuPages1").SelectedTab);
                Assert.False(app.Get<SerialPort>("serialPort1").IsOpen);
                Assert.False(app.Get<System.Windows.Forms.Timer>("timer1").Enabled);
                Assert.Equal("?", app.Text("DeviceInfo_conn"));
                Assert.Equal("-?-", app.Text("bunifuCustomLabel9"));
                Assert.True(app.Control("Conne_btn").Visible);
            }
        }
    }

    public class StatusTests
    {
        [Fact]
        public void Status_page_shows_the_polled_table_and_follows_its_changes()
        {
            using (Device device = new Device("--interface rs485 --address 01"))
            using (App app = new App())
            {
                app.Connect("01");
                app.Click("bunifuButton4");
                Assert.True(app.WaitFor(() => app.Control("bunifuCustomLabel9").Text == "32°C"), app.Text("bunifuCustomLabel9"));
                Assert.Equal("58°C", app.Text("bunifuCustomLabel3"));
                Assert.Equal("65°C", app.Text("bunifuCustomLabel1"));
                Assert.Equal("20°C", app.Text("bunifuCustomLabel2"));
                Assert.Equal("ON", app.Text("bunifuCustomLabel21"));
                Assert.Equal("CONTROLLER", app.Text("groupBox3"));
                Assert.Equal("12%", app.Text("bunifuCustomLabel4"));
                Assert.Equal("3", app.Text("bunifuCustomLabel8"));
                Assert.Equal("OK", app.Text("bunifuCustomLabel31"));
                Assert.Equal(Color.Green, app.Control("bunifuCustomLabel9").ForeColor);
                device.Ask("set ir 24 41");
                device.Ask("set di 0");
                Assert.True(app.WaitFor(() => app.Control("bunifuCustomLabel9").Text == "41°C"));
                Assert.True(app.WaitFor(() => app.Control("bunifuCustomLabel21").Text == "OFF"));
                // Above the high internal warning (70 °C) the internal temperature turns gold.
                device.Ask("set ir 24 75");
                Assert.True(app.WaitFor(() => app.Control("bunifuCustomLabel9").Text == "75°C"));
                Assert.Equal(Color.Gold, app.Control("bunifuCustomLabel9").ForeColor);
            }
        }

        [Fact]
        public void Status_poll_stops_at_a_reply_with_a_bad_checksum()
        {
            using (Device device = new Device("--interface rs485 --address 01"))
            using (App app = new App())
            {
                app.Connect("01");
                app.Click("bunifuButton4");
                Assert.True(app.WaitFor(() => app.Control("bunifuCustomLabel21").Text == "ON"));
                System.Windows.Forms.Timer timer = app.Get<System.Windows.Forms.Timer>("timer1");
                app.Ui(() => timer.Enabled = false);
                device.Ask("set di 0");
                device.Ask("corrupt");
                app.Ui(() => timer.Enabled = true);
                Assert.True(app.WaitFor(() => !app.Get<SerialPort>("serialPort1").IsOpen));
                // Polling ends with the refused reply instead of going on over the closed port.
                Assert.False(app.WaitForMessage(app.Get<string>("Msg09"), 3000));
                Assert.Equal("-?-", app.Text("bunifuCustomLabel21"));
            }
        }

        [Fact]
        public void Status_page_shows_Fahrenheit_limiter_mode_and_a_sensor_error()
        {
            using (new Device("--interface rs485 --address 01 --fahrenheit --limiter --sensor-error limit"))
            using (App app = new App())
            {
                app.Connect("01");
                app.Click("bunifuButton4");
                Assert.True(app.WaitFor(() => app.Control("groupBox3").Text == "LIMITER"));
                Assert.True(app.WaitFor(() => app.Control("bunifuCustomLabel9").Text == "90°F"), app.Text("bunifuCustomLabel9"));
                Assert.Equal("176°F", app.Text("bunifuCustomLabel23"));
                Assert.Equal("Error", app.Text("bunifuCustomLabel31"));
                Assert.Equal("--?--", app.Text("bunifuCustomLabel3"));
                Assert.Equal("°F", app.Text("label42"));
            }
        }

        [Fact]
        public void Status_page_warns_of_a_sensor_difference()
        {
            using (new Device("--interface rs485 --address 01 --sensor-error diff"))
            using (App app = new App())
            {
                app.Connect("01");
                app.Click("bunifuButton4");
                Assert.True(app.WaitFor(() => app.Control("bunifuCustomLabel31").Text == "Warning"));
                Assert.Equal("Sensor Error Difference", app.Text("bunifuCustomLabel28"));
            }
        }
    }
}
