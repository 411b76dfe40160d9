/*
 * Turns Intel HEX text lines into byte tables, and probes the serial link to decide whether the
 * attached device answers as a 1-wire or a MODBUS interface. read() strips the colons from the
 * lines in filelines, cuts each line into two-character pairs and stores each pair in arrayByte
 * and its converted value in final_hex, using StringToByteFastest for the conversion.
 * validate_interface and New_validate_interface both send the one-byte probe 0xAB, compare the
 * echo against OW_flag and leave their result in OW_validate and MOD_validate.
 * New_validate_interface also reads the device version text with a MODBUS FC04 request and decides
 * from its content, or from the bytes received before a timeout. It updates the form controls
 * through Invoke and BeginInvoke.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;
using System.Text;
using System.Diagnostics.Eventing.Reader;

namespace ValteRo
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// read array elements from the iHex file
        /// </summary>
        private Boolean read()
        {
            // The result is false only when the first three entries of filelines are all null, and
            // true whenever processing runs.
            Boolean a=false;
            
            
            if (filelines[0] == null && filelines[1] == null && filelines[2] == null)
            {
                a = false;
            }
            else
            {
                
                // i and m are form fields, not locals, so they keep their final values
                // (filelines.Length) after the loops. Removing ':' leaves only hex digits, so the
                // pairing below starts at the first digit of each record.
                for (i = 0; i < filelines.Length; i++)
                {
                    filelines[i] = filelines[i].Replace(":", string.Empty);
                    
                }

                for (m = 0; m < filelines.Length; m++)
                {
                    // j is the column index within arrayByte and final_hex for row m, so it
                    // restarts at 0 for each line.
                    j = 0;
                    k = filelines[m].Length;

                    // Grouping by index / 2 puts characters 0 and 1 in group 0, 2 and 3 in group
                    // 1, and so on, so "10010000" yields "10", "01", "00", "00". A line of odd
                    // length leaves a last group of one character.
                    foreach (var str in filelines[m]
                         .Select((c, index) => new { c, index })          // Create string with chars and indices.
                         .GroupBy(x => x.index / 2)                       // Group by "char" pairs.
                         .Select(group => group.Select(elem => elem.c))   // Select chars of the group.
                         .Select(chars => new string(chars.ToArray())))   // Convert chars to string.
                    {
                        // arrayByte keeps the text of each pair and final_hex the byte value at
                        // the same [m, j] position, so the two tables stay aligned column for
                        // column.
                        arrayByte[m, j] = str;
                        if (arrayByte[m, j] == null)
                            arrayByte[m, j] = " ";

                        // A two-character pair makes the loop in StringToByteFastest run exactly
                        // once, so the returned byte is the value of that pair.
                        hex_value = StringToByteFastest(arrayByte[m, j]);

                        final_hex[m, j] = hex_value;

                        j++;

                    }
                }

                // The result is true even when some lines are empty, because an empty line just
                // yields no columns.
                a = true;
            }

            return a;

        }


        /// <summary>
        /// Converts space-separated two-digit hex tokens and returns the byte for the last token
        /// read. It expects each token to have at least two characters, digits or uppercase A to F.
        /// </summary>
        public static byte StringToByteFastest(string hex)
        {
            byte digit = 0;
            char[] ch = new char[50];
            char[] ch2 = new char[50];

            string ch1;

            uint[] digit1 = new uint[2];
            uint[] digit2 = new uint[2];

            int i = 0; int x = 0;

            // Tokens are expected every three characters, two digits and a space. For "1F 2A", i =
            // 0 reads "1F" and i = 3 reads "2A", and the result is 0x2A = 42.
            for (i = 0; i < hex.Length; i += 3)
            {


                // Taking the text from i up to the next space isolates the current token.
                ch1 = hex.Substring(i).Split(' ').First<string>();

                digit1[0] = Convert.ToUInt32(ch1.ToCharArray()[0]);
                digit1[1] = Convert.ToUInt32(ch1.ToCharArray()[1]);

                for (int j = 0; j < 2; j++)
                {
                    // Character codes 65 to 70 ('A' to 'F') map to 10 to 15, and codes 48 to 57
                    // ('0' to '9') map to 0 to 9. These are the only two ranges converted.
                    if (digit1[j] <= 70 && digit1[j] >= 65)
                    {
                        digit2[j] = digit1[j] - 55;

                    }
                    else if (digit1[j] <= 57 && digit1[j] >= 48)
                    {
                        digit2[j] = digit1[j] - 48;
                    }
                }

                // High nibble times 16 plus low nibble. For "3F": '3' = 51 becomes 3, 'F' = 70
                // becomes 15, and 3 * 16 + 15 = 63. The largest case, 15 * 16 + 15 = 255, still
                // fits in a byte.
                digit = Convert.ToByte(digit2[0] * 16 + digit2[1]);

                x++;
            }

            return digit;

        }



        /// <summary>
        /// Function validaing the intergace for brivenor devices
        /// </summary>
        private void validate_interface()
        {
            // Both flags start at 0 on every call. Setting one of them to 1 is the only success
            // result the method produces.
            OW_validate = 0;
            MOD_validate = 0;
            // The device is expected to echo this single probe byte on a 1-wire link.
            byte[] send_data_inv = new byte[1] { 0xAB };

            UInt16[] INV_buffer = new UInt16[1];

            try
            {
                // An already open port is reused as it is. Only a closed port is opened, with
                // whatever PortName it already has.
                if (!serialPort1.IsOpen)
                {
                    serialPort1.Open();
                }

                // Stale bytes are discarded so that an old byte in the input buffer cannot be
                // taken as the echo.
                serialPort1.DiscardOutBuffer();
                serialPort1.DiscardInBuffer();

                // If no byte arrives within 2000 ms, ReadByte throws, and control passes to the
                // catch block with INV_buffer[0] still 0.
                serialPort1.ReadTimeout = 2000;

                serialPort1.Write(send_data_inv, 0, 1);

                INV_buffer[0] = (UInt16)serialPort1.ReadByte();

                

                // An echo counts only when OW_flag selects 1-wire. A matching echo with the 2-wire
                // setting also ends up in the else branch.
                if (INV_buffer[0] == send_data_inv[0] && OW_flag == onewire_flag.flag_1_wire)
                {

                    OW_validate = 1;

                }
                else
                {
                    // Any other received byte closes the port, resets the four info controls to
                    // white and "?", and shows MsgW12.
                    serialPort1.Close();
                    DeviceInfo_conn.BackColor = System.Drawing.Color.White;
                    Soft_info.BackColor = System.Drawing.Color.White;
                    this.updted_DeviceInfo.BackColor = System.Drawing.Color.White;
                    this.updted_SoftInfo.BackColor = System.Drawing.Color.White;
                    DeviceInfo_conn.Text = "?";
                    Soft_info.Text = "?";
                    this.updted_DeviceInfo.Text = "?";
                    this.updted_SoftInfo.Text = "?";

                    MessageBox.Show(MsgW12);
                }

            }
            catch
            {
                // INV_buffer[0] is still 0 here when Open, Write or ReadByte threw before a byte
                // was stored. With the 2-wire setting, this silence is the expected path.
                if (INV_buffer[0] == 0 && OW_flag == onewire_flag.flag_2_wire)
                {
                    // An enabled but empty address box is refused with Msg01.
                    if (System.String.IsNullOrEmpty(textBox1.Text) && textBox1.Enabled == true)
                    {
                        serialPort1.Close();
                        DeviceInfo_conn.BackColor = System.Drawing.Color.White;
                        Soft_info.BackColor = System.Drawing.Color.White;
                        this.updted_DeviceInfo.BackColor = System.Drawing.Color.White;
                        this.updted_SoftInfo.BackColor = System.Drawing.Color.White;
                        DeviceInfo_conn.Text = "?";
                        Soft_info.Text = "?";
                        this.updted_DeviceInfo.Text = "?";
                        this.updted_SoftInfo.Text = "?";

                        MessageBox.Show(Msg01);
                    }
                    else
                    {
                        // MOD_validate is set from the missing echo and the address box alone,
                        // without any MODBUS exchange.
                        MOD_validate = 1;

                    }
                }
                else if(INV_buffer[0] == 0 && OW_flag == onewire_flag.flag_1_wire){
                    // With the 1-wire setting, a missing echo is reported as an unavailable port.
                    // The status timer is stopped.
                    serialPort1.Close();
                    DeviceInfo_conn.Text = "COM Port is Not Available";
                    DeviceInfo_conn.BackColor = System.Drawing.Color.MistyRose;
                    timer1.Enabled = false;
                    Soft_info.BackColor = System.Drawing.Color.White;
                    this.updted_DeviceInfo.BackColor = System.Drawing.Color.White;
                    this.updted_SoftInfo.BackColor = System.Drawing.Color.White;
                    Soft_info.Text = "?";
                    this.updted_DeviceInfo.Text = "?";
                    this.updted_SoftInfo.Text = "?";
                }
                else if (INV_buffer[0] == 0 && OW_flag == onewire_flag.flag_2_wire)
                {
                    DeviceInfo_conn.Text = "COM Port is Not Available";
                    DeviceInfo_conn.BackColor = System.Drawing.Color.MistyRose;
                    this.updted_DeviceInfo.BackColor = System.Drawing.Color.White;
                    this.updted_SoftInfo.BackColor = System.Drawing.Color.White;
                    this.updted_DeviceInfo.BackColor = System.Drawing.Color.White;
                    this.updted_SoftInfo.BackColor = System.Drawing.Color.White;
                    timer1.Enabled = false;
                    DeviceInfo_conn.Text = "?";
                    Soft_info.Text = "?";
                    this.updted_DeviceInfo.Text = "?";
                    this.updted_SoftInfo.Text = "?";
                }
                else
                {
                    // Reached when a nonzero byte arrived before the exception, or when OW_flag
                    // holds neither setting.
                    this.updted_DeviceInfo.BackColor = System.Drawing.Color.White;
                    this.updted_SoftInfo.BackColor = System.Drawing.Color.White;
                    DeviceInfo_conn.BackColor = System.Drawing.Color.White;
                    Soft_info.BackColor = System.Drawing.Color.White;
                    serialPort1.Close();
                    DeviceInfo_conn.Text = "?";
                    Soft_info.Text = "?";
                    
                    this.updted_DeviceInfo.Text = "?";
                    this.updted_SoftInfo.Text = "?";
                    MessageBox.Show(MsgW12);
                }
                
            }
            

        }

        /// <summary>
        /// New Function validaing the intergace for brivenor devices
        /// </summary>
        private void New_validate_interface()
        {
            // Invoke runs the read on the control's thread and waits for it, so PortIndex is set
            // before it is used below. The UI updates later in this method are queued with
            // BeginInvoke for the same reason.
            int PortIndex = 0;
            comboBox1.Invoke(new Action(delegate ()
            {
                PortIndex = comboBox1.SelectedIndex;

            })
            );

            // The request is 8 bytes long. The receive arrays have 100 slots, more than the 65 the
            // read loops can fill.
            byte[] MODBUS_sent = new byte[8];
            UInt16[] MODBUS_received_array = new UInt16[100];
            Byte[] MODBUS_byte_array = new Byte[100];
            int bcount;

            OW_validate = 0;
            MOD_validate = 0;
            byte[] send_data_inv = new byte[1] { 0xAB };

            byte[] send_array = new byte[8];

            UInt16[] INV_buffer = new UInt16[1];

            try
            {
                if (!serialPort1.IsOpen)
                {
                    // The port name comes from CP_Name at the selected combo box index, and is
                    // applied only when the port is closed.
                    serialPort1.PortName = CP_Name[PortIndex];
                    serialPort1.Open();

                }

                serialPort1.DiscardOutBuffer();
                serialPort1.DiscardInBuffer();

                serialPort1.ReadTimeout = 2000;

                serialPort1.Write(send_data_inv, 0, 1);

                INV_buffer[0] = (UInt16)serialPort1.ReadByte();

                

                // A matching echo with the 2-wire setting does not stop here. It falls through to
                // the address-box tests and the MODBUS read.
                if (INV_buffer[0] == send_data_inv[0] && OW_flag == onewire_flag.flag_1_wire)
                {

                    OW_validate = 1;

                }
                else if (System.String.IsNullOrEmpty(textBox1.Text) && textBox1.Enabled == false)
                {

                    // The port is closed on the calling thread, while the control reset and MsgW12
                    // are queued to the UI thread.
                    serialPort1.Close();
                    this.BeginInvoke((MethodInvoker)delegate ()
                    {

                        DeviceInfo_conn.BackColor = System.Drawing.Color.White;
                        Soft_info.BackColor = System.Drawing.Color.White;
                        this.updted_DeviceInfo.BackColor = System.Drawing.Color.White;
                        this.updted_SoftInfo.BackColor = System.Drawing.Color.White;
                        DeviceInfo_conn.Text = "?";
                        Soft_info.Text = "?";
                        this.updted_DeviceInfo.Text = "?";
                        this.updted_SoftInfo.Text = "?";

                        MessageBox.Show(MsgW12);

                    })

                ;
                }
                else if (System.String.IsNullOrEmpty(textBox1.Text) && textBox1.Enabled == true)
                {
                    // The controls in this branch are updated directly, not through BeginInvoke.
                    DeviceInfo_conn.BackColor = System.Drawing.Color.White;
                    Soft_info.BackColor = System.Drawing.Color.White;
                    this.updted_DeviceInfo.BackColor = System.Drawing.Color.White;
                    this.updted_SoftInfo.BackColor = System.Drawing.Color.White;
                    DeviceInfo_conn.Text = "?";
                    Soft_info.Text = "?";
                    this.updted_DeviceInfo.Text = "?";
                    this.updted_SoftInfo.Text = "?";

                    MessageBox.Show(Msg01);
                }
                else
                {
                    // The box text is read as hex and re-formatted in uppercase, with a leading
                    // zero added for one-digit values. For example, "a" gives 10, then "A", then
                    // "0A". Text that is not hex throws here, and the outer catch takes over.
                    deviceIDhex = int.Parse(textBox1.Text, System.Globalization.NumberStyles.HexNumber);
                    deviceID = deviceIDhex.ToString("X");
                    if (deviceIDhex >= 0 & deviceIDhex < 256 & deviceID.Length == 1)
                    {
                        deviceID = "0" + deviceID;
                    }

                    /***********************************************************************/
                    product_verion = "";
                    
                    try
                    {
                        serialPort1.DiscardOutBuffer();
                        serialPort1.DiscardInBuffer();

                        serialPort1.ReadTimeout = 2000;

                        // Write sends exactly 8 bytes, so the frame from Build_MODBUS_Frame is
                        // sent only up to that length.
                        send_array = Build_MODBUS_Frame(FC04, AI_DevVersionString, Thirty_Two);

                        serialPort1.Write(send_array, 0, 8);

                        // The slot tests made after this read (0 to 3, and 7 to 10) all fall
                        // within the 20 cleared slots.
                        Array.Clear(MODBUS_received_array, 0, 20);

                        //'Read the data until "$" is detected (end of string) + 3 bytes (address, CMD and byte count at the begining!

                        for (bcount = 0; bcount < 65; bcount++)
                        {
                            // A timeout partway through the reply throws to the catch below, with
                            // the bytes received so far left in the array for it to classify.
                            MODBUS_received_array[bcount] = (UInt16)serialPort1.ReadByte();
                            MODBUS_byte_array[bcount] = Convert.ToByte(MODBUS_received_array[bcount]);

                            if (MODBUS_received_array[bcount] == 0x24)
                            {
                                break;

                            }
                        }

                        // A fixed 55 bytes are decoded from offset 3 (slots 3 to 57), wherever the
                        // '$' was found. Unfilled slots are zero and decode as NUL characters.
                        product_verion = System.Text.Encoding.ASCII.GetString(MODBUS_byte_array,3,55);

                        // A reply whose text contains "BHTC", but not the wrong-interface marker
                        // "xBHTC", marks the link as MODBUS.
                        if (product_verion.Contains("BHTC") && !product_verion.Contains("xBHTC"))
                        {
                                MOD_validate = 1;

                        }else if (product_verion.Contains("xBHTC")) {
                            // A wrong-interface reply queues the control reset. MsgW12 is shown on
                            // the calling thread, not inside the queued block.
                            OW_validate = 0;
                            this.BeginInvoke((MethodInvoker)delegate ()
                            {

                                DeviceInfo_conn.BackColor = System.Drawing.Color.White;
                                Soft_info.BackColor = System.Drawing.Color.White;
                                this.updted_DeviceInfo.BackColor = System.Drawing.Color.White;
                                this.updted_SoftInfo.BackColor = System.Drawing.Color.White;
                                DeviceInfo_conn.Text = "?";
                                Soft_info.Text = "?";
                                this.updted_DeviceInfo.Text = "?";
                                this.updted_SoftInfo.Text = "?";
                            })

                            ;
                            MessageBox.Show(MsgW12);
                        }
                        else if (MODBUS_received_array[0] == 0 && MODBUS_received_array[1] == 0 && MODBUS_received_array[2] == 0 && MODBUS_received_array[3] == 0)
                        {
                            // Zero in slots 0 to 3 means no usable reply arrived. The queued block
                            // sets new_valid_NoCOM, shows MsgE01, and then turns DeviceInfo_conn
                            // MistyRose over the white set just before.
                            this.BeginInvoke((MethodInvoker)delegate ()
                            {

                                DeviceInfo_conn.BackColor = System.Drawing.Color.White;
                                Soft_info.BackColor = System.Drawing.Color.White;
                                this.updted_DeviceInfo.BackColor = System.Drawing.Color.White;
                                this.updted_SoftInfo.BackColor = System.Drawing.Color.White;
                                DeviceInfo_conn.Text = "?";
                                Soft_info.Text = "?";
                                this.updted_DeviceInfo.Text = "?";
                                this.updted_SoftInfo.Text = "?";



                                new_valid_NoCOM = true;

                                MessageBox.Show(MsgE01);
                                DeviceInfo_conn.BackColor = System.Drawing.Color.MistyRose;
                                Soft_info.Visible = false;
                                timer1.Enabled = false;

                            })
                            ;


                            // The port is closed here on the calling thread, independent of when
                            // the queued block runs.
                            serialPort1.Close();
                        }

                        // Only a validated MODBUS reply is shown, so a reset queued above stays.
                        // The '$' terminator is removed before display.
                        if (MOD_validate == 1)
                        this.BeginInvoke((MethodInvoker)delegate ()
                        {
                            DeviceInfo_conn.Text = product_verion.Replace("$", "");
                            
                            DeviceInfo_conn.BackColor = System.Drawing.Color.LawnGreen;
                        
                        }

                            );
                        
                    }
                    catch
                    {
                        // Nonzero slots 1 and 7 with zero in slots 8 to 10 match a reply that
                        // stopped after eight bytes. This is treated as the wrong interface.
                        if (MODBUS_received_array[1] != 0 && MODBUS_received_array[7] != 0 && MODBUS_received_array[8] == 0 && MODBUS_received_array[9] == 0 && MODBUS_received_array[10] == 0)
                        {
                            serialPort1.Close();
                            OW_validate = 0;
                            MOD_validate = 0;
                            this.BeginInvoke((MethodInvoker)delegate ()

                            {
                                DeviceInfo_conn.BackColor = System.Drawing.Color.White;
                                Soft_info.BackColor = System.Drawing.Color.White;
                                this.updted_DeviceInfo.BackColor = System.Drawing.Color.White;
                                this.updted_SoftInfo.BackColor = System.Drawing.Color.White;
                                DeviceInfo_conn.Text = "?";
                                Soft_info.Text = "?";
                                this.updted_DeviceInfo.Text = "?";
                                this.updted_SoftInfo.Text = "?";

                            })

                        ;
                            MessageBox.Show(MsgW12);
                        }
                        else if (MODBUS_received_array[0] != 0 && MODBUS_received_array[1] == 0)
                        {
                            // A nonzero first byte followed by a zero second byte is accepted as a
                            // MODBUS answer.
                            MOD_validate = 1;
                        }
                        else if (MODBUS_received_array[1] == 0)
                        {
                            // With both the first and second bytes zero, the controls are reset
                            // directly and MsgE01 is shown. Any other partial reply matches none
                            // of these branches and leaves both flags at 0 with no message.
                            MOD_validate = 0;
                            serialPort1.Close();

                            this.updted_DeviceInfo.BackColor = System.Drawing.Color.White;
                            this.updted_SoftInfo.BackColor = System.Drawing.Color.White;
                            DeviceInfo_conn.BackColor = System.Drawing.Color.White;
                            Soft_info.BackColor = System.Drawing.Color.White;
                            DeviceInfo_conn.Text = "?";
                            Soft_info.Text = "?";
                            this.updted_DeviceInfo.Text = "?";
                            this.updted_SoftInfo.Text = "?";



                            MessageBox.Show(MsgE01);
                        }


                    }

                    /***********************************************************************/
                }

            }
            catch
            {
                // INV_buffer[0] is 0 when the exception came before any probe byte was stored, or
                // when the device sent 0 and the address parse then failed.
                if (INV_buffer[0] == 0 && OW_flag == onewire_flag.flag_2_wire)
                {
                    // An address that is not hex is refused like an empty one.
                    if ((System.String.IsNullOrEmpty(textBox1.Text) && textBox1.Enabled == true) || !int.TryParse(textBox1.Text, System.Globalization.NumberStyles.HexNumber, null, out deviceIDhex))
                    {
                        // TryParse fails on an empty string, so an empty box ends up here whether
                        // or not it is enabled.
                        serialPort1.Close();
                        DeviceInfo_conn.BackColor = System.Drawing.Color.White;
                        Soft_info.BackColor = System.Drawing.Color.White;
                        this.updted_DeviceInfo.BackColor = System.Drawing.Color.White;
                        this.updted_SoftInfo.BackColor = System.Drawing.Color.White;
                        DeviceInfo_conn.Text = "?";
                        Soft_info.Text = "?";
                        this.updted_DeviceInfo.Text = "?";
                        this.updted_SoftInfo.Text = "?";

                        MessageBox.Show(Msg01);

                    }
                    else
                    {

                        // On an unanswered probe with OW_flag 0, the same FC04 read is tried once
                        // more with the address parsed above.
                        deviceID = deviceIDhex.ToString("X");
                        if (deviceIDhex >= 0 & deviceIDhex < 256 & deviceID.Length == 1)
                        {
                            deviceID = "0" + deviceID;
                        }

                        /***********************************************************************/
                        product_verion = "";
                        try
                        {
                            System.Threading.Thread.Sleep(100);

                            // If the port never opened, DiscardOutBuffer throws. The catch then
                            // finds slot 0 still zero and reports MsgE01.
                            serialPort1.DiscardOutBuffer();
                            serialPort1.DiscardInBuffer();

                            serialPort1.ReadTimeout = 2000;

                            send_array = Build_MODBUS_Frame(FC04, AI_DevVersionString, Thirty_Two);

                            serialPort1.Write(send_array, 0, 8);

                            Array.Clear(MODBUS_received_array, 0, 20);

                            //'Read the data until "$" is detected (end of string) + 3 bytes (address, CMD and byte count at the begining!

                            for (bcount = 0; bcount < 65; bcount++)
                            {
                                MODBUS_received_array[bcount] = (UInt16)serialPort1.ReadByte();
                                MODBUS_byte_array[bcount] = Convert.ToByte(MODBUS_received_array[bcount]);

                                if (MODBUS_received_array[bcount] == 0x24)
                                {
                                    break;

                                }
                            }


                            product_verion = System.Text.Encoding.ASCII.GetString(MODBUS_byte_array,3,55);

                            // A match here only sets MOD_validate. Unlike the first pass, this
                            // retry never writes the version text to DeviceInfo_conn.
                            if (product_verion.Contains("BHTC") && !product_verion.Contains("xBHTC"))
                            {
                                        MOD_validate = 1;

                            }else if (product_verion.Contains("xBHTC") && OW_flag == onewire_flag.flag_2_wire && textBox1.Enabled == true) {
                                // In this branch OW_flag is already the 2-wire setting, so the
                                // enabled address box is the effective extra condition. The port
                                // is closed inside the queued block here.
                                OW_validate = 0;

                                this.BeginInvoke((MethodInvoker)delegate ()
                                {

                                    DeviceInfo_conn.BackColor = System.Drawing.Color.White;
                                    Soft_info.BackColor = System.Drawing.Color.White;
                                    this.updted_DeviceInfo.BackColor = System.Drawing.Color.White;
                                    this.updted_SoftInfo.BackColor = System.Drawing.Color.White;
                                    DeviceInfo_conn.Text = "?";
                                    Soft_info.Text = "?";
                                    this.updted_DeviceInfo.Text = "?";
                                    this.updted_SoftInfo.Text = "?";

                                    serialPort1.Close();
                                    
                                })

                           ;
                                MessageBox.Show(MsgW12);
                            }
                            else if (MODBUS_received_array[0] == 0 && MODBUS_received_array[1] == 0 && MODBUS_received_array[2] == 0 && MODBUS_received_array[3] == 0)
                            {
                                // Only the Soft_info hiding and the timer stop are queued. The
                                // port close and the control reset run directly on the calling
                                // thread.
                                this.BeginInvoke((MethodInvoker)delegate ()
                                {

                                    Soft_info.Visible = false;
                                    timer1.Enabled = false;
                                })

                            ;

                                serialPort1.Close();

                                DeviceInfo_conn.BackColor = System.Drawing.Color.White;
                                Soft_info.BackColor = System.Drawing.Color.White;
                                this.updted_DeviceInfo.BackColor = System.Drawing.Color.White;
                                this.updted_SoftInfo.BackColor = System.Drawing.Color.White;
                                DeviceInfo_conn.Text = "?";
                                Soft_info.Text = "?";
                                this.updted_DeviceInfo.Text = "?";
                                this.updted_SoftInfo.Text = "?";

                                MessageBox.Show(MsgE01);
                            }
                        }
                        catch
                        {
                            // In this retry, any nonzero first byte is accepted, without the slot
                            // 1 test used in the first pass.
                            if (MODBUS_received_array[0] != 0)
                            {
                                MOD_validate = 1;
                            }
                            else if (MODBUS_received_array[0] == 0)
                            {
                                // The control reset and the timer stop are queued, while MsgE01 is
                                // shown on the calling thread.
                                MOD_validate = 0;

                                this.BeginInvoke((MethodInvoker)delegate ()
                                {
                                    DeviceInfo_conn.BackColor = System.Drawing.Color.White;
                                    Soft_info.BackColor = System.Drawing.Color.White;
                                    this.updted_DeviceInfo.BackColor = System.Drawing.Color.White;
                                    this.updted_SoftInfo.BackColor = System.Drawing.Color.White;
                                    DeviceInfo_conn.Text = "?";
                                    Soft_info.Text = "?";
                                    this.updted_DeviceInfo.Text = "?";
                                    this.updted_SoftInfo.Text = "?";



                                    timer1.Enabled = false;

                                    
                                })

                            ;
                                MessageBox.Show(MsgE01);
                            }


                        }

                        /***********************************************************************/

                    }

                }
                else if (INV_buffer[0] == 0 && OW_flag == onewire_flag.flag_1_wire)
                {
                    // With the 1-wire setting and no echo, the reset and the timer stop are queued
                    // first and MsgW02 in a second block. Blocks queued with BeginInvoke run in
                    // that order, so the message appears after the reset.
                    serialPort1.Close();
                    this.BeginInvoke((MethodInvoker)delegate ()
                    {
                        DeviceInfo_conn.BackColor = System.Drawing.Color.White;
                        Soft_info.BackColor = System.Drawing.Color.White;
                        this.updted_DeviceInfo.BackColor = System.Drawing.Color.White;
                        this.updted_SoftInfo.BackColor = System.Drawing.Color.White;
                        DeviceInfo_conn.Text = "?";
                        Soft_info.Text = "?";
                        this.updted_DeviceInfo.Text = "?";
                        this.updted_SoftInfo.Text = "?";

                        timer1.Enabled = false;
                    })
                    ;
                    this.BeginInvoke((MethodInvoker)delegate ()
                    {
                        MessageBox.Show(MsgW02);
                    })
                    ;
                    serialPort1.Close();



                }
                else if (INV_buffer[0] == 0 && OW_flag == onewire_flag.flag_2_wire)
                {
                    serialPort1.Close();


                    this.BeginInvoke((MethodInvoker)delegate ()
                    {
                        DeviceInfo_conn.BackColor = System.Drawing.Color.White;
                        Soft_info.BackColor = System.Drawing.Color.White;
                        this.updted_DeviceInfo.BackColor = System.Drawing.Color.White;
                        this.updted_SoftInfo.BackColor = System.Drawing.Color.White;
                        DeviceInfo_conn.Text = "?";
                        Soft_info.Text = "?";
                        this.updted_DeviceInfo.Text = "?";
                        this.updted_SoftInfo.Text = "?";

                        new_valid_NoCOM = true;
                        MessageBox.Show(MsgE01);
                        DeviceInfo_conn.BackColor = System.Drawing.Color.MistyRose;
                        timer1.Enabled = false;

                    })
                    ;

                }
                else
                {
                    // Reached when a nonzero probe byte arrived and a later step threw, such as
                    // int.Parse on address text that is not hex. The port close runs inside the
                    // queued block, before MsgW12.
                    this.BeginInvoke((MethodInvoker)delegate ()
                    {
                        DeviceInfo_conn.BackColor = System.Drawing.Color.White;
                        Soft_info.BackColor = System.Drawing.Color.White;
                        this.updted_DeviceInfo.BackColor = System.Drawing.Color.White;
                        this.updted_SoftInfo.BackColor = System.Drawing.Color.White;

                        serialPort1.Close();
                        DeviceInfo_conn.Text = "?";
                        Soft_info.Text = "?";
                        this.updted_DeviceInfo.Text = "?";
                        this.updted_SoftInfo.Text = "?";
                        MessageBox.Show(MsgW12);
                    })
                    ;
                }

            }


        }

    }
}
