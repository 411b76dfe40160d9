/*
 * Talks to a device over serialPort1 and turns scrambled firmware data into hex text.
 * Communication and New_Communication check the 2-wire address in textBox1, then send a Modbus RTU
 * request built by Build_MODBUS_Frame from FC04, AI_DevVersionString and Thirty_Two. They read the
 * ASCII reply up to a '$' byte, show it, and call Field_update, which sends an FC03 request and
 * fills the parameter text boxes from the reply. When its read fails with the port open,
 * New_Communication falls back to READ_HW_VARIANT. In 1-wire mode each send is followed by
 * dropping incoming bytes up to the last byte sent, and the address token is "11" instead of
 * deviceID. The file methods share the fields a, b, final_hex and descrambled_value: init sets
 * d_taps before descrambler can use them, descram_data and Concatenate_org_data fill different
 * columns, Calculate_Checksum reads every column so it must run after both, and
 * Write_Descrambled_Hex_File turns the table into ':'-prefixed hex lines.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Text;
using System.Threading;
using System.Windows.Forms;


namespace ValteRo
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Reads the device's version text into DeviceInfo_conn and then loads parameters through
        /// Field_update. It differs from New_Communication in setting controls directly and showing
        /// the whole text in one label. The same read sequence appears twice, chosen by whether
        /// serialPort1 is open.
        /// </summary>
        void Communication()
        {
            // valid becomes true only in 2-wire mode when textBox1 holds a hex address from 0 to
            // FF. In 1-wire mode the send conditions test OW_flag instead, so valid is not needed
            // there.
            bool valid = false;
            button1WasClicked = true;

            if (OW_flag == onewire_flag.flag_2_wire)
            {
                // The address is parsed when the box has text or when it is disabled; a disabled,
                // empty box fails TryParse and ends in the out-of-range message.
                if (String.IsNullOrEmpty(textBox1.Text) == false || textBox1.Enabled == false)
                {
                    // Text that is not hex counts as an address out of range.
                    if (!int.TryParse(textBox1.Text, System.Globalization.NumberStyles.HexNumber, null, out deviceIDhex)) { deviceIDhex = -1; }
                    // deviceID is set before the range check, so a rejected entry also overwrites
                    // it; for -1 it becomes "FFFFFFFF".
                    deviceID = deviceIDhex.ToString("X");
                    // Accepts 0 to 255 only. Example: "1A" parses to 26 and is accepted, while
                    // "100" parses to 256 and shows Msg01.
                    if ((deviceIDhex >= 0 & deviceIDhex < 256) == false)
                    {
                        MessageBox.Show(Msg01);
                    }
                    else
                    {
                        // Pads a one-digit address so Build_MODBUS_Frame gets a two-digit hex
                        // token: "5" becomes "05".
                        if (deviceID.Length == 1)
                        {
                            deviceID = "0" + deviceID;
                        }
                        valid = true;
                    }
                }
            }

            try
            {
                // With the port closed, the first Discard call below throws while rdata is still
                // all zero, so the catch takes its no-connection branch.
                if (serialPort1.IsOpen == false)
                {
                    // In 2-wire mode an empty, enabled address box skips the whole exchange and
                    // shows no message.
                    if ((String.IsNullOrEmpty(textBox1.Text) == false && OW_flag == onewire_flag.flag_2_wire) || OW_flag == onewire_flag.flag_1_wire)
                    {
                        byte[] Send = new byte[8];
                        ushort[] rdata = new ushort[100];
                        byte[] receiving = new byte[100];
                        int count = 0;
                        // Browsee_btn is enabled before the exchange, whether or not it succeeds.
                        Browsee_btn.Enabled = true;
                        try
                        {
                            serialPort1.DiscardOutBuffer();
                            serialPort1.DiscardInBuffer();
                            // Each ReadByte below throws after 2000 ms of silence, which moves
                            // control to the catch with whatever rdata holds so far.
                            serialPort1.ReadTimeout = 2000;


                            if (valid || OW_flag == onewire_flag.flag_1_wire)
                            {
                                // Build_MODBUS_Frame returns a 50-byte buffer; only its first 8
                                // bytes (6 request bytes and 2 CRC bytes) are written.
                                Send = Build_MODBUS_Frame(FC04, AI_DevVersionString, Thirty_Two);
                                serialPort1.Write(Send, 0, 8);
                                // In 1-wire mode incoming bytes are read and dropped until one
                                // equals Send[7], the frame's last CRC byte, so bytes up to the
                                // end of the transmitted frame are not taken as reply data.
                                if (OW_flag == onewire_flag.flag_1_wire)
                                {
                                    while ((ushort)serialPort1.ReadByte() != Send[7])
                                    {
                                        ;
                                    }
                                }
                                serialPort1.DiscardOutBuffer();
                                serialPort1.DiscardInBuffer();


                                Array.Clear(rdata, 0, 20);
                                if (OW_flag == onewire_flag.flag_1_wire)
                                {
                                    // Reads at most 70 bytes (65 in 2-wire mode) and stops after
                                    // the first byte 36, the ASCII '$' that is stripped from the
                                    // text below; the '$' itself is stored.
                                    for (count = 0; count < 70; count++)
                                    {
                                        rdata[count] = (ushort)serialPort1.ReadByte();
                                        receiving[count] = Convert.ToByte(rdata[count]);
                                        if (rdata[count] == 36) break;
                                    }
                                }
                                else if (OW_flag == onewire_flag.flag_2_wire)
                                {
                                    for (count = 0; count < 65; count++)
                                    {
                                        rdata[count] = (ushort)serialPort1.ReadByte();
                                        receiving[count] = Convert.ToByte(rdata[count]);
                                        if (rdata[count] == 36) break;
                                    }
                                }

                                // Skips the first three reply bytes (the Modbus RTU address,
                                // function code and byte count) and decodes the next 55 as ASCII.
                                // Slots of receiving that were never filled stay zero and decode
                                // to '\0' characters.
                                product_verion = System.Text.Encoding.ASCII.GetString(receiving, 3, 55);
                                DeviceInfo_conn.Text = product_verion.Replace("$", "");
                                DeviceInfo_conn.BackColor = Color.LawnGreen;
                                Thread.Sleep(100);
                                // Field_update runs its own FC03 exchange on the same port, so it
                                // follows the version read rather than overlapping it.
                                Field_update();

                                // Starts timer1 only when label39 shows exactly "Active"; any
                                // other text, including "Inactive", stops it.
                                if (label39.Text == "Active")
                                { timer1.Enabled = true; }
                                else if (label39.Text == "Inactive")
                                { timer1.Enabled = false; }
                                else
                                { timer1.Enabled = false; }
                            }
                        }
                        catch (Exception)
                        {
                            // All-zero first four entries mean no reply bytes were stored before
                            // the failure, so the failure is reported as no connection.
                            if (rdata[0] == 0 && rdata[1] == 0 && rdata[2] == 0 && rdata[3] == 0)
                            {
                                new_valid_NoCOM = true;
                                MessageBox.Show(MsgE01);
                                DeviceInfo_conn.BackColor = Color.MistyRose;
                                timer1.Enabled = false;
                            }
                            else if (rdata[0] == 63 || rdata[0] == 0xFF)
                            {
                                // A first reply byte of 63 or 0xFF sets new_valid_NoFirm and
                                // replaces the version text with a fixed message.
                                new_valid_NoCOM = false;
                                new_valid_NoFirm = true;
                                // De selects the German label text; product_verion always gets the
                                // English text.
                                if (De == true)
                                {
                                    DeviceInfo_conn.Text = "Keine Anwendungsfirmware vorhanden";
                                }
                                else
                                {
                                    DeviceInfo_conn.Text = "No applictaion firmware Present";
                                }
                                product_verion = "No applictaion firmware Present";
                                DeviceInfo_conn.BackColor = Color.MistyRose;
                                timer1.Enabled = false;

                            }
                        }
                    }
                }
                else if (serialPort1.IsOpen == true)
                {
                    // Same sequence as the closed-port branch. This catch also clears
                    // new_valid_NoFirm in the no-connection case and shows MsgE01 for any other
                    // failure.
                    byte[] Send = new byte[8];
                    ushort[] rdata = new ushort[100];
                    byte[] receiving = new byte[100];

                    int count = 0;
                    Browsee_btn.Enabled = true;
                    try
                    {
                        serialPort1.DiscardOutBuffer();
                        serialPort1.DiscardInBuffer();
                        serialPort1.ReadTimeout = 2000;
                        if (valid || OW_flag == onewire_flag.flag_1_wire)
                        {
                            Send = Build_MODBUS_Frame(FC04, AI_DevVersionString, Thirty_Two);
                            serialPort1.Write(Send, 0, 8);
                            if (OW_flag == onewire_flag.flag_1_wire)
                            {
                                while ((ushort)serialPort1.ReadByte() != Send[7])
                                {
                                    ;
                                }
                            }
                            serialPort1.DiscardOutBuffer();
                            serialPort1.DiscardInBuffer();

                            Array.Clear(rdata, 0, 20);
                            if (OW_flag == onewire_flag.flag_1_wire)
                            {
                                for (count = 0; count < 70; count++)
                                {
                                    rdata[count] = (ushort)serialPort1.ReadByte();
                                    receiving[count] = Convert.ToByte(rdata[count]);
                                    if (rdata[count] == 36) break;
                                }
                            }
                            else if (OW_flag == onewire_flag.flag_2_wire)
                            {
                                for (count = 0; count < 65; count++)
                                {
                                    rdata[count] = (ushort)serialPort1.ReadByte();
                                    receiving[count] = Convert.ToByte(rdata[count]);
                                    if (rdata[count] == 36) break;
                                }
                            }

                            product_verion = System.Text.Encoding.ASCII.GetString(receiving, 3, 55);

                            DeviceInfo_conn.Text = product_verion.Replace("$", "");
                            DeviceInfo_conn.BackColor = Color.LawnGreen;
                            Thread.Sleep(100);
                            Field_update();

                            if (label39.Text == "Active")
                            { timer1.Enabled = true; }
                            else if (label39.Text == "Inactive")
                            { timer1.Enabled = false; }
                            else
                            { timer1.Enabled = false; }

                        }

                    }
                    catch (Exception)
                    {
                        if (rdata[0] == 0 && rdata[1] == 0 && rdata[2] == 0 && rdata[3] == 0)
                        {
                            new_valid_NoCOM = true;
                            new_valid_NoFirm = false;
                            MessageBox.Show(MsgE01);
                            DeviceInfo_conn.BackColor = Color.MistyRose;
                            timer1.Enabled = false;
                        }
                        else if (rdata[0] == 63 || rdata[0] == 0xFF)
                        {
                            new_valid_NoCOM = false;
                            new_valid_NoFirm = true;
                            if (De == true)
                            {
                                DeviceInfo_conn.Text = "Keine Anwendungsfirmware vorhanden";
                            }
                            else
                            {
                                DeviceInfo_conn.Text = "No applictaion firmware Present";
                            }
                            product_verion = "No applictaion firmware Present";
                            DeviceInfo_conn.BackColor = Color.MistyRose;
                            timer1.Enabled = false;
                        }
                        else
                        {
                            // Any other partial reply only shows MsgE01; the flags and timer1 keep
                            // their values.
                            MessageBox.Show(MsgE01);
                        }
                    }
                }
            }
            catch
            {
                // Catches exceptions from outside the inner try, including any thrown inside the
                // inner catch itself.
                MessageBox.Show(MsgE01);
            }
        }
        /// <summary>
        /// Performs the same exchange as Communication, with three differences. Control changes go
        /// through BeginInvoke. The reply is split into a 4-character part for Soft_info and a
        /// 28-character part for DeviceInfo_conn. An invalid address or failed read resets all four
        /// info labels to "?" on a white background.
        /// </summary>
        void New_Communication()
        {
            // Info is captured by the BeginInvoke delegates, which run later on the UI thread and
            // read the values set before each call.
            string[] Info = new string[2];
            bool valid = false;
            button1WasClicked = true;

            if (OW_flag == onewire_flag.flag_2_wire)
            {
                #region
                if (String.IsNullOrEmpty(textBox1.Text) == false || textBox1.Enabled == false)
                {
                    if (!int.TryParse(textBox1.Text, System.Globalization.NumberStyles.HexNumber, null, out deviceIDhex)) { deviceIDhex = -1; }
                    deviceID = deviceIDhex.ToString("X");

                    if ((deviceIDhex >= 0 & deviceIDhex < 256) == false)
                    {
                        // An out-of-range address clears the four info labels to "?" before the
                        // message is shown.
                        DeviceInfo_conn.BackColor = Color.White;
                        Soft_info.BackColor = Color.White;
                        updted_DeviceInfo.BackColor = Color.White;
                        updted_SoftInfo.BackColor = Color.White;
                        DeviceInfo_conn.Text = "?";
                        Soft_info.Text = "?";
                        updted_DeviceInfo.Text = "?";
                        updted_SoftInfo.Text = "?";
                        MessageBox.Show(Msg01);
                    }
                    else
                    {
                        if (deviceID.Length == 1)
                        {
                            deviceID = "0" + deviceID;
                        }
                        valid = true;
                    }
                }
                #endregion
            }

            try
            {
                if (serialPort1.IsOpen == false)
                {
                    if ((String.IsNullOrEmpty(textBox1.Text) == false && OW_flag == onewire_flag.flag_2_wire) || OW_flag == onewire_flag.flag_1_wire)
                    {
                        byte[] Send = new byte[8];
                        ushort[] rdata = new ushort[100];
                        byte[] receiving = new byte[100];

                        int count = 0;
                        // BeginInvoke queues the change on the form's thread and returns at once,
                        // so the serial exchange below does not wait for it.
                        BeginInvoke((MethodInvoker)delegate () { Browsee_btn.Enabled = true; });
                        try
                        {
                            serialPort1.DiscardOutBuffer();
                            serialPort1.DiscardInBuffer();
                            serialPort1.ReadTimeout = 2000;

                            if (valid||OW_flag==onewire_flag.flag_1_wire)
                            {
                                Send = Build_MODBUS_Frame(FC04, AI_DevVersionString, Thirty_Two);
                                serialPort1.Write(Send, 0, 8);
                                if (OW_flag == onewire_flag.flag_1_wire)
                                {
                                    while ((ushort)serialPort1.ReadByte() != Send[7])
                                    {
                                        ;
                                    }
                                }
                                serialPort1.DiscardOutBuffer();
                                serialPort1.DiscardInBuffer();

                                Array.Clear(rdata, 0, 20);
                                if (OW_flag == onewire_flag.flag_1_wire)
                                {
                                    for (count = 0; count < 70; count++)
                                    {
                                        rdata[count] = (ushort)serialPort1.ReadByte();
                                        receiving[count] = Convert.ToByte(rdata[count]);
                                        if (rdata[count] == 36) break;
                                    }
                                }
                                else if (OW_flag == onewire_flag.flag_2_wire)
                                {
                                    for (count = 0; count < 65; count++)
                                    {
                                        rdata[count] = (ushort)serialPort1.ReadByte();
                                        receiving[count] = Convert.ToByte(rdata[count]);
                                        if (rdata[count] == 36) break;
                                    }
                                }
                                product_verion = System.Text.Encoding.ASCII.GetString(receiving, 3, 55);

                                // Removes every '$', including the terminator, before the text is
                                // split.
                                product_verion = product_verion.Replace("$", "");
                                // The stripped text must hold at least 32 characters, or Substring
                                // throws and the catch runs. Characters 0–3 go to Info[0] and
                                // characters 4–31 go to Info[1].
                                Info[0] = product_verion.Substring(0, 4);

                                Info[1] = product_verion.Substring(4, 28);
                                this.BeginInvoke((MethodInvoker)delegate ()
                                {
                                    DeviceInfo_conn.Text = Info[1];
                                    Soft_info.Text = Info[0];
                                    DeviceInfo_conn.BackColor = Color.LawnGreen;
                                    Soft_info.BackColor = Color.LawnGreen;
                                });
                                Thread.Sleep(100);
                                // Field_update is called directly; its label41 read uses Invoke
                                // and waits for the UI thread.
                                Field_update();
                                this.BeginInvoke((MethodInvoker)delegate ()
                                {
                                    if (label39.Text == "Active")
                                    { timer1.Enabled = true; }
                                    else if (label39.Text == "Inactive")
                                    { timer1.Enabled = false; }
                                    else
                                    {
                                        timer1.Enabled = false;
                                    }

                                });

                            }
                        }
                        catch (Exception)
                        {
                            if (rdata[0] == 0 && rdata[1] == 0 && rdata[2] == 0 && rdata[3] == 0)
                            {
                               
                                // The flag, message and labels change inside the delegate, so
                                // new_comm_NoCOM is set only when the UI thread runs it.
                                // DeviceInfo_conn ends up white because its MistyRose color is
                                // overwritten a few lines later.
                                this.BeginInvoke((MethodInvoker)delegate ()
                                {
                                    new_comm_NoCOM = true;
                                    MessageBox.Show(MsgE01);
                                    DeviceInfo_conn.BackColor = Color.MistyRose;
                                    timer1.Enabled = false;
                                    DeviceInfo_conn.BackColor = Color.White;
                                    Soft_info.BackColor = Color.White;
                                    updted_DeviceInfo.BackColor = Color.White;
                                    updted_SoftInfo.BackColor = Color.White;
                                    DeviceInfo_conn.Text = "?";
                                    Soft_info.Text = "?";
                                    updted_DeviceInfo.Text = "?";
                                    updted_SoftInfo.Text = "?";
                                });
                            }
                            else if (rdata[0] == 63 || rdata[0] == 0xFF)
                            {
                                // new_comm_NoFirm is also set on the UI thread. This closed-port
                                // catch has no else branch, so other failures pass without a
                                // message.
                                this.BeginInvoke((MethodInvoker)delegate () {
                                    new_comm_NoFirm = true;
                                if (De == true)
                                {
                                    DeviceInfo_conn.Text = "Keine Anwendungsfirmware vorhanden";
                                }
                                else
                                {
                                    DeviceInfo_conn.Text = "No applictaion firmware Present";
                                }
                                product_verion = "No applictaion firmware Present";
                                DeviceInfo_conn.BackColor = Color.MistyRose;
                                timer1.Enabled = false;
                                    });
                            }
                        }
                    }
                }
                else if (serialPort1.IsOpen == true)
                {
                    byte[] Send = new byte[8];
                    ushort[] rdata = new ushort[100];
                    byte[] receiving = new byte[100];

                    int count = 0;

                    BeginInvoke((MethodInvoker)delegate () { Browsee_btn.Enabled = true; });
                    try
                    {
                        serialPort1.DiscardOutBuffer();
                        serialPort1.DiscardInBuffer();
                        serialPort1.ReadTimeout = 2000;
                        if (valid||OW_flag==onewire_flag.flag_1_wire)
                        {
                            Send = Build_MODBUS_Frame(FC04, AI_DevVersionString, Thirty_Two);
                            serialPort1.Write(Send, 0, 8);
                            // Unlike the closed-port branch, the buffers are not discarded after
                            // the 1-wire skip, so bytes already received after Send[7] stay
                            // available to the reply loop.
                            if (OW_flag == onewire_flag.flag_1_wire)
                            {
                                while ((ushort)serialPort1.ReadByte() != Send[7])
                                {
                                    ;
                                }
                            }

                            Array.Clear(rdata, 0, 20);
                            if (OW_flag == onewire_flag.flag_1_wire)
                            {
                                for (count = 0; count < 70; count++)
                                {
                                    rdata[count] = (ushort)serialPort1.ReadByte();
                                    receiving[count] = Convert.ToByte(rdata[count]);
                                    if (rdata[count] == 36) break;
                                }
                            }
                            else if (OW_flag == onewire_flag.flag_2_wire)
                            {
                                for (count = 0; count < 65; count++)
                                {
                                    rdata[count] = (ushort)serialPort1.ReadByte();
                                    receiving[count] = Convert.ToByte(rdata[count]);
                                    if (rdata[count] == 36) break;
                                }
                            }

                            product_verion = System.Text.Encoding.ASCII.GetString(receiving, 3, 55);

                            product_verion = product_verion.Replace("$", "");
                            Info[0] = product_verion.Substring(0, 4);

                            Info[1] = product_verion.Substring(4, 28);
                            this.BeginInvoke((MethodInvoker)delegate ()
                            {
                                DeviceInfo_conn.Text = Info[1];
                                Soft_info.Text = Info[0];
                                DeviceInfo_conn.BackColor = Color.LawnGreen;
                                Soft_info.BackColor = Color.LawnGreen;
                            });
                            Thread.Sleep(100);
                            Field_update();

                            this.BeginInvoke((MethodInvoker)delegate ()
                            {
                                if (label39.Text == "Active")
                                { timer1.Enabled = true; }
                                else if (label39.Text == "Inactive")
                                { timer1.Enabled = false; }
                                else
                                { timer1.Enabled = false; }
                            });
                        }

                    }
                    catch (Exception)
                    {
                        // On any failure of the version read with the port open, both buffers are
                        // cleared and READ_HW_VARIANT asks for hardware text instead. An exception
                        // from it leaves this catch and reaches the outer catch, which resets the
                        // labels and shows MsgE01.
                        serialPort1.DiscardInBuffer();
                        serialPort1.DiscardOutBuffer();
                        READ_HW_VARIANT();
                    }
                }
            }
            catch
            {
                updted_DeviceInfo.BackColor = Color.White;
                updted_SoftInfo.BackColor = Color.White;
                DeviceInfo_conn.BackColor = Color.White;
                Soft_info.BackColor = Color.White;
                DeviceInfo_conn.Text = "?";
                Soft_info.Text = "?";
                updted_DeviceInfo.Text = "?";
                updted_SoftInfo.Text = "?";
                MessageBox.Show(MsgE01);
                
            }
        }

        /// <summary>
        /// Opens the port if needed, sends the single byte 0x78, and reads text up to '$' with the
        /// same limits as the version read. It then shows that text in DeviceInfo_conn, sets
        /// HWVer_NoAvail and reports in Soft_info that no application firmware is present.
        /// Exceptions are not caught here.
        /// </summary>
        void READ_HW_VARIANT()
        {
            if (!serialPort1.IsOpen)
                serialPort1.Open();
            ushort[] rdata = new ushort[100];
            byte[] receiving = new byte[100];
            int count = 0;
            serialPort1.ReadTimeout = 2000;
            byte[] Send = new byte[1] { 0X78 };//"x"
            serialPort1.Write(Send, 0, 1);
            Array.Clear(rdata, 0, 2);
            // In 1-wire mode incoming bytes are dropped until the sent 0x78 byte is seen.
            if(OW_flag==onewire_flag.flag_1_wire)
            {
                while ((ushort)serialPort1.ReadByte() != 0x78);
            }
            if (OW_flag == onewire_flag.flag_1_wire)
            {
                for (count = 0; count < 70; count++)
                {
                    rdata[count] = (ushort)serialPort1.ReadByte();
                    receiving[count] = Convert.ToByte(rdata[count]);
                    if (rdata[count] == 36) break;
                }
            }
            else if (OW_flag == onewire_flag.flag_2_wire)
            {
                for (count = 0; count < 65; count++)
                {
                    rdata[count] = (ushort)serialPort1.ReadByte();
                    receiving[count] = Convert.ToByte(rdata[count]);
                    if (rdata[count] == 36) break;
                }
            }
            // Decoding starts at index 0 because this reply is not read as a Modbus frame with an
            // address, function code and count prefix.
            product_verion = System.Text.Encoding.ASCII.GetString(receiving, 0, 55);
            // Inside the delegate, the label is filled from product_verion before the field is
            // overwritten with the fixed message, so the order of these lines decides what is
            // shown.
            this.BeginInvoke((MethodInvoker)delegate ()
            {
                DeviceInfo_conn.Text = product_verion.Replace("$", "");
                DeviceInfo_conn.BackColor = Color.LawnGreen;
                HWVer_NoAvail = true;
                if (De == true)
                {
                    Soft_info.Text = "Keine Anwendungsfirmware vorhanden";
                }
                else
                {
                    Soft_info.Text = "No applictaion firmware Present";
                }
                product_verion = "No applictaion firmware Present";
                Soft_info.BackColor = Color.MistyRose;
                timer1.Enabled = false;
            });
        }

        /// <summary>
        /// Builds an 8-byte Modbus RTU request as hex text and then as bytes. The address token is
        /// "11" in 1-wire mode and deviceID in 2-wire mode; FC, Offset and str_send are appended as
        /// given. The joined text must read as two-digit uppercase hex tokens one space apart,
        /// since StringToByteArray steps three characters per byte.
        /// </summary>
        byte[] Build_MODBUS_Frame(string FC, string Offset, string str_send)
        {
            byte[] buf = new byte[8];

            // If OW_flag is neither value, no address is added and str_send keeps only the passed
            // text.
            if (OW_flag == onewire_flag.flag_1_wire)
            { str_send = "11" + FC + Offset + str_send; }
            else if (OW_flag == onewire_flag.flag_2_wire)
            { str_send = deviceID + FC + Offset + str_send; }

            buf = StringToByteArray(str_send);

            ushort crc;
            string output;

            // The CRC covers the first 6 bytes, which is everything before the two CRC bytes of
            // the 8-byte frame.
            crc = ModRTU_CRC(buf, 6);
            // ModRTU_CRC has already swapped the bytes, so the first two hex digits are the CRC's
            // low byte, which Modbus RTU sends first. Example: a computed CRC of 0x1234 comes back
            // as 0x3412, which gives "34" then "12", so the frame ends with 0x34, 0x12.
            output = crc.ToString("X4");

            // The hex text has four digits, so it can be cut into two 2-character bytes. Example:
            // 0x0ABC gives "0ABC", then "0A" and "BC".
            if (output.Length == 3)
            { output = "0" + output; }

            string byte1 = output.Substring(0, 2);
            if (byte1.Length == 1)
            {
                byte1 = "0" + byte1;
            }
            string byte2 = output.Substring(2);
            if (byte2.Length == 1)
            {
                byte2 = "0" + byte2;
            }

            // The CRC tokens are appended with spaces and the whole text is converted again, so
            // buf[6] and buf[7] hold the CRC.
            str_send += " " + byte1 + " " + byte2;
            buf = StringToByteArray(str_send);
            return buf;
        }

        /// <summary>
        /// Reads two-character hex tokens that start every three characters and stores one byte per
        /// token in a fixed 50-byte array; unused slots stay zero. A token shorter than two
        /// characters, or more than 50 tokens, throws IndexOutOfRangeException. Example: "0A 1F"
        /// gives 0x0A, 0x1F.
        /// </summary>
        public static byte[] StringToByteArray(string hex)
        {
            byte[] arr = new byte[50];

            uint sum;
            uint[] val = new uint[2] { 0, 0 };
            uint[] num = new uint[2] { 0, 0 };
            int i = 0;
            int count = 0;

            while (i < hex.Length)
            {
                // Split keeps the text up to the next space, and only its first two characters are
                // used.
                string subhex = hex.Substring(i).Split(' ')[0];

                val[0] = Convert.ToUInt32(subhex.ToCharArray()[0]);
                val[1] = Convert.ToUInt32(subhex.ToCharArray()[1]);

                for (int k = 0; k < 2; k++)
                {
                    // Codes 65–70 ('A'–'F') map to 10–15 by subtracting 55, and 48–57 ('0'–'9')
                    // map to 0–9. Lowercase or other characters leave num[k] at its value from the
                    // previous token, or 0 for the first token.
                    if (val[k] <= 70 & val[k] >= 65)
                    {
                        num[k] = val[k] - 55;
                    }
                    else if (val[k] <= 57 & val[k] >= 48)
                    {
                        num[k] = val[k] - 48;
                    }
                }

                // Example: "3F" gives 3 * 16 + 15 = 63.
                sum = num[0] * 16 + num[1];
                arr[count] = Convert.ToByte(sum);

                // Moves past two digits and one separator.
                i = i + 3;
                count++;
            }

            return arr;
        }

        /// <summary>
        /// Computes the Modbus RTU CRC-16 over the first len bytes, processing each byte LSB first
        /// with start value 0xFFFF and reflected polynomial 0xA001. len must not exceed buf.Length.
        /// The result comes back byte-swapped.
        /// </summary>
        ushort ModRTU_CRC(byte[] buf, int len)
        {
            ushort crc = 0xFFFF;
            for (int pos = 0; pos < len; pos++)
            {
                crc ^= (ushort)buf[pos];          // XOR byte into least significant byte of crc  
                for (int i = 8; i != 0; i--)
                {    // Loop over each bit  
                    if ((crc & 0x0001) != 0)
                    {      // If the LSB is set  
                        crc >>= 1;                    // Shift right and XOR 0xA001  
                        crc ^= 0xA001;
                    }
                    else                            // Else LSB is not set  
                        crc >>= 1;                    // Just shift right  
                }
            }
            // The swap moves the low CRC byte into the high position, which Build_MODBUS_Frame
            // relies on when it cuts the hex text into two bytes.
            return swapBytes(crc);
        }
        /// <summary>
        /// Swaps the two bytes. Example: 0x1234 becomes 0x3412.
        /// </summary>
        static ushort swapBytes(ushort x)
        {
            return (ushort)(
            ((x & 0x00FF) << 8) | ((x & 0xFF00) >> 8)
            );
        }

        /// <summary>
        /// Stops timer1, then reads label41 on the UI thread. For text containing "Inactive", or
        /// text without "Active", it queues If_Inactive_Param. For "Active" it reads registers from
        /// the device, fills six parameter boxes, and then sets timer1 from label39.
        /// </summary>
        private void Field_update()
        {
            // Within this method timer1 is enabled again only in the Active branch, after a
            // successful read, and only when label39 shows "Active".
            timer1.Enabled = false;

            string compare = null;
            // Invoke blocks until the UI thread has copied the label text, so compare is set
            // before the checks below.
            label41.Invoke(new Action(() => { compare = label41.Text; }));

            // "Inactive" is tested first, so text that contains both words takes the Inactive
            // path.
            if((compare).Contains("Inactive"))
            {
                this.BeginInvoke((MethodInvoker)delegate () { If_Inactive_Param(); });
            }
            else if (compare.Contains("Active"))
            {
                serialPort1.DiscardOutBuffer();
                serialPort1.DiscardInBuffer();
                // The 3000 ms timeout stays on the port for any later reads.
                serialPort1.ReadTimeout = 3000;
                byte[] Send = new byte[8];
                string[] a = new string[20];
                Int16[] I1 = new Int16[16];
                ushort[] rdata = new ushort[50];
                int count = 0;
                int k = 0;
                try
                {
                    Send = Build_MODBUS_Frame(FC03, Zero, Sixteen);
                    serialPort1.Write(Send, 0, 8);
                    if (OW_flag == onewire_flag.flag_1_wire)
                    {
                        while ((ushort)serialPort1.ReadByte() != Send[7])
                        {
                            ;
                        }
                    }
                    serialPort1.DiscardOutBuffer();
                    serialPort1.DiscardInBuffer();
                    // Send[5] is the low byte of the requested register count, and each register
                    // returns two bytes. Example: a count of 16 gives rcount 32.
                    int rcount = Send[5] * 2;

                    count = 0;
                    // Reads the full reply: 3 header bytes, rcount data bytes and 2 CRC bytes,
                    // which is 37 bytes for 16 registers. rdata holds 50 entries, so the register
                    // count must not exceed 22.
                    while (count < rcount + 3 + 2)
                    {
                        rdata[count] = (ushort)serialPort1.ReadByte();
                        count++;
                    }

                    // Pairs bytes 3–34 into 16 big-endian words, whatever rcount was; i advances
                    // twice per pass. Example: bytes 0xFF and 0x38 give "FF38".
                    for (int i = 3; i < 35; i++)
                    {
                        string tem1 = rdata[i].ToString("X");

                        if (tem1.Length == 1)
                            tem1 = "0" + tem1;
                        i++;
                        string tem2 = rdata[i].ToString("X");
                        if (tem2.Length == 1)
                            tem2 = "0" + tem2;
                        a[k] = (tem1 + tem2);
                        // Hex parsing into Int16 reads the 16 bits as two's complement, so "FF38"
                        // becomes -200 and any value from 0x8000 up is negative.
                        I1[k] = Int16.Parse(a[k], System.Globalization.NumberStyles.HexNumber);
                        k++;
                    }

                    // Only words 0, 1, 5, 6, 7 and 8 are shown; each Invoke waits for its control
                    // update on the UI thread.
                    Setpoint_txt.Invoke(new Action(() => { Setpoint_txt.Text = Convert.ToString(I1[0]).Replace(",", ""); }));
                    Hyste_txt.Invoke(new Action(() => { Hyste_txt.Text = Convert.ToString(I1[1]).Replace(",", ""); }));
                    highWar_txt.Invoke(new Action(() => { highWar_txt.Text = Convert.ToString(I1[5]).Replace(",", ""); }));
                    lowWar_txt.Invoke(new Action(() => { lowWar_txt.Text = Convert.ToString(I1[6]).Replace(",", ""); }));
                    HighWarPro_txt.Invoke(new Action(() => { HighWarPro_txt.Text = Convert.ToString(I1[7]).Replace(",", ""); }));
                    LowWarPro_txt.Invoke(new Action(() => { LowWarPro_txt.Text = Convert.ToString(I1[8]).Replace(",", ""); }));
                    this.BeginInvoke((MethodInvoker)delegate ()
                    {
                        if (label39.Text == "Active")
                        { timer1.Enabled = true; }
                        else if (label39.Text == "Inactive")
                        { timer1.Enabled = false; }
                        else
                        { timer1.Enabled = false; }
                    });
                }
                catch
                {
                    // On failure the info labels are reset and Msg03 is shown, while timer1 stays
                    // off.
                    DeviceInfo_conn.Text = "?";
                    Soft_info.Text = "?";
                    updted_DeviceInfo.Text = "?";
                    updted_SoftInfo.Text = "?";
                    DeviceInfo_conn.BackColor = Color.White;
                    Soft_info.BackColor = Color.White;
                    updted_DeviceInfo.BackColor = Color.White;
                    updted_SoftInfo.BackColor = Color.White;

                    MessageBox.Show(Msg03);
                }
            }
            else
            {
                this.BeginInvoke((MethodInvoker)delegate () { If_Inactive_Param(); });
            }
        }

        /// <summary>
        /// For each line, descrambles bytes 4 through count−2 of final_hex into descrambled_value,
        /// where count is filelines[a].Length / 2. The first four bytes and the last byte are left
        /// for Concatenate_org_data and Calculate_Checksum. a and b are shared fields that the
        /// other line methods also reset and use.
        /// </summary>
        void descram_data()
        {
            d_shift_register = 0;
            a = 0;
            while (a < filelines.Length)
            {
                b = 4;
                while (b< (filelines[a].Length / 2) - 1)
                {
                    // Clearing the register before and after each byte makes every byte descramble
                    // on its own, with no bits carried over from the previous byte.
                    d_shift_register = 0;
                    descrambled_value[a, b] = descrambler(final_hex[a, b]);
                    d_shift_register = 0;
                    b++;
                }
                a++;
            }
        }

        /// <summary>
        /// Works LSB first on the low 8 bits of encoded, using the shared fields j, t,
        /// d_shift_register and d_taps. For each bit the register shifts left, the output bit is
        /// the input bit XOR the register bits at each tap, and only then does the input bit enter
        /// bit 0. With taps 0, 3 and 5 and a zeroed register, output bit j is in_j XOR in_(j−3) XOR
        /// in_(j−5); tap 0 always reads the freshly cleared bit. Example: 0x09 gives 0x61.
        /// </summary>
        int descrambler(int encoded)
        {
            for (j = 0; j < 8; j++)
            {
                encoded_bit = (encoded >> j) & 0x1;
                d_shift_register <<= 1;
                descrambled_bit = (uint)encoded_bit;
                for (t = 0; t < d_tap_count; t++)
                {
                    tap_bit = ((d_shift_register >> d_taps[t]) & 0x1);
                    descrambled_bit ^= tap_bit;
                }
                d_shift_register |= (uint)encoded_bit;
                if (descrambled_bit == 1)
                    descrambled |= (1 << j);
                else
                    descrambled &= ~(1 << j);
            }
            // Only bits 0–7 of descrambled are set or cleared here; higher bits keep their earlier
            // value.
            return descrambled;
        }

        /// <summary>
        /// Copies bytes 0–3 of each line from final_hex unchanged, filling the columns that
        /// descram_data skips.
        /// </summary>
        void Concatenate_org_data()
        {
            a = 0;
            while (a < filelines.Length)
            {
                b = 0;
                while (b < 4)
                {
                    descrambled_value[a, b] = final_hex[a, b];
                    b++;
                }
                a++;
            }
        }

        /// <summary>
        /// For each line, sums every byte including the stored last byte and masks the sum to 8
        /// bits at the last byte. The last byte is kept if it equals that value; otherwise it
        /// becomes 256 minus the masked sum. Example: 0x02, 0x00, 0x00, 0x00, 0x10 sum to 0x12,
        /// which is not 0x10, so the last byte becomes 256 − 18 = 238 (0xEE).
        /// </summary>
        void Calculate_Checksum()
        {
            int checksum = 0;
            a = 0;
            while (a < filelines.Length)
            {
                b = 0;
                while (b < (filelines[a].Length / 2))
                {
                    checksum += descrambled_value[a, b];
                    if (b == ((filelines[a].Length / 2) - 1))
                    {
                        checksum = checksum & 0xFF;
                        if (checksum == descrambled_value[a, b])
                        {
                            descrambled_value[a, b] = checksum;
                        }
                        else
                        {
                            checksum = 256 - checksum;
                            descrambled_value[a, b] = checksum;
                        }
                        // Reset so each line's sum starts at zero.
                        checksum = 0;
                    }
                    b++;
                }
                a++;
            }
        }

        /// <summary>
        /// Applies the Calculate_Checksum rule to one block. It sums read[0] through read[size−1]
        /// and masks the sum to 8 bits, then returns read[size−1] if the two match, otherwise 256
        /// minus the masked sum. size must be between 1 and read.Length.
        /// </summary>
        int Check_crc(int[] read, int size)
        {
            int recieved_chksum, t1;
            recieved_chksum = 0;
            for (t1 = 0; t1 < size; t1++)
            {
                recieved_chksum += read[t1];
            }
            recieved_chksum &= 0xFF;
            if (recieved_chksum == read[size - 1])
            {
                recieved_chksum = read[size - 1];
            }
            else
            {
                recieved_chksum = 256 - recieved_chksum;
            }
            return recieved_chksum;
        }

        /// <summary>
        /// Runs Check_crc on 1024 blocks of 16 entries of read_buffer: indices 0–15 first, then
        /// 16–31, and so on up to 16383. read_buffer must hold at least 16384 entries.
        /// </summary>
        void Check_for_valid_checksum()
        {
            int count = 16;
            int[] read1 = new int[17];
            int count1 = 0;
            int count4 = 0;
            int i;
            if (count1 == 0)
            {
                count1 = 0;
                while (count1 < 16)
                {
                    read1[count4] = read_buffer[count1];
                    count4++;
                    count1++;
                }
                Check_crc(read1, 16);
                // read1 is cleared and count4 reset so each block fills from index 0.
                Array.Clear(read1, 0, 17);
                count4 = 0;
            }
            count1 = 1;
            while (count1 < 1024)
            {
                count = count1 * 16;
                i = count1 * 16;
                while (i < count + 16)
                {
                    read1[count4] = read_buffer[i];
                    count4++;
                    i++;
                }
                Check_crc(read1, 16);
                Array.Clear(read1, 0, 17);
                count4 = 0;
                count1++;
            }
        }

        /// <summary>
        /// Appends every line of descrambled_value to final_string as ':' followed by two uppercase
        /// hex digits per byte. Each line after the first is preceded by '\n', and none is added at
        /// the end. final_string is not cleared here, so any earlier content stays in front.
        /// Example: values 2, 0, 10 give ":02000A".
        /// </summary>
        void Write_Descrambled_Hex_File()
        {
            a = 0;
            while (a < filelines.Length)
            {
                if (a == 0)
                    final_string += ":";
                else
                    final_string += "\n:";
                b = 0;
                while (b < (filelines[a].Length / 2))
                {
                    string hex_string = descrambled_value[a, b].ToString("X");
                    if (hex_string.Length == 1)
                    {
                        hex_string = "0" + hex_string;
                    }
                    final_string += hex_string;

                    b++;
                }
                a++;
            }
        }

        /// <summary>
        /// Fills d_taps with the positions of the set bits in 0x29, lowest first: bits 0, 3 and 5,
        /// so d_taps[0..2] become 0, 3 and 5. The count tc stays local, and descrambler loops up to
        /// d_tap_count.
        /// </summary>
        void init()
        {
            int i;
            uint polynomial;
            int tc = 0;

            polynomial = 0x29;//  x^5 + x^3 +1  

            for (i = 0; i < 32; i++)
            {
                if ((polynomial & 0x1) == 1)
                {
                    d_taps[tc] = i;
                    tc++;
                }
                polynomial = polynomial >> 1;
            }
        }

        /// <summary>
        /// Performs the same conversion as StringToByteArray, with the same token format and
        /// 50-byte limit.
        /// </summary>
        public static byte[] StringToByteArrayFastestarray(string hex)
        {
            byte[] arr = new byte[50];

            uint sum;
            uint[] val = new uint[2] { 0, 0 };
            uint[] num = new uint[2] { 0, 0 };
            int i = 0;
            int count = 0;

            while (i < hex.Length)
            {
                string subhex = hex.Substring(i).Split(' ')[0];

                val[0] = Convert.ToUInt32(subhex.ToCharArray()[0]);
                val[1] = Convert.ToUInt32(subhex.ToCharArray()[1]);


                for (int k = 0; k < 2; k++)
                {

                    if (val[k] <= 70 & val[k] >= 65)
                    {
                        num[k] = val[k] - 55;
                    }
                    else if (val[k] <= 57 & val[k] >= 48)
                    {
                        num[k] = val[k] - 48;
                    }
                }

                sum = num[0] * 16 + num[1];
                arr[count] = Convert.ToByte(sum);


                i = i + 3;
                count++;
            }

            return arr;
        }
        /// <summary>
        /// Sends 0x41, then 0x13 and 0xFF, and reads one reply byte with a 5000 ms timeout; in
        /// 1-wire mode, incoming bytes are dropped up to the value of each byte just sent. Returns
        /// true only when the reply byte is 0x0D. A timeout or any other exception leaves
        /// outputfail false.
        /// </summary>
        bool COMMAND_SET_EEPROM_ADDRESS()
        {
            byte[] Send = new byte[1] { 0x41 };//Set address command(0x41)
            byte[] Send2 = new byte[2] { 0x13, 0xFF };//Set address 0xFF
            ushort[] rdata = new ushort[10];            
            bool outputfail = false;

            try
            {
                serialPort1.DiscardOutBuffer();
                serialPort1.DiscardInBuffer();
                serialPort1.ReadTimeout = 5000;

                serialPort1.Write(Send, 0, 1);
                if (OW_flag == onewire_flag.flag_1_wire)
                {
                    while ((ushort)serialPort1.ReadByte() != 0x41)
                    {
                        ;
                    }
                }
                Array.Clear(rdata, 0, 9);
                serialPort1.Write(Send2, 0, 2);
                if (OW_flag == onewire_flag.flag_1_wire)
                {
                    while ((ushort)serialPort1.ReadByte() != 0x13)
                    {
                        ;
                    }
                    while ((ushort)serialPort1.ReadByte() != 0xFF)
                    {
                        ;
                    }
                }
                // This first byte after the dropped ones decides the result.
                rdata[0] = (ushort)serialPort1.ReadByte();
                if (rdata[0] == 0x0D)
                {
                    outputfail = true;
                }
                else outputfail = false;
            }
            catch (Exception)
            {

            }
            return outputfail;
        }



    }
}
