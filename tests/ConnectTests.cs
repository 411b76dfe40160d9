using System.Drawing;
using System.IO.Ports;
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
        public void Connect_refuses_an_empty_RS485_address_and_reports_a_silent_device()
        {
            using (new Device("--interface rs485 --address 01"))
            using (App app = new App())
            {
                app.Click("bunifuButton1");
                app.Click("Conne_btn");
                Assert.True(app.WaitForMessage(app.Get<string>("Msg01")));
                // The refused connect's worker still runs on after Msg01; a click while it is busy is ignored.
                Assert.True(app.WaitFor(() => !app.Get<System.ComponentModel.BackgroundWorker>("backgroundWorker2").IsBusy), "still connecting");
                app.Type("textBox1", "02");
                app.Click("Conne_btn");
                Assert.True(app.WaitForMessage(app.Get<string>("MsgE01")));
                Assert.Equal("?", app.Text("Soft_info"));
            }
        }

        [Fact]
        public void Disconnect_closes_the_port_and_stops_polling()
        {
            using (new Device("--interface onewire"))
            using (App app = new App())
            {
                app.Connect();
                app.Click("DisConne_btn");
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
                device.Ask("set ir 24 41");
                device.Ask("set di 0");
                Assert.True(app.WaitFor(() => app.Control("bunifuCustomLabel9").Text == "41°C"));
                Assert.True(app.WaitFor(() => app.Control("bunifuCustomLabel21").Text == "OFF"));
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
