/*
 * Form1 methods that each push one value to a device on serialPort1 as a Modbus FC06
 * single-register write. All but Set_OverTemperatureCounter then read the same register back with
 * FC03 and compare the value bytes. Each follows one order: empty both port buffers and set a 3 s
 * read timeout, check textBox1, pad deviceID in 2-wire mode, build the frame, stop timer1, send,
 * drain the echo in 1-wire mode, read the reply, then read back. Six of them take a whole number
 * from a text box and turn it into a spaced two-byte hex string for Build_MODBUS_Frame. They share
 * errorcount, which every failed path raises by one, and button1WasClicked, which picks how the
 * outer catch reports an exception.
 */
using Bunifu.UI.WinForms.BunifuButton;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO.Ports;
using System.Threading;
using System.Management;

using static System.Windows.Forms.LinkLabel;
using Bunifu.UI.WinForms;
using System.Net.NetworkInformation;
using System.Linq.Expressions;

namespace ValteRo
{
    public partial class Form1 : Form
    {

        /// <summary>
        /// Sends Reset_Counter to AO_CommandRegister as one FC06 frame and reads no reply, so the
        /// only success sign is that Write does not throw. errorcount rises by one for an empty
        /// enabled textBox1, a failed write, or an exception before the send.
        /// </summary>
        private void Set_OverTemperatureCounter()
        {



            try
            {

                // Both buffers are emptied first so that bytes left from earlier scheduled
                // readings cannot mix with this exchange; on a closed port these calls throw and
                // the outer catch handles it.
                serialPort1.DiscardOutBuffer();
                serialPort1.DiscardInBuffer();
                // ReadTimeout is a property of the port, so the 3 s value stays in force for every
                // later ReadByte, not just in this method.
                serialPort1.ReadTimeout = 3000;

                byte[] move_commandMB = new byte[8];
                ushort[] WriteRegMovCheck = new ushort[10];
                ushort[] WriteRegParCheck = new ushort[10];

                // An empty, enabled textBox1 stops the method before any byte is sent, and an
                // error is counted.
                if (string.IsNullOrEmpty(textBox1.Text) && textBox1.Enabled)
                {
                    errorcount++;
                    MessageBox.Show(Msg01);
                }
                else
                {
                    //Pad a single-digit ID to two digits.
                    if (OW_flag == onewire_flag.flag_2_wire)
                    {
                        // deviceID is a form field, so the padded value stays for every later
                        // call, and in 1-wire mode it is left as entered. Example: "7" becomes
                        // "07", and "12" is unchanged.
                        if (deviceID.Length == 1)
                        {
                            deviceID = "0" + deviceID;
                        }
                    }

                    // The result is sent as exactly 8 bytes, which is the length of an FC06
                    // request in Modbus RTU: address, function, two register bytes, two value
                    // bytes and two CRC bytes.
                    move_commandMB = Build_MODBUS_Frame(FC06, AO_CommandRegister, Reset_Counter);

                    try
                    {


                        // Nothing in this method turns timer1 back on, so scheduled readings stay
                        // stopped after it returns.
                        timer1.Enabled = false;								//Stop scheduled readings while setting values.

                        serialPort1.Write(move_commandMB, 0, 8);
                        // Holds the UI thread for 200 ms after the send. No bytes are read, so any
                        // reply stays in the input buffer until the next discard.
                        Thread.Sleep(200);




                    }

                    catch
                    {
                        // A failed write is counted here and does not reach the outer catch, so
                        // the info labels are not reset and no message box appears.
                        errorcount++;
                    }



                }

            }

            catch
            {
                // Reached only by exceptions outside the inner try, such as a discard on a closed
                // port or an error inside Build_MODBUS_Frame.
                if (button1WasClicked == false)
                {
                    MessageBox.Show(MsgW03);

                }

                else if (button1WasClicked == true)
                {

                    // With button1WasClicked set, the four device and software info labels are
                    // shown as "?" on white before MsgE01 appears.
                    DeviceInfo_conn.BackColor = System.Drawing.Color.White;
                    Soft_info.BackColor = System.Drawing.Color.White;
                    updted_DeviceInfo.BackColor = System.Drawing.Color.White;
                    updted_SoftInfo.BackColor = System.Drawing.Color.White;

                    DeviceInfo_conn.Text = "?";
                    Soft_info.Text = "?";
                    updted_DeviceInfo.Text = "?";
                    updted_SoftInfo.Text = "?";

                    MessageBox.Show(MsgE01);
                }
                // Counted in both branches, so each exception that reaches this catch adds exactly
                // one.
                errorcount++;
            }



        }





        /// <summary>
        /// Writes the SensorErrorDiffCounter field to AO_SensorErrorDiffCounter with FC06 and
        /// confirms it with an FC03 read-back. It takes no text box entry and changes no colour on
        /// success, so a mismatch or a timeout shows only as a higher errorcount.
        /// </summary>
        private void Set_SensorErrorDiffCounter()
        {



            try
            {

                serialPort1.DiscardOutBuffer();
                serialPort1.DiscardInBuffer();
                serialPort1.ReadTimeout = 3000;

                byte[] move_commandMB = new byte[8];
                ushort[] WriteRegMovCheck = new ushort[10];
                ushort[] WriteRegParCheck = new ushort[10];
                int i = 0;



                if (string.IsNullOrEmpty(textBox1.Text) && textBox1.Enabled)
                {
                    errorcount++;
                    MessageBox.Show(Msg01);
                }
                else
                {

                    //Pad a single-digit ID to two digits.
                    if (OW_flag == onewire_flag.flag_2_wire)
                    {
                        if (deviceID.Length == 1)
                        {
                            deviceID = "0" + deviceID;
                        }
                    }

                    // No parsing or range check is done here. The string goes to
                    // Build_MODBUS_Frame as it is, in the place where the numeric setters pass a
                    // spaced hex pair such as " 00 19".
                    string SensorErrorDiffCounter_ascii = SensorErrorDiffCounter;


                    move_commandMB = Build_MODBUS_Frame(FC06, AO_SensorErrorDiffCounter, SensorErrorDiffCounter_ascii);

                    try
                    {


                        timer1.Enabled = false;								//Stop scheduled readings while setting values.
                        // Pauses 100 ms after timer1 is stopped and before the send. The numeric
                        // setters send at once and pause only between the write and the read-back.
                        Thread.Sleep(100);
                        serialPort1.Write(move_commandMB, 0, 8);
                        

                        // In 1-wire mode the sent bytes come back on the input. The loop reads and
                        // drops bytes until one equals the frame's last byte, move_commandMB[7];
                        // if that byte never comes, ReadByte times out after 3 s and the inner
                        // catch counts an error.
                        if (OW_flag == onewire_flag.flag_1_wire)
                        {

                            while (serialPort1.ReadByte() != move_commandMB[7]) ;		//Skip the echo for the OW version, as the write with RTS toggling mucks with the read buffer.

                        }

                        // Eight reads match the FC06 echo length. A device that sends fewer bytes
                        // ends in a timeout after 3 s. Nothing is discarded before them, so a reply
                        // that has already arrived is read too.
                        for (i = 0; i < 8; i++)                             //Read back the 8 bytes written.
                        {
                            // In a Modbus RTU FC06 reply, indices 4 and 5 hold the register
                            // value's high and low bytes, and these are the pair compared later.
                            WriteRegMovCheck[i] = (ushort)serialPort1.ReadByte();
                        }

                       
                        // Drops anything left after the eight reads so that it cannot be read as
                        // part of the FC03 reply.
                        serialPort1.DiscardOutBuffer();
                        serialPort1.DiscardInBuffer();

                        Thread.Sleep(100);                                  //Wait and compare both registers.

                        // Builds an FC03 request for the same register address, with One as the
                        // field after the address, the place where a Modbus read request carries
                        // its register count.
                        move_commandMB = Build_MODBUS_Frame(FC03, AO_SensorErrorDiffCounter, One);


                        serialPort1.Write(move_commandMB, 0, 8);
                        if (OW_flag == onewire_flag.flag_1_wire)
                        {

                            while (serialPort1.ReadByte() != move_commandMB[7]) ;		//Skip the echo for the OW version, as the write with RTS toggling mucks with the read buffer.

                        }

                        // An FC03 reply for one register is 7 bytes: address, function, byte
                        // count, value high, value low and two CRC bytes, so the value sits at
                        // indices 3 and 4.
                        for (i = 0; i < 7; i++)
                        {
                            WriteRegParCheck[i] = (ushort)serialPort1.ReadByte();
                        }

                        // Confirmation needs both value bytes to match. Example: writing 0x0019
                        // gives echo [4]=0x00, [5]=0x19, and a device holding that value returns
                        // [3]=0x00, [4]=0x19, so no error is counted.
                        if (!((WriteRegMovCheck[4] == WriteRegParCheck[3]) & (WriteRegMovCheck[5] == WriteRegParCheck[4])))
                        {
                            errorcount++;
                        }


                    }

                    catch
                    {
                        // Timeouts and port errors during the exchange land here and add one error
                        // without touching the info labels.
                        errorcount++;
                    }



                }

            }

            catch
            {
                // An exception from the discards or the frame build ends here; which message
                // appears depends on button1WasClicked.
                if (button1WasClicked == false)
                {
                    MessageBox.Show(MsgW03);

                }

                else if (button1WasClicked == true)
                {

                    DeviceInfo_conn.BackColor = System.Drawing.Color.White;
                    Soft_info.BackColor = System.Drawing.Color.White;
                    updted_DeviceInfo.BackColor = System.Drawing.Color.White;
                    updted_SoftInfo.BackColor = System.Drawing.Color.White;

                    DeviceInfo_conn.Text = "?";
                    Soft_info.Text = "?";
                    updted_DeviceInfo.Text = "?";
                    updted_SoftInfo.Text = "?";

                    MessageBox.Show(MsgE01);
                }
                // One error per exception that reaches the outer catch, whichever branch ran.
                errorcount++;
            }



        }


        /// <summary>
        /// Takes a whole number from Setpoint_txt, writes it to AO_setLimiterTemp with FC06 and
        /// reads it back with FC03, and Setpoint_txt turns white on a match. An empty enabled box
        /// shows Msg05, a number outside -32767..32767 shows MsgW04, and text that is not an
        /// integer throws in Convert.ToInt64 and goes to the outer catch; each of these adds one to
        /// errorcount.
        /// </summary>
        private void Set_LimiterTemperatureSetpoint()
        {



            try
            {

                // Clearing the buffers here, before any check, means a call that stops at
                // validation still drops pending input.
                serialPort1.DiscardOutBuffer();
                serialPort1.DiscardInBuffer();
                serialPort1.ReadTimeout = 3000;

                string DataDecimal;
                byte[] move_commandMB = new byte[8];
                ushort[] WriteRegMovCheck = new ushort[10];
                ushort[] WriteRegParCheck = new ushort[10];
                int i = 0;



                if (string.IsNullOrEmpty(textBox1.Text) && textBox1.Enabled)
                {
                    errorcount++;
                    MessageBox.Show(Msg01);
                }
                else
                {

                    //Pad a single-digit ID to two digits.
                    if (OW_flag == onewire_flag.flag_2_wire)
                    {
                        if (deviceID.Length == 1)
                        {
                            deviceID = "0" + deviceID;
                        }
                    }

                    // An empty but disabled box passes this test. Convert.ToInt64 then throws a
                    // FormatException on the empty text, and the outer catch handles it.
                    if (string.IsNullOrEmpty(Setpoint_txt.Text) && Setpoint_txt.Enabled)
                    {
                        errorcount++;
                        MessageBox.Show(Msg05);


                    }
                    else
                    {
                        // Parsing to Int64 first lets an entry such as 40000 fail the range test
                        // below instead of overflowing the Int16 conversion. Entries beyond the
                        // Int64 range still throw and reach the outer catch.
                        Int64 vall64 = Convert.ToInt64(Setpoint_txt.Text);

                        // Both bounds are exclusive, so the accepted range is -32767 to 32767, and
                        // -32768 is refused even though it fits an Int16.
                        if (vall64 < 32768 && vall64 > -32768)
                        {

                            Int16 val16 = Convert.ToInt16(Setpoint_txt.Text);
                            // "X" gives uppercase hex without leading zeros, and a negative Int16
                            // comes out as its 16-bit two's complement in 4 digits. Example: 25
                            // gives "19", and -10 gives "FFF6".
                            String data = val16.ToString("X");

                            // Left-pads to four digits so that the split below always yields two
                            // bytes. Example: "19" becomes "0019", and "1F4" (500) becomes "01F4".
                            if (data.Length == 3)
                            {
                                data = "0" + data;
                            }
                            else if (data.Length == 2)
                            {
                                data = "00" + data;
                            }
                            else if (data.Length == 1)
                            {
                                data = "000" + data;
                            }

                            // Splits the four digits into a high and a low byte and joins them
                            // with leading spaces. Example: "01F4" becomes " 01 F4", the string
                            // passed to Build_MODBUS_Frame.
                            String DataDecimal1 = data.Substring(0, 2);
                            String DataDecimal2 = data.Substring(2);
                            DataDecimal2 = " " + DataDecimal2;
                            DataDecimal = " " + DataDecimal1 + DataDecimal2;


                            move_commandMB = Build_MODBUS_Frame(FC06, AO_setLimiterTemp, DataDecimal);                   //Build a FC06 Modbus frame.
                            try
                            {


                                timer1.Enabled = false;								//Stop scheduled readings while setting values.
                                // The send happens only after timer1 is stopped, so a scheduled
                                // reading cannot write to the port between this frame and its
                                // reply.
                                serialPort1.Write(move_commandMB, 0, 8);


                                // Same 1-wire echo skip as the other setters: bytes are read until
                                // one equals move_commandMB[7], otherwise the read times out after
                                // 3 s.
                                if (OW_flag == onewire_flag.flag_1_wire)
                                {
                                    while (serialPort1.ReadByte() != move_commandMB[7]) ;		//Skip the echo for the OW version, as the write with RTS toggling mucks with the read buffer.

                                }

                                // Reads the 8-byte FC06 reply. A silent device costs 3 s before
                                // the timeout reaches the inner catch, because the timeout applies
                                // to each byte.
                                for (i = 0; i < 8; i++)
                                {
                                    WriteRegMovCheck[i] = (ushort)serialPort1.ReadByte();
                                }

                                // Discards what is left of the first reply so that the 7-byte read
                                // below starts at the FC03 answer.
                                serialPort1.DiscardOutBuffer();
                                serialPort1.DiscardInBuffer();


                                // The 70 ms pause between the write's reply and the read-back
                                // request is shorter than the 100 ms that
                                // Set_SensorErrorDiffCounter uses.
                                Thread.Sleep(70);                                   //Wait and compare both registers.

                                DataDecimal = " 03 00 00 00 01";
                                // Reuses move_commandMB, so move_commandMB[7] in the echo loop
                                // below refers to the last byte of the FC03 request, not of the
                                // FC06 frame.
                                move_commandMB = Build_MODBUS_Frame(FC03, AO_setLimiterTemp, One);                      //Build a FC03 Modbus frame to read back the value.


                                serialPort1.Write(move_commandMB, 0, 8);
                                if (OW_flag == onewire_flag.flag_1_wire)
                                {

                                    while (serialPort1.ReadByte() != move_commandMB[7]) ;		//Skip the echo for the OW version, as the write with RTS toggling mucks with the read buffer.

                                }
                                // Seven bytes match a one-register FC03 reply; the value is at
                                // indices 3 and 4.
                                for (i = 0; i < 7; i++)
                                {
                                    WriteRegParCheck[i] = (ushort)serialPort1.ReadByte();
                                }



                                // Compares echo [4],[5] with read-back [3],[4]. Example: 500 sends
                                // 0x01, 0xF4, and a device holding 500 returns 0x01, 0xF4, so the
                                // box turns white.
                                if ((WriteRegMovCheck[4] == WriteRegParCheck[3]) & (WriteRegMovCheck[5] == WriteRegParCheck[4]))
                                {
                                    Setpoint_txt.BackColor = System.Drawing.Color.White;
                                }
                                else
                                {
                                    // A mismatch leaves Setpoint_txt in whatever colour it had.
                                    errorcount++;
                                }

                            }

                            catch
                            {
                                // Any exception after timer1 was stopped lands here, so timer1
                                // stays off and only errorcount shows the failure.
                                errorcount++;
                            }

                        }
                        else
                        {
                            // Out-of-range entry: nothing is sent, and timer1 keeps running, since
                            // it is stopped only inside the send block.
                            errorcount++;
                            MessageBox.Show(MsgW04);
                        }


                    }





                }

            }

            catch
            {
                // Exceptions from the buffer discards, from Convert.ToInt64 or Convert.ToInt16, or
                // from the frame build end here.
                if (button1WasClicked == false)
                {
                    MessageBox.Show(MsgW03);

                }

                else if (button1WasClicked == true)
                {

                    DeviceInfo_conn.BackColor = System.Drawing.Color.White;
                    Soft_info.BackColor = System.Drawing.Color.White;
                    updted_DeviceInfo.BackColor = System.Drawing.Color.White;
                    updted_SoftInfo.BackColor = System.Drawing.Color.White;

                    DeviceInfo_conn.Text = "?";
                    Soft_info.Text = "?";
                    updted_DeviceInfo.Text = "?";
                    updted_SoftInfo.Text = "?";

                    MessageBox.Show(MsgE01);
                }
                // Each exception counted once, in addition to the message or label reset above.
                errorcount++;
            }



        }



        /// <summary>
        /// Writes Setpoint_txt to holding register 0x0000 with FC06, then reads it back with FC03
        /// and compares. errorcount grows by one per refused, failed or unconfirmed attempt,
        /// including an empty textBox1.
        /// </summary>
        private void Set_TemperatureSetpoint()
        {



            try
            {

                // Buffers are cleared before validation, so a refused entry still drops pending
                // input.
                serialPort1.DiscardOutBuffer();
                serialPort1.DiscardInBuffer();
                serialPort1.ReadTimeout = 3000;

                string DataDecimal;
                byte[] move_commandMB = new byte[8];
                ushort[] WriteRegMovCheck = new ushort[10];
                ushort[] WriteRegParCheck = new ushort[10];
                int i = 0;



                if (string.IsNullOrEmpty(textBox1.Text) && textBox1.Enabled)
                {
                    errorcount++;
                    MessageBox.Show(Msg01);
                }
                else
                {

                    //Pad a single-digit ID to two digits.
                    if (OW_flag == onewire_flag.flag_2_wire)
                    {
                        if (deviceID.Length == 1)
                        {
                            deviceID = "0" + deviceID;
                        }
                    }

                    // An empty entry counts as an error only while the box is enabled, as does an
                    // empty textBox1 above.
                    if (string.IsNullOrEmpty(Setpoint_txt.Text) && Setpoint_txt.Enabled)
                    {
                        errorcount++;
                        MessageBox.Show(Msg05);


                    }
                    else
                    {
                        // Non-numeric text, such as "12a", throws a FormatException here and goes
                        // to the outer catch rather than to the Msg05 branch.
                        Int64 vall64 = Convert.ToInt64(Setpoint_txt.Text);

                        // Accepts -32767 to 32767. Example: 32767 passes, while 32768 shows MsgW04
                        // and adds one error.
                        if (vall64 < 32768 && vall64 > -32768)
                        {

                            Int16 val16 = Convert.ToInt16(Setpoint_txt.Text);
                            // Example: 1000 gives "3E8", which becomes "03E8" after padding below
                            // and " 03 E8" after the split.
                            String data = val16.ToString("X");

                            // Negative values need no padding because "X" always gives them four
                            // digits, and positive values of 4096 or more are already four digits
                            // long.
                            if (data.Length == 3)
                            {
                                data = "0" + data;
                            }
                            else if (data.Length == 2)
                            {
                                data = "00" + data;
                            }
                            else if (data.Length == 1)
                            {
                                data = "000" + data;
                            }

                            // The first two digits are the high byte and the rest the low byte, in
                            // the same spaced form the other setters build.
                            String DataDecimal1 = data.Substring(0, 2);
                            String DataDecimal2 = data.Substring(2);
                            DataDecimal2 = " " + DataDecimal2;
                            DataDecimal = " " + DataDecimal1 + DataDecimal2;


                            move_commandMB = Build_MODBUS_Frame(FC06, AO_setTemp, DataDecimal);                   //Build a FC06 Modbus frame.
                            try
                            {


                                timer1.Enabled = false;								//Stop scheduled readings while setting values.
                                // The first 8 bytes in the input after this write are the echo in
                                // 1-wire mode, or the device's FC06 reply otherwise.
                                serialPort1.Write(move_commandMB, 0, 8);


                                if (OW_flag == onewire_flag.flag_1_wire)
                                {
                                    while (serialPort1.ReadByte() != move_commandMB[7]) ;		//Skip the echo for the OW version, as the write with RTS toggling mucks with the read buffer.

                                }

                                // The reply's bytes 4 and 5 are kept for the comparison with the
                                // read-back value.
                                for (i = 0; i < 8; i++)
                                {
                                    WriteRegMovCheck[i] = (ushort)serialPort1.ReadByte();
                                }

                                // Clears the input so that no leftover byte shifts the 7-byte FC03
                                // reply.
                                serialPort1.DiscardOutBuffer();
                                serialPort1.DiscardInBuffer();


                                Thread.Sleep(70);                                   //Wait and compare both registers.

                                DataDecimal = " 03 00 00 00 01";
                                move_commandMB = Build_MODBUS_Frame(FC03, AO_setTemp, One);                      //Build a FC03 Modbus frame to read back the value.


                                serialPort1.Write(move_commandMB, 0, 8);
                                if (OW_flag == onewire_flag.flag_1_wire)
                                {

                                    while (serialPort1.ReadByte() != move_commandMB[7]) ;		//Skip the echo for the OW version, as the write with RTS toggling mucks with the read buffer.

                                }
                                // Reads address, function, byte count, value high, value low and
                                // two CRC bytes.
                                for (i = 0; i < 7; i++)
                                {
                                    WriteRegParCheck[i] = (ushort)serialPort1.ReadByte();
                                }



                                // Example: for 1000 both sides must show 0x03 and 0xE8 for
                                // Setpoint_txt to turn white.
                                if ((WriteRegMovCheck[4] == WriteRegParCheck[3]) & (WriteRegMovCheck[5] == WriteRegParCheck[4]))
                                {
                                    Setpoint_txt.BackColor = System.Drawing.Color.White;
                                }
                                else
                                {
                                    errorcount++;
                                }

                            }

                            catch
                            {
                                errorcount++;
                            }

                        }
                        else
                        {
                            // Nothing is sent for an out-of-range number, so timer1 keeps its
                            // previous state.
                            errorcount++;
                            MessageBox.Show(MsgW04);
                        }


                    }





                }

            }

            catch
            {
                // Exceptions outside the inner try end here, with MsgW03, or with the label reset
                // and MsgE01 when button1WasClicked is set.
                if (button1WasClicked == false)
                {
                    MessageBox.Show(MsgW03);

                }

                else if (button1WasClicked == true)
                {

                    DeviceInfo_conn.BackColor = System.Drawing.Color.White;
                    Soft_info.BackColor = System.Drawing.Color.White;
                    updted_DeviceInfo.BackColor = System.Drawing.Color.White;
                    updted_SoftInfo.BackColor = System.Drawing.Color.White;

                    DeviceInfo_conn.Text = "?";
                    Soft_info.Text = "?";
                    updted_DeviceInfo.Text = "?";
                    updted_SoftInfo.Text = "?";

                    MessageBox.Show(MsgE01);
                }
                errorcount++;
            }



        }



        /// <summary>
        /// Takes a whole number from Hyste_txt, writes it to AO_setLimiterHysteresis with FC06 and
        /// confirms it with FC03; Hyste_txt turns white only when the read-back matches.
        /// Validation, range and error counting are the same as in the setpoint methods.
        /// </summary>
        private void Set_LimiterHysteresis()
        {



            try
            {

                // The discards and timeout run before any check, so even a refused entry changes
                // the port state.
                serialPort1.DiscardOutBuffer();
                serialPort1.DiscardInBuffer();
                serialPort1.ReadTimeout = 3000;

                string DataDecimal;
                byte[] move_commandMB = new byte[8];
                ushort[] WriteRegMovCheck = new ushort[10];
                ushort[] WriteRegParCheck = new ushort[10];
                int i = 0;



                if (string.IsNullOrEmpty(textBox1.Text) && textBox1.Enabled)
                {
                    errorcount++;
                    MessageBox.Show(Msg01);
                }
                else
                {

                    //Pad a single-digit ID to two digits.
                    if (OW_flag == onewire_flag.flag_2_wire)
                    {
                        if (deviceID.Length == 1)
                        {
                            deviceID = "0" + deviceID;
                        }
                    }

                    // An empty enabled Hyste_txt stops the method with Msg05, while an empty
                    // disabled one reaches Convert.ToInt64 and throws.
                    if (string.IsNullOrEmpty(Hyste_txt.Text) && Hyste_txt.Enabled)
                    {
                        errorcount++;
                        MessageBox.Show(Msg05);


                    }
                    else
                    {
                        // Parsing as Int64 keeps values such as 70000 out of the Int16 conversion,
                        // so they get MsgW04 rather than an exception.
                        Int64 vall64 = Convert.ToInt64(Hyste_txt.Text);

                        if (vall64 < 32768 && vall64 > -32768)
                        {

                            Int16 val16 = Convert.ToInt16(Hyste_txt.Text);
                            // Example: 5 gives "5", which is padded to "0005" and split into " 00
                            // 05".
                            String data = val16.ToString("X");

                            if (data.Length == 3)
                            {
                                data = "0" + data;
                            }
                            else if (data.Length == 2)
                            {
                                data = "00" + data;
                            }
                            else if (data.Length == 1)
                            {
                                data = "000" + data;
                            }

                            // The split always yields two hex digits per byte, because the padding
                            // above makes every string four digits long.
                            String DataDecimal1 = data.Substring(0, 2);
                            String DataDecimal2 = data.Substring(2);
                            DataDecimal2 = " " + DataDecimal2;
                            DataDecimal = " " + DataDecimal1 + DataDecimal2;

                            move_commandMB = Build_MODBUS_Frame(FC06, AO_setLimiterHysteresis, DataDecimal);                   //Build a FC06 Modbus frame.
                            try
                            {


                                timer1.Enabled = false;								//Stop scheduled readings while setting values.
                                // Sent only after timer1 is stopped, so no scheduled reading
                                // shares the port during the exchange.
                                serialPort1.Write(move_commandMB, 0, 8);


                                // In 1-wire mode bytes are dropped up to one equal to the frame's
                                // last byte; if that byte never comes, the read times out after 3
                                // s and an error is counted.
                                if (OW_flag == onewire_flag.flag_1_wire)
                                {
                                    while (serialPort1.ReadByte() != move_commandMB[7]) ;		//Skip the echo for the OW version, as the write with RTS toggling mucks with the read buffer.

                                }

                                // Keeps the 8-byte FC06 reply; indices 4 and 5 are compared later.
                                for (i = 0; i < 8; i++)
                                {
                                    WriteRegMovCheck[i] = (ushort)serialPort1.ReadByte();
                                }

                                serialPort1.DiscardOutBuffer();
                                serialPort1.DiscardInBuffer();


                                Thread.Sleep(70);                                   //Wait and compare both registers.

                                // move_commandMB is overwritten with the FC03 request, so the echo
                                // loop below looks for that frame's last byte.
                                move_commandMB = Build_MODBUS_Frame(FC03, AO_setLimiterHysteresis, One);                      //Build a FC03 Modbus frame to read back the value.


                                serialPort1.Write(move_commandMB, 0, 8);

                                if (OW_flag == onewire_flag.flag_1_wire)
                                {

                                    while (serialPort1.ReadByte() != move_commandMB[7]) ;		//Skip the echo for the OW version, as the write with RTS toggling mucks with the read buffer.

                                }
                                // Reads the 7-byte one-register reply, with the value at indices 3
                                // and 4.
                                for (i = 0; i < 7; i++)
                                {
                                    WriteRegParCheck[i] = (ushort)serialPort1.ReadByte();
                                }



                                // Example: for 5 the echo holds 0x00, 0x05 at [4],[5], and the
                                // read-back must hold 0x00, 0x05 at [3],[4].
                                if ((WriteRegMovCheck[4] == WriteRegParCheck[3]) & (WriteRegMovCheck[5] == WriteRegParCheck[4]))
                                {
                                    Hyste_txt.BackColor = System.Drawing.Color.White;
                                }
                                else
                                {
                                    // A mismatch does not change Hyste_txt's colour, so a box that
                                    // was not white stays that way.
                                    errorcount++;
                                }

                            }

                            catch
                            {
                                errorcount++;
                            }

                        }
                        else
                        {
                            // Out-of-range entry: nothing is sent, and timer1 is not stopped.
                            errorcount++;
                            MessageBox.Show(MsgW04);
                        }


                    }





                }

            }

            catch
            {
                // The outer catch reports exceptions from the parsing, the discards or the frame
                // build.
                if (button1WasClicked == false)
                {
                    MessageBox.Show(MsgW03);

                }

                else if (button1WasClicked == true)
                {

                    DeviceInfo_conn.BackColor = System.Drawing.Color.White;
                    Soft_info.BackColor = System.Drawing.Color.White;
                    updted_DeviceInfo.BackColor = System.Drawing.Color.White;
                    updted_SoftInfo.BackColor = System.Drawing.Color.White;

                    DeviceInfo_conn.Text = "?";
                    Soft_info.Text = "?";
                    updted_DeviceInfo.Text = "?";
                    updted_SoftInfo.Text = "?";

                    MessageBox.Show(MsgE01);
                }
                errorcount++;
            }



        }



        /// <summary>
        /// Takes a whole number from Hyste_txt, writes it to AO_setHysteresis with FC06 and reads
        /// it back with FC03, turning Hyste_txt white on a match. It has the same checks and error
        /// counting as the other numeric setters.
        /// </summary>
        private void Set_Hysteresis()
        {



            try
            {

                serialPort1.DiscardOutBuffer();
                serialPort1.DiscardInBuffer();
                serialPort1.ReadTimeout = 3000;

                string DataDecimal;
                byte[] move_commandMB = new byte[8];
                ushort[] WriteRegMovCheck = new ushort[10];
                ushort[] WriteRegParCheck = new ushort[10];
                int i = 0;



                if (string.IsNullOrEmpty(textBox1.Text) && textBox1.Enabled)
                {
                    errorcount++;
                    MessageBox.Show(Msg01);
                }
                else
                {

                    //Pad a single-digit ID to two digits.
                    if (OW_flag == onewire_flag.flag_2_wire)
                    {
                        if (deviceID.Length == 1)
                        {
                            deviceID = "0" + deviceID;
                        }
                    }

                    // Empty and enabled gives Msg05 and one error, and nothing is sent.
                    if (string.IsNullOrEmpty(Hyste_txt.Text) && Hyste_txt.Enabled)
                    {
                        errorcount++;
                        MessageBox.Show(Msg05);


                    }
                    else
                    {
                        Int64 vall64 = Convert.ToInt64(Hyste_txt.Text);

                        // Accepts -32767 to 32767. Example: -1 passes the test, and so does 0.
                        if (vall64 < 32768 && vall64 > -32768)
                        {

                            Int16 val16 = Convert.ToInt16(Hyste_txt.Text);
                            // Example: -1 gives "FFFF", already four digits, so no padding is
                            // added and the split gives " FF FF".
                            String data = val16.ToString("X");

                            if (data.Length == 3)
                            {
                                data = "0" + data;
                            }
                            else if (data.Length == 2)
                            {
                                data = "00" + data;
                            }
                            else if (data.Length == 1)
                            {
                                data = "000" + data;
                            }

                            // Example: "FFFF" splits into "FF" and "FF", giving " FF FF".
                            String DataDecimal1 = data.Substring(0, 2);
                            String DataDecimal2 = data.Substring(2);
                            DataDecimal2 = " " + DataDecimal2;
                            DataDecimal = " " + DataDecimal1 + DataDecimal2;


                            move_commandMB = Build_MODBUS_Frame(FC06, AO_setHysteresis, DataDecimal);                   //Build a FC06 Modbus frame.
                            try
                            {


                                timer1.Enabled = false;								//Stop scheduled readings while setting values.
                                serialPort1.Write(move_commandMB, 0, 8);


                                // Echo skip for 1-wire mode; a missing end byte means a 3 s
                                // timeout and one error from the inner catch.
                                if (OW_flag == onewire_flag.flag_1_wire)
                                {
                                    while (serialPort1.ReadByte() != move_commandMB[7]) ;		//Skip the echo for the OW version, as the write with RTS toggling mucks with the read buffer.

                                }

                                // Each ReadByte waits up to 3 s, so a reply that is cut short ends
                                // in the inner catch.
                                for (i = 0; i < 8; i++)
                                {
                                    WriteRegMovCheck[i] = (ushort)serialPort1.ReadByte();
                                }

                                serialPort1.DiscardOutBuffer();
                                serialPort1.DiscardInBuffer();


                                Thread.Sleep(70);                                   //Wait and compare both registers.

                                // Read-back request for the register just written.
                                move_commandMB = Build_MODBUS_Frame(FC03, AO_setHysteresis, One);                      //Build a FC03 Modbus frame to read back the value.


                                serialPort1.Write(move_commandMB, 0, 8);

                                if (OW_flag == onewire_flag.flag_1_wire)
                                {

                                    while (serialPort1.ReadByte() != move_commandMB[7]) ;		//Skip the echo for the OW version, as the write with RTS toggling mucks with the read buffer.

                                }
                                // The value bytes of the FC03 reply are at indices 3 and 4.
                                for (i = 0; i < 7; i++)
                                {
                                    WriteRegParCheck[i] = (ushort)serialPort1.ReadByte();
                                }



                                // Example: for -1 both sides must hold 0xFF, 0xFF.
                                if ((WriteRegMovCheck[4] == WriteRegParCheck[3]) & (WriteRegMovCheck[5] == WriteRegParCheck[4]))
                                {
                                    Hyste_txt.BackColor = System.Drawing.Color.White;
                                }
                                else
                                {
                                    errorcount++;
                                }

                            }

                            catch
                            {
                                errorcount++;
                            }

                        }
                        else
                        {
                            // The entry is refused before timer1 is touched.
                            errorcount++;
                            MessageBox.Show(MsgW04);
                        }


                    }





                }

            }

            catch
            {
                // Outer catch, with the same reporting as the other setters.
                if (button1WasClicked == false)
                {
                    MessageBox.Show(MsgW03);

                }

                else if (button1WasClicked == true)
                {

                    DeviceInfo_conn.BackColor = System.Drawing.Color.White;
                    Soft_info.BackColor = System.Drawing.Color.White;
                    updted_DeviceInfo.BackColor = System.Drawing.Color.White;
                    updted_SoftInfo.BackColor = System.Drawing.Color.White;

                    DeviceInfo_conn.Text = "?";
                    Soft_info.Text = "?";
                    updted_DeviceInfo.Text = "?";
                    updted_SoftInfo.Text = "?";

                    MessageBox.Show(MsgE01);
                }
                errorcount++;
            }



        }



        /// <summary>
        /// Takes a whole number from highWar_txt, writes it to AO_setHiWarningIntTemp with FC06 and
        /// confirms it with FC03; highWar_txt turns white on a match, and every failure adds one to
        /// errorcount.
        /// </summary>
        private void Set_High_Warning_Int_Temp()
        {



            try
            {

                serialPort1.DiscardOutBuffer();
                serialPort1.DiscardInBuffer();
                serialPort1.ReadTimeout = 3000;

                string DataDecimal;
                byte[] move_commandMB = new byte[8];
                ushort[] WriteRegMovCheck = new ushort[10];
                ushort[] WriteRegParCheck = new ushort[10];
                int i = 0;

                Array.Clear(WriteRegMovCheck, 0, 10);

                if (string.IsNullOrEmpty(textBox1.Text) && textBox1.Enabled)
                {
                    errorcount++;
                    MessageBox.Show(Msg01);
                }
                else
                {

                    //Pad a single-digit ID to two digits.
                    if (OW_flag == onewire_flag.flag_2_wire)
                    {
                        if (deviceID.Length == 1)
                        {
                            deviceID = "0" + deviceID;
                        }
                    }
                    // An empty enabled highWar_txt gives Msg05, while an empty disabled one throws
                    // in Convert.ToInt64 and reaches the outer catch.
                    if (string.IsNullOrEmpty(highWar_txt.Text) && highWar_txt.Enabled)
                    {
                        errorcount++;
                        MessageBox.Show(Msg05);


                    }
                    else
                    {
                        // Values beyond the Int64 range throw an OverflowException here and go to
                        // the outer catch.
                        Int64 vall64 = Convert.ToInt64(highWar_txt.Text);

                        if (vall64 < 32768 && vall64 > -32768)
                        {

                            Int16 val16 = Convert.ToInt16(highWar_txt.Text);
                            // Example: 4096 gives "1000", already four digits, so it is split into
                            // " 10 00".
                            String data = val16.ToString("X");

                            if (data.Length == 3)
                            {
                                data = "0" + data;
                            }
                            else if (data.Length == 2)
                            {
                                data = "00" + data;
                            }
                            else if (data.Length == 1)
                            {
                                data = "000" + data;
                            }

                            String DataDecimal1 = data.Substring(0, 2);
                            String DataDecimal2 = data.Substring(2);
                            DataDecimal2 = " " + DataDecimal2;
                            DataDecimal = " " + DataDecimal1 + DataDecimal2;

                            // The spaced byte pair goes into the FC06 frame for the high warning
                            // register.
                            move_commandMB = Build_MODBUS_Frame(FC06, AO_setHiWarningIntTemp, DataDecimal);                   //Build a FC06 Modbus frame.
                            try
                            {


                                timer1.Enabled = false;								//Stop scheduled readings while setting values.
                                serialPort1.Write(move_commandMB, 0, 8);


                                // In 1-wire mode the sent bytes are read back first and dropped up
                                // to the last frame byte.
                                if (OW_flag == onewire_flag.flag_1_wire)
                                {
                                    while (serialPort1.ReadByte() != move_commandMB[7]) ;		//Skip the echo for the OW version, as the write with RTS toggling mucks with the read buffer.

                                }

                                // The 8-byte FC06 reply; [4] and [5] are kept for the comparison.
                                for (i = 0; i < 8; i++)
                                {
                                    WriteRegMovCheck[i] = (ushort)serialPort1.ReadByte();
                                }

                                serialPort1.DiscardOutBuffer();
                                serialPort1.DiscardInBuffer();


                                Thread.Sleep(70);                                   //Wait and compare both registers.

                                // Same register address, now as an FC03 read.
                                move_commandMB = Build_MODBUS_Frame(FC03, AO_setHiWarningIntTemp, One);                      //Build a FC03 Modbus frame to read back the value.


                                serialPort1.Write(move_commandMB, 0, 8);

                                if (OW_flag == onewire_flag.flag_1_wire)
                                {

                                    while (serialPort1.ReadByte() != move_commandMB[7]) ;		//Skip the echo for the OW version, as the write with RTS toggling mucks with the read buffer.

                                }
                                // The 7-byte FC03 reply; [3] and [4] hold the value.
                                for (i = 0; i < 7; i++)
                                {
                                    WriteRegParCheck[i] = (ushort)serialPort1.ReadByte();
                                }



                                // Example: for 4096 both sides must hold 0x10, 0x00.
                                if ((WriteRegMovCheck[4] == WriteRegParCheck[3]) & (WriteRegMovCheck[5] == WriteRegParCheck[4]))
                                {
                                    highWar_txt.BackColor = System.Drawing.Color.White;
                                }
                                else
                                {
                                    errorcount++;
                                }

                            }

                            catch
                            {
                                errorcount++;
                            }

                        }
                        else
                        {
                            // Out of range: MsgW04 and one error, with no frame sent.
                            errorcount++;
                            MessageBox.Show(MsgW04);
                        }


                    }





                }

            }

            catch
            {
                // Outer catch, as in the other setters.
                if (button1WasClicked == false)
                {
                    MessageBox.Show(MsgW03);

                }

                else if (button1WasClicked == true)
                {

                    DeviceInfo_conn.BackColor = System.Drawing.Color.White;
                    Soft_info.BackColor = System.Drawing.Color.White;
                    updted_DeviceInfo.BackColor = System.Drawing.Color.White;
                    updted_SoftInfo.BackColor = System.Drawing.Color.White;

                    DeviceInfo_conn.Text = "?";
                    Soft_info.Text = "?";
                    updted_DeviceInfo.Text = "?";
                    updted_SoftInfo.Text = "?";

                    MessageBox.Show(MsgE01);
                }
                errorcount++;
            }



        }



        /// <summary>
        /// Takes a whole number from lowWar_txt, writes it to AO_setLoWarningIntTemp with FC06 and
        /// reads it back with FC03; lowWar_txt turns white only when the read-back matches.
        /// </summary>
        private void Set_Low_Warning_Int_Temp()
        {



            try
            {

                serialPort1.DiscardOutBuffer();
                serialPort1.DiscardInBuffer();
                serialPort1.ReadTimeout = 3000;

                string DataDecimal;
                byte[] move_commandMB = new byte[8];

                ushort[] WriteRegMovCheck = new ushort[10];
                ushort[] WriteRegParCheck = new ushort[10];
                int i = 0;



                if (string.IsNullOrEmpty(textBox1.Text) && textBox1.Enabled)
                {
                    errorcount++;
                    MessageBox.Show(Msg01);
                }
                else
                {

                    //Pad a single-digit ID to two digits.
                    if (OW_flag == onewire_flag.flag_2_wire)
                    {
                        if (deviceID.Length == 1)
                        {
                            deviceID = "0" + deviceID;
                        }
                    }
                    // An empty enabled lowWar_txt stops the method with Msg05 and one error.
                    if (string.IsNullOrEmpty(lowWar_txt.Text) && lowWar_txt.Enabled)
                    {
                        errorcount++;
                        MessageBox.Show(Msg05);


                    }
                    else
                    {
                        // Non-numeric text throws here and goes to the outer catch, not to MsgW04.
                        Int64 vall64 = Convert.ToInt64(lowWar_txt.Text);

                        if (vall64 < 32768 && vall64 > -32768)
                        {

                            Int16 val16 = Convert.ToInt16(lowWar_txt.Text);
                            // Example: -300 gives "FED4", the 16-bit two's complement, so no
                            // padding is added and the split gives " FE D4".
                            String data = val16.ToString("X");

                            if (data.Length == 3)
                            {
                                data = "0" + data;
                            }
                            else if (data.Length == 2)
                            {
                                data = "00" + data;
                            }
                            else if (data.Length == 1)
                            {
                                data = "000" + data;
                            }

                            // "FED4" gives "FE" as the high byte and "D4" as the low byte.
                            String DataDecimal1 = data.Substring(0, 2);
                            String DataDecimal2 = data.Substring(2);
                            DataDecimal2 = " " + DataDecimal2;
                            DataDecimal = " " + DataDecimal1 + DataDecimal2;


                            move_commandMB = Build_MODBUS_Frame(FC06, AO_setLoWarningIntTemp, DataDecimal);                   //Build a FC06 Modbus frame.
                            try
                            {


                                timer1.Enabled = false;								//Stop scheduled readings while setting values.
                                // timer1 is already stopped, so this frame and its reply have the
                                // port to themselves.
                                serialPort1.Write(move_commandMB, 0, 8);


                                if (OW_flag == onewire_flag.flag_1_wire)
                                {
                                    while (serialPort1.ReadByte() != move_commandMB[7]) ;		//Skip the echo for the OW version, as the write with RTS toggling mucks with the read buffer.

                                }

                                // Keeps the 8-byte FC06 reply for the comparison.
                                for (i = 0; i < 8; i++)
                                {
                                    WriteRegMovCheck[i] = (ushort)serialPort1.ReadByte();
                                }

                                serialPort1.DiscardOutBuffer();
                                serialPort1.DiscardInBuffer();


                                Thread.Sleep(70);                                   //Wait and compare both registers.

                                // Read-back request for the low warning register.
                                move_commandMB = Build_MODBUS_Frame(FC03, AO_setLoWarningIntTemp, One);                      //Build a FC03 Modbus frame to read back the value.


                                serialPort1.Write(move_commandMB, 0, 8);

                                if (OW_flag == onewire_flag.flag_1_wire)
                                {

                                    while (serialPort1.ReadByte() != move_commandMB[7]) ;		//Skip the echo for the OW version, as the write with RTS toggling mucks with the read buffer.

                                }
                                // The FC03 value bytes arrive at indices 3 and 4.
                                for (i = 0; i < 7; i++)
                                {
                                    WriteRegParCheck[i] = (ushort)serialPort1.ReadByte();
                                }



                                // Example: for -300 both sides must hold 0xFE, 0xD4.
                                if ((WriteRegMovCheck[4] == WriteRegParCheck[3]) & (WriteRegMovCheck[5] == WriteRegParCheck[4]))
                                {
                                    lowWar_txt.BackColor = System.Drawing.Color.White;
                                }
                                else
                                {
                                    errorcount++;
                                }

                            }

                            catch
                            {
                                errorcount++;
                            }

                        }
                        else
                        {
                            // Out of range: MsgW04, one error, and nothing is sent.
                            errorcount++;
                            MessageBox.Show(MsgW04);
                        }


                    }





                }

            }

            catch
            {
                // The outer catch shows MsgW03, or resets the info labels and shows MsgE01 when
                // button1WasClicked is set, and then counts one error.
                if (button1WasClicked == false)
                {
                    MessageBox.Show(MsgW03);

                }

                else if (button1WasClicked == true)
                {

                    DeviceInfo_conn.BackColor = System.Drawing.Color.White;
                    Soft_info.BackColor = System.Drawing.Color.White;
                    updted_DeviceInfo.BackColor = System.Drawing.Color.White;
                    updted_SoftInfo.BackColor = System.Drawing.Color.White;

                    DeviceInfo_conn.Text = "?";
                    Soft_info.Text = "?";
                    updted_DeviceInfo.Text = "?";
                    updted_SoftInfo.Text = "?";

                    MessageBox.Show(MsgE01);
                }
                errorcount++;
            }



        }

    }





}
