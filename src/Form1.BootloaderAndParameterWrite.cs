/*
 * Drives a device over serialPort1 for firmware loading and parameter writes. The one-byte command
 * methods, such as COMMAND_READ_PROGTYPE or COMMAND_CHIP_ERASE, work the same way. Each sends a
 * single opcode and, in 1-wire mode, skips incoming bytes until that opcode comes back. It then
 * reads a fixed number of reply bytes and returns true only when they match fixed values; timeouts
 * and other exceptions are swallowed, so the result stays false. The firmware upgrade runs on
 * backgroundWorker1, and its completion handler reads the device version string with a frame from
 * Build_MODBUS_Frame and refreshes the info labels. The parameter code writes registers, reads
 * them back to compare, and reports failures through the shared errorcount field, while timer1 is
 * held off and later restored from the label39 text.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Management;
using Bunifu.UI.WinForms.BunifuButton;


namespace ValteRo
{
    public partial class Form1 : Form
    {



        #region Write EEPROM Block Read command
        /// <summary>
        /// Reads a 20-character identifier from the device EEPROM in three steps: opcode 103, a
        /// two-byte location sent as 0 then 21, then opcode 69, after which 22 reply bytes are
        /// read. The result goes into the EEPROM_version field and is also returned. If a timeout
        /// or other exception occurs, the catch swallows it and returns the field as it stood at
        /// that moment, which may be an earlier reading or the text before reversal.
        /// </summary>
        private string COMMAND_EEPROM_BLOCKREAD()
        {

            ushort[] Reading_product_code = new ushort[22];
            byte[] Reading_product_code_raw = new byte[22];
            string[] Reading_readings_str = new string[10];

            // read product code command and read parameter in the order 00 and then 14.
            byte[] rdpc1 = { 103 }; // command - opcode; command guide
            byte[] rdpc2 = { 0, 21 }; // host needs to send lsb first followed by msb.
            byte[] rdpc3 = { 69 }; //command - eeprom_block read

            // Zeroes 16384 elements of the shared read_buffer field; nothing else in this method
            // reads or writes that buffer.
            Array.Clear(read_buffer, 0, 16384);
            try
            {
                // read product code
                serialPort1.DiscardOutBuffer();
                serialPort1.DiscardInBuffer();
                // With a 5000 ms timeout, each ReadByte below blocks up to five seconds and then
                // throws TimeoutException, which the empty catch swallows.
                serialPort1.ReadTimeout = 5000;

                // in any one channel at once is allowed to send commands to COM_PORT_2
                serialPort1.Write(rdpc1, 0, 1);

                // In 1-wire mode every received byte is thrown away until the opcode just sent is
                // seen again, so the next write starts only after the previous byte has come back;
                // if it never comes back, the loop ends only through the read timeout.
                if (OW_flag == onewire_flag.flag_1_wire) { while (serialPort1.ReadByte() != rdpc1[0]) { }; }

                // send product code - location
                serialPort1.Write(rdpc2, 0, 2);
                // The two location bytes are awaited in sending order, 0 first and then 21, the
                // same low-byte-first order in which rdpc2 is written.
                if (OW_flag == onewire_flag.flag_1_wire)
                {
                    while (serialPort1.ReadByte() != 0) { };
                    while (serialPort1.ReadByte() != 21) { };
                }

                // read product code - data
                serialPort1.Write(rdpc3, 0, 1);
                if (OW_flag == onewire_flag.flag_1_wire) { while (serialPort1.ReadByte() != rdpc3[0]) { }; }

                // Exactly 22 bytes are read with no terminator check; if fewer arrive, ReadByte
                // times out and none of them reach EEPROM_version.
                for (int i = 0; i < 22; i++)
                {
                    Reading_product_code[i] = (ushort)serialPort1.ReadByte();
                    Reading_product_code_raw[i] = Convert.ToByte(Reading_product_code[i]);
                }
                // Encoding.ASCII turns any byte above 127 into '?', so the identifier holds only
                // 7-bit characters.
                EEPROM_version = Encoding.ASCII.GetString(Reading_product_code_raw);

                char[] Product_code_char = EEPROM_version.ToCharArray();                          /* Convert string to charactors and reverse it*/
                Array.Reverse(Product_code_char);
                EEPROM_version = new string(Product_code_char);
                // Example: bytes b0 to b21 arrive; after reversal the string runs from b21 down to
                // b0, and Substring(0, 20) keeps b21 to b2, so the first two bytes received never
                // appear in the result.
                EEPROM_version = EEPROM_version.Substring(0, 20);
            }
            catch (Exception)
            {
            }
            return EEPROM_version; /*Return theEEPROM version after reversing*/

        }
        #endregion

        #region Write Check_Firmware_version
        /*****************cdhecking the whether the vendor firmware is there or not or valid twelve bytes details or not *********************/
        private bool check_firmware_version()
        {
            // Asks the device for its firmware identification with opcode 0x78 and checks the
            // reply against the final_string field. The reply is turned into a hex string and
            // split after 32 hex digits, and flag becomes true only when every part is found
            // inside final_string. Timeouts and other exceptions leave flag false.
            bool flag = false;
            int i = 0;
            serialPort1.DiscardOutBuffer();
            serialPort1.DiscardInBuffer();
            serialPort1.ReadTimeout = 2000;

            string[] Reading_readings_str = new string[2];

            byte[] read_1 = { 0x78 }; //command

            ushort[] Reading_readings = new ushort[70];
            byte[] Reading_readings_raw = new byte[70];

            Array.Clear(Reading_readings, 0, 30);
            try
            {
                // A 200 ms pause comes before the request, so the device gets that much quiet time
                // after whatever exchange ran before this call.
                System.Threading.Thread.Sleep(200);
                serialPort1.Write(read_1, 0, 1);

                if (OW_flag == onewire_flag.flag_1_wire)
                {
                    while (serialPort1.ReadByte() != (read_1[0])) { };      /* waitng till 78 gets echoed back */

                    i = 0;
                    // In 1-wire mode at most 30 bytes are stored; the loop stops early at byte 36,
                    // the '$' character, which is itself kept in the buffer and so ends up in the
                    // hex string.
                    while (i < 30)
                    {
                        Reading_readings[i] = (ushort)serialPort1.ReadByte();
                        Reading_readings_raw[i] = Convert.ToByte(Reading_readings[i]);
                        if (Reading_readings[i] == 36)  /* search for dollar symbol */
                            break;                      /* stop the counter when $ found */
                        i++;
                    }
                }
                else if (OW_flag == onewire_flag.flag_2_wire)
                {
                    // In 2-wire mode there is no echo to skip, and up to 65 bytes are stored with
                    // the same '$' stop. If OW_flag is neither mode, nothing is read and the empty
                    // result fails at Substring below.
                    i = 0;
                    while (i < 65)
                    {
                        Reading_readings[i] = (ushort)serialPort1.ReadByte();
                        Reading_readings_raw[i] = Convert.ToByte(Reading_readings[i]);      /* convert ushort[] to byte[] */
                        if (Reading_readings[i] == 36)  /* search for dollar symbol */
                            break;                      /* stop the counter when $ found */
                        i++;
                    }
                }

                // All 70 raw elements are decoded, so unfilled trailing zeros become '\0'
                // characters and bytes above 127 become '?'; both are stripped next, leaving only
                // the received printable text.
                product_verion_boot = Encoding.ASCII.GetString(Reading_readings_raw);    /* convert byte[] to ASCII string */

                string[] pdt_vers_str = new string[30];
                // Check whether the product verison without $ and other unusual symbols

                product_verion_boot = product_verion_boot.Replace("\0", "");
                product_verion_boot = product_verion_boot.Replace("?", "");
                char[] values = product_verion_boot.ToCharArray();

                string hexOutput = "";
                // Each character is appended as uppercase hex without zero padding, so '$' (36)
                // gives "24", while a character below 16 gives a single digit.
                foreach (char letter in values)
                {
                    // Get the integral value of the character.
                    int value = Convert.ToInt32(letter);
                    // Convert the decimal value to a hexadecimal value in string form.
                    hexOutput += String.Format("{0:X}", value);
                }

                // Both Substring calls need at least 32 hex digits, about 16 characters of reply;
                // a shorter reply makes Substring throw, and the catch returns false.
                string PartHEX1 = hexOutput.Substring(0, 32);
                string PartHEX2 = hexOutput.Substring(32);

                // Example: a 20-character reply gives 40 hex digits, so PartHEX1 holds digits 0 to
                // 31 and PartHEX2 digits 32 to 39, and both must occur somewhere in final_string,
                // not necessarily next to each other. With exactly 32 digits, PartHEX2 is empty
                // and only PartHEX1 is tested.
                if (hexOutput.Length > 32)
                {
                    if (final_string.Contains(PartHEX1) && final_string.Contains(PartHEX2))
                    {
                        flag = true;
                    }
                    else
                    {
                        flag = false;
                    }
                }
                else
                {
                    if (final_string.Contains(PartHEX1))
                    {
                        flag = true;
                    }
                    else
                    {
                        flag = false;
                    }
                }
            }
            catch (Exception)
            {
            }
            return flag;
        }
        #endregion

        #region Write For Jumping into Bootloader mode
        /****************** Sojio to bootloader mode **********************/
        private bool Jump_to_bootloader()
        {
            // Sends one function-06 frame that writes Jump_Boot to AO_CommandRegister, then
            // reports whether the expected number of reply bytes arrived; their values are never
            // checked. flag turns true only in 1-wire or 2-wire mode and only when the reads
            // finish within the 3000 ms timeout.
            serialPort1.ReadTimeout = 3000;
            serialPort1.DiscardOutBuffer();
            serialPort1.DiscardInBuffer();

            byte[] Reading_production_frame;
            ushort[] Reading_production_frame_raw = new ushort[10];

            Array.Clear(Reading_production_frame_raw, 0, 8);

            bool flag = false;

            Reading_production_frame = Build_MODBUS_Frame(FC06, AO_CommandRegister, Jump_Boot);              // create function code - 04 for user action. // BootloadSoft

            try
            {
                // Only the first 8 bytes of the built frame are sent, the length of a function-06
                // request with its two CRC bytes; the function-03 and 04 requests below are also 8
                // bytes long.
                serialPort1.Write(Reading_production_frame, 0, 8);

                if (OW_flag == onewire_flag.flag_1_wire)
                {
                    // Both label texts lead to the same eight-byte read, so in 1-wire mode the
                    // outcome does not depend on whether application firmware was reported.
                    if (DeviceInfo_conn.Text == "No applictaion firmware Present" || DeviceInfo_conn.Text == "Keine Anwendungsfirmware vorhanden")
                    {
                        for (int ii = 0; ii < 8; ii++)
                        {
                            Reading_production_frame_raw[ii] = (ushort)serialPort1.ReadByte(); /*storing actual data in Reading_readings_str5 after stripping the command and Id from it*/
                        }
                    }
                    else
                    {
                        for (int ii = 0; ii < 8; ii++)
                        {
                            Reading_production_frame_raw[ii] = (ushort)serialPort1.ReadByte(); /*storing actual data in Reading_readings_str5 after stripping the command and Id from it*/
                        }
                    }
                    flag = true;

                }
                else if (OW_flag == onewire_flag.flag_2_wire)
                {
                    // In 2-wire mode a single byte is enough. ii is not declared in this method,
                    // so it refers to a member of the class and is left at 1 afterwards.
                    ii = 0;
                    while (ii < 1)
                    {
                        Reading_production_frame_raw[ii] = (ushort)serialPort1.ReadByte(); /*storing actual data in Reading_readings_str5 after stripping the command and Id from it*/
                        ii++;
                    }
                    flag = true;
                }
                Array.Clear(Reading_production_frame_raw, 0, 2);    // clear the Reading_production_frame_raw array....
            }

            catch (Exception) { }

            return flag;

        }
        #endregion

        #region Write for read bootload name 
        /// <summary>
        /// Sends opcode 0x53 and reads seven bytes. flag1 is true only when they equal, in order,
        /// 0x58, 0x6d, 0x65, 0x67, 0x61, 0x42 and 0x6c; any mismatch, a timeout or a short reply
        /// returns false.
        /// </summary>
        private bool COMMAND_READ_BOOTLOADNAME() // Extended command - Read Bootload name
        {
            serialPort1.DiscardOutBuffer();
            serialPort1.DiscardInBuffer();
            serialPort1.ReadTimeout = 2000;

            byte[] read_1 = { 0x53 };

            ushort[] Reading_readings = new ushort[10];
            bool flag1 = false;
            try
            {

                serialPort1.Write(read_1, 0, 1);

                Array.Clear(Reading_readings, 0, 2);           // clear the Reading_readings array

                // 83 is 0x53, the opcode just sent, so in 1-wire mode this waits for its echo
                // before reading the name bytes.
                if (OW_flag == onewire_flag.flag_1_wire)
                {
                    while (serialPort1.ReadByte() != 83) { };
                }

                // Seven bytes are read whatever their content, so a reply shorter than seven bytes
                // ends in a timeout and false.
                for (int ii = 0; ii < 7; ii++)
                {
                    Reading_readings[ii] = (ushort)serialPort1.ReadByte(); /*storing actual data in Reading_readings after stripping the command and Id from it*/
                }
                // The checks are nested, so the first differing byte ends the comparison; flag1
                // starts false, so the inner mismatches need no else branch.
                if (Reading_readings[0] == 0x58)         /*Checking whether the bootloader name is OK or not*/
                {
                    if (Reading_readings[1] == 0x6d)
                    {
                        if (Reading_readings[2] == 0x65)
                        {
                            if (Reading_readings[3] == 0x67)
                            {
                                if (Reading_readings[4] == 0x61)
                                {
                                    if (Reading_readings[5] == 0x42)
                                    {
                                        if (Reading_readings[6] == 0x6c)
                                        {
                                            flag1 = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        flag1 = false;

                    }
                }
            }
            catch (Exception)
            {
            }
            return flag1;
        }
        #endregion

        #region Write for Boot Version read
        /// <summary>
        /// Sends opcode 0x56 (its echo is 86 in 1-wire mode) and reads two bytes; the result is
        /// true only when both bytes are 0x31.
        /// </summary>
        private bool COMMAND_READ_BOOTLOADVER() // Extended command - Read Bootload version
        {
            serialPort1.DiscardOutBuffer();
            serialPort1.DiscardInBuffer();
            serialPort1.ReadTimeout = 2000;

            byte[] read_1 = { 0x56 };

            ushort[] Reading_readings = new ushort[10];
            bool flag = false;
            try
            {
                serialPort1.Write(read_1, 0, 1);

                Array.Clear(Reading_readings, 0, 9);           // clear the Reading_readings array

                if (OW_flag == onewire_flag.flag_1_wire) { while (serialPort1.ReadByte() != 86) { }; }

                for (int ii = 0; ii < 2; ii++)
                {
                    Reading_readings[ii] = (ushort)serialPort1.ReadByte(); /*storing actual data in Reading_readings after stripping the command and Id from it*/
                }
                if (Reading_readings[0] == 0x31)        /*Checking whether whether the bootloader version is OK or not*/
                {
                    if (Reading_readings[1] == 0x31)
                    {
                        flag = true;
                    }
                }
                else
                {
                    flag = false;
                }
            }
            catch (Exception)
            {
            }
            return flag;
        }
        #endregion

        #region Write for Programming Type
        /// <summary>
        /// Sends opcode 0x70 and accepts only the single reply byte 0x53; the 112 in the echo wait
        /// is 0x70.
        /// </summary>
        private bool COMMAND_READ_PROGTYPE() // Extended command - Read Programming Type
        {
            serialPort1.DiscardOutBuffer();
            serialPort1.DiscardInBuffer();
            serialPort1.ReadTimeout = 2000;

            byte[] read_1 = { 0x70 };

            ushort[] Reading_readings = new ushort[10];
            bool flag = false;

            try
            {
                serialPort1.Write(read_1, 0, 1);

                Array.Clear(Reading_readings, 0, 2);           // clear the Reading_readings array

                if (OW_flag == onewire_flag.flag_1_wire) { while (serialPort1.ReadByte() != 112) { }; }

                Reading_readings[0] = (ushort)serialPort1.ReadByte(); /*storing actual data in Reading_readings after stripping the command and Id from it*/
                if (Reading_readings[0] == 0x53)
                {
                    flag = true;
                }
                else
                {
                    flag = false;
                }
            }
            catch (Exception)
            {
            }
            return flag;
        }
        #endregion

        #region Write for AUTOINC read
        /// <summary>
        /// Sends opcode 0x61 (echo 97) and reads one byte; the result is true only when it is 0x59.
        /// AUTOINC_ID holds the same value as Reading_readings[0] and serves only this test.
        /// </summary>
        private bool COMMAND_CHECK_AUTOINC() // Extended command - Read Auto Increment Check
        {
            serialPort1.DiscardOutBuffer();
            serialPort1.DiscardInBuffer();
            serialPort1.ReadTimeout = 2000;
            byte[] read_1 = { 0x61 };

            ushort[] Reading_readings = new ushort[10];
            bool flag = false;
            int AUTOINC_ID = 0;

            try
            {
                serialPort1.Write(read_1, 0, 1);

                Array.Clear(Reading_readings, 0, 2);           // clear the Reading_readings array 

                if (OW_flag == onewire_flag.flag_1_wire) { while (serialPort1.ReadByte() != 97) { }; }

                Reading_readings[0] = (ushort)serialPort1.ReadByte();
                AUTOINC_ID = Reading_readings[0]; /*storing actual data in Reading_readings after stripping the command and Id from it*/
                if (AUTOINC_ID == 0x59)
                {
                    flag = true;
                }
                else
                {
                    flag = false;
                }
            }
            catch (Exception)
            {
            }
            return flag;
        }


        #endregion

        /*********************firmware portion ****************/
        #region bacgroundworkder for firmware upgradaktion

        private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)  /*CHANGE MADE TO THIS FUNCTION -1/03/2024*/
        {
            // Shows the worker's reported percentage on the circular progress bar; the completion
            // handler later reads this bar's Value alone to judge how far the upgrade got.
            bunifuCircleProgressbar2.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// Starts the upgrade worker unless it is already running, so a click during an upgrade
        /// does nothing. The update button and timer1 are switched off first. The completion
        /// handler turns the button back on in every case, but timer1 only on the path where the
        /// version read succeeds.
        /// </summary>
        private void Upgrade_Firmware(object sender, EventArgs e)
        {
            if (backgroundWorker1.IsBusy != true)
            {
                Updatee_btn.Enabled = false;
                timer1.Enabled = false;

                backgroundWorker1.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Judges the upgrade by the progress bar value alone. At 100 the device is asked for its
        /// new version string; a value from 2 to 99 resets the info fields to '?'; 0 or 1 changes
        /// nothing beyond re-enabling the button. On the last two paths timer1 stays off.
        /// </summary>
        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)     /*CHANGE MADE TO THIS FUNCTION -1/03/2024*/
        {
            Updatee_btn.Enabled = true;
            if (bunifuCircleProgressbar2.Value == 100)
            {
                serialPort1.DiscardOutBuffer();
                serialPort1.DiscardInBuffer();
                serialPort1.ReadTimeout = 3000;

                byte[] Reading_production_frame;

                string[] Reading_readings_str = new string[2];

                ushort[] Reading_readings = new ushort[100];
                byte[] Reading_readings_raw = new byte[100];

                int i = 0;

                /*Base code detail reading*/
                Reading_production_frame = Build_MODBUS_Frame(FC04, AI_DevVersionString, Thirty_Two);        /* Reading the production details*/

                try
                {
                    // The device is given 1.5 s before the version request; any read here that
                    // times out goes straight to the catch that reports missing application
                    // firmware.
                    System.Threading.Thread.Sleep(1500); //To wait for jump of bootloader
                    serialPort1.Write(Reading_production_frame, 0, 8);
                    // In 1-wire mode bytes are skipped until the last byte of the sent frame comes
                    // back, so the reply is read only after the whole request has echoed.
                    if (OW_flag == onewire_flag.flag_1_wire) { while (serialPort1.ReadByte() != Reading_production_frame[7]) { }; }

                    Array.Clear(Reading_readings, 0, 20);
                    if (OW_flag == onewire_flag.flag_1_wire)
                    {
                        i = 0;
                        // Up to 70 bytes in 1-wire mode, or 65 in 2-wire mode, are stored,
                        // stopping after the first '$' byte (36).
                        while (i < 70)
                        {
                            Reading_readings[i] = (ushort)serialPort1.ReadByte();
                            Reading_readings_raw[i] = Convert.ToByte(Reading_readings[i]);      /* convert ushort[] to byte[] */
                            if (Reading_readings[i] == 36)  /* search for dollar symbol */
                                break;                      /* stop the counter when $ found */
                            i++;
                        }
                    }
                    else if (OW_flag == onewire_flag.flag_2_wire)
                    {
                        i = 0;
                        while (i < 65)
                        {
                            Reading_readings[i] = (ushort)serialPort1.ReadByte();
                            Reading_readings_raw[i] = Convert.ToByte(Reading_readings[i]);      /* convert ushort[] to byte[] */
                            if (Reading_readings[i] == 36)  /* search for dollar symbol */
                                break;                      /* stop the counter when $ found */
                            i++;
                        }
                    }
                    Thread.Sleep(100);
                    // Decoding starts at index 3, after the address, function-code and byte-count
                    // bytes that open a function-04 response, and spans 55 bytes. Because reading
                    // stops at the first '$', at most one '$' is removed, and unread positions
                    // decode as '\0'.
                    product_verion = Encoding.ASCII.GetString(Reading_readings_raw, 3, 55);
                    product_verion = product_verion.Replace("$", "");

                    // Example: characters 0 to 3 become the software info and characters 4 to 31
                    // the 28-character device info; anything after character 31 is ignored. The
                    // decoded string is always at least 54 characters long, so a short reply shows
                    // up as '\0' characters in the labels instead of an exception.
                    Reading_readings_str[0] = product_verion.Substring(0, 4);                                       /*Decode soft info from data string*/
                    Reading_readings_str[1] = product_verion.Substring(4, 28);                                      /*Decode dev info from data string*/
                    DeviceInfo_conn.Text = updted_DeviceInfo.Text = Reading_readings_str[1];
                    Soft_info.Text = updted_SoftInfo.Text = Reading_readings_str[0];

                    DeviceInfo_conn.BackColor = Color.LawnGreen;
                    Soft_info.BackColor = Color.LawnGreen;

                    updted_DeviceInfo.BackColor = Color.LawnGreen;
                    updted_SoftInfo.BackColor = Color.LawnGreen;

                    tabPage1.Enabled = true;            /*Enable configuration tab after updating the firmware */

                    Thread.Sleep(100);                  /*Wait for some time and resume from where it paused*/

                    // Field_update runs only after the new version text is in place and tabPage1
                    // is enabled again.
                    Field_update();

                    // Enabling or Disabling timer based on activation of tick timer label
                    Thread.Sleep(100);
                    // timer1 comes back on only when label39 reads exactly "Active"; any other
                    // text, "Inactive" included, leaves it off.
                    if (label39.Text == "Active") { timer1.Enabled = true; }
                    else if (label39.Text == "Inactive") { timer1.Enabled = false; }
                    else { timer1.Enabled = false; }
                }
                catch (Exception)
                {
                    // Reached when any step above throws, most often a ReadByte timeout when no
                    // version reply comes. Upgrade_HWRev is set, and the device info field shows
                    // the no-firmware text in German when De is true and in English otherwise.
                    Upgrade_HWRev = true;

                    if (De)
                    {
                        updted_DeviceInfo.Text = "Keine Anwendungsfirmware vorhanden";
                    }
                    else
                    {
                        updted_DeviceInfo.Text = "No applictaion firmware Present";
                    }
                    // product_verion always receives the English text, whatever the display
                    // language; the same two texts are what Jump_to_bootloader compares
                    // DeviceInfo_conn.Text against.
                    product_verion = "No applictaion firmware Present";
                    updted_DeviceInfo.BackColor = Color.MistyRose;
                }

                /*Base code detail reading done till here*/
            }
            else if (bunifuCircleProgressbar2.Value > 1 && bunifuCircleProgressbar2.Value < 100)       /*CHANGE MADE TO THIS FUNCTION -1/03/2024*/
            {
                // An interrupted upgrade (progress 2 to 99) zeroes the bar and marks both sets of
                // info fields as unknown with '?' on a white background.
                bunifuCircleProgressbar2.Value = 0;
                DeviceInfo_conn.Text = updted_DeviceInfo.Text = "?";
                Soft_info.Text = updted_SoftInfo.Text = "?";

                DeviceInfo_conn.BackColor = Color.White;
                Soft_info.BackColor = Color.White;

                updted_DeviceInfo.BackColor = Color.White;
                updted_SoftInfo.BackColor = Color.White;
            }
        }

        #endregion

        #region write for block check
        /// <summary>
        /// Sends opcode 0x62 (echo 98) and reads three bytes; the result is true only for 0x59,
        /// 0x00 and 0x80 in that order. The buffers are discarded inside the try here, so a port
        /// that is not open returns false instead of throwing to the caller.
        /// </summary>
        private bool COMMAND_CHECK_BLOCKLOAD() // Extended command - Read block load support 
        {
            byte[] read_1 = { 0x62 };

            ushort[] Reading_readings = new ushort[10];
            bool flag = false;

            try
            {
                serialPort1.DiscardOutBuffer();
                serialPort1.DiscardInBuffer();
                serialPort1.ReadTimeout = 2000;
                serialPort1.Write(read_1, 0, 1);

                Array.Clear(Reading_readings, 0, 9);

                if (OW_flag == onewire_flag.flag_1_wire) { while (serialPort1.ReadByte() != 98) { }; }

                for (int ii = 0; ii < 3; ii++)
                {
                    Reading_readings[ii] = (ushort)serialPort1.ReadByte();
                }

                if (Reading_readings[0] == 0x59 && Reading_readings[1] == 0x00 && Reading_readings[2] == 0x80)
                {
                    flag = true;
                }
                else
                {
                    flag = false;
                }
            }
            catch (Exception)
            {

            }
            return flag;
        }

        #endregion

        #region write for for read device codes command
        /// <summary>
        /// Sends opcode 0x74 (echo 116) and reads one byte; the result is true only when it is
        /// 0xFA.
        /// </summary>
        private bool COMMAND_READ_DEVCODES() // Extended command - Read Device Codes
        {
            serialPort1.DiscardOutBuffer();
            serialPort1.DiscardInBuffer();
            serialPort1.ReadTimeout = 2000;

            byte[] read_1 = { 0x74 };

            ushort[] Reading_readings = new ushort[10];
            bool flag = false;

            try
            {
                serialPort1.Write(read_1, 0, 1);

                Array.Clear(Reading_readings, 0, 2);           // clear the Reading_readings array 

                if (OW_flag == onewire_flag.flag_1_wire) { while (serialPort1.ReadByte() != 116) { }; }

                Reading_readings[0] = (ushort)serialPort1.ReadByte();
                if (Reading_readings[0] == 0xFA)
                {
                    flag = true;
                }
                else
                {
                    flag = false;
                }
            }
            catch (Exception)
            {
            }
            return flag;
        }

        #endregion

        #region For PROGMODE_ENTLV0 command check
        /* PROGMODE_ENTLV0: A command that indicates the initiation of the programming process, valid for id-connected units only. */
        private bool COMMAND_PROGMODE_ENTLV0() // command - Program Mode entry Level 0 
        {
            // Sends opcode 0x50 (echo 80) and accepts only 0x0D as the single reply byte, the same
            // reply value that COMMAND_PROGMODE_ENTLV1 and COMMAND_CHIP_ERASE test for.
            serialPort1.DiscardOutBuffer();
            serialPort1.DiscardInBuffer();
            serialPort1.ReadTimeout = 2000;

            byte[] read_1 = { 0x50 };

            ushort[] Reading_readings = new ushort[10];
            bool flag = false;

            try
            {
                serialPort1.Write(read_1, 0, 1);

                Array.Clear(Reading_readings, 0, 2);           // clear the Reading_readings array

                if (OW_flag == onewire_flag.flag_1_wire) { while (serialPort1.ReadByte() != 80) { }; }

                Reading_readings[0] = (ushort)serialPort1.ReadByte(); /*storing actual data in Reading_readings after stripping the command and Id from it*/
                if (Reading_readings[0] == 0x0D)
                {
                    flag = true;
                }
                else
                {
                    flag = false;
                }
            }
            catch (Exception)
            {
            }
            return flag;
        }
        #endregion

        #region For PROGMODE_ENTLV1 command check
        /* PROGMODE_ENTLV1: A command to enter Programming Mode, which may behave differently depending upon the mode that it is entered */
        private bool COMMAND_PROGMODE_ENTLV1() // command - Program Mode entry Level 1 
        {
            // Sends opcode 0x4c (echo 76); otherwise it matches COMMAND_PROGMODE_ENTLV0, including
            // the single-byte 0x0D test.
            serialPort1.DiscardOutBuffer();
            serialPort1.DiscardInBuffer();
            serialPort1.ReadTimeout = 2000;

            byte[] read_1 = { 0x4c };

            ushort[] Reading_readings = new ushort[10];
            bool flag = false;

            try
            {
                serialPort1.Write(read_1, 0, 1);

                Array.Clear(Reading_readings, 0, 2);           // clear the Reading_readings array

                if (OW_flag == onewire_flag.flag_1_wire) { while (serialPort1.ReadByte() != 76) { }; }

                Reading_readings[0] = (ushort)serialPort1.ReadByte(); /*storing actual data in Reading_readings after stripping the command and Id from it*/
                if (Reading_readings[0] == 0x0D)
                {
                    flag = true;
                }
                else
                {
                    flag = false;
                }
            }
            catch (Exception)
            {
            }
            return flag;
        }
        #endregion

        #region For Extended command - To Read Sig bytes
        /* READ_SIGBYTES - Extended command - To Read Sig bytes */
        private bool COMMAND_READ_SIGBYTES()                          // Extended command - To Read Sig bytes 
        {
            // Sends opcode 0x73 (echo 115) and reads three bytes; the result is true only for
            // 0x45, 0x94 and 0x1E in that order. As in COMMAND_CHECK_BLOCKLOAD, the port setup
            // sits inside the try, so any failure there also gives false.
            byte[] read_1 = { 0x73 };

            ushort[] Reading_readings = new ushort[3];
            bool flag = false;

            try
            {
                serialPort1.DiscardOutBuffer();
                serialPort1.DiscardInBuffer();
                serialPort1.ReadTimeout = 2000;

                serialPort1.Write(read_1, 0, 1);

                Array.Clear(Reading_readings, 0, 3);           // clear the Reading_readings array 

                if (OW_flag == onewire_flag.flag_1_wire) { while (serialPort1.ReadByte() != 115) { }; }

                for (int ii = 0; ii < 3; ii++)
                {
                    Reading_readings[ii] = (ushort)serialPort1.ReadByte();
                }
                if (Reading_readings[0] == 0x45 && Reading_readings[1] == 0x94 && Reading_readings[2] == 0x1E)
                {
                    flag = true;
                }
                else
                {
                    flag = false;
                }
            }
            catch (Exception)
            {
            }
            return flag;
        }
        #endregion

        #region For CHIP_ERASE command check
        /*CHIP_ERASE - A command to erase the currently specified area in the unit's non-volatile memory*/
        private bool COMMAND_CHIP_ERASE()                               // command - Chip_Erase
        {
            // Sends opcode 0x65 (echo 101) and reads one reply byte, which must be 0x0D. Each read
            // may wait up to 10000 ms, five times the 2000 ms used by the query commands.
            serialPort1.DiscardOutBuffer();
            serialPort1.DiscardInBuffer();
            serialPort1.ReadTimeout = 10000;

            byte[] read_2 = { 0x65 };

            ushort[] Reading_readings1 = new ushort[10];
            bool flag = false;

            try
            {
                serialPort1.Write(read_2, 0, 1);

                Array.Clear(Reading_readings1, 0, 2);           // clear the Reading_readings array 

                if (OW_flag == onewire_flag.flag_1_wire) { while (serialPort1.ReadByte() != 101) { }; }

                Reading_readings1[0] = (ushort)serialPort1.ReadByte(); /*storing actual data in Reading_readings after stripping the command and Id from it*/
                if (Reading_readings1[0] == 0x0D)
                {
                    flag = true;
                }
                else
                {
                    flag = false;
                }
            }
            catch (Exception)
            {
            }
            return flag;
        }
        #endregion







        #region Allwoing Only Numbers to get Typed to Browse Text box

        private void browse_txt_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Accepts only digits and backspace (character code 8); setting Handled to true below
            // drops any other key before it reaches the text box.
            if (e.KeyChar >= '0' && e.KeyChar <= '9' || e.KeyChar == 8)
            {

            }
            else
            {
                e.Handled = true;
            }
        }
        #endregion

        #region Alllowing all to get typed to device configuration entry
        private void bunifuMetroTextbox7_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Same filter as browse_txt_KeyPress, but '-' is also let through so a minus sign can
            // be typed.
            if (e.KeyChar >= '0' && e.KeyChar <= '9' || e.KeyChar == 8 || e.KeyChar == '-')
            {

            }
            else
            {
                e.Handled = true;
            }
        }
        #endregion

        #region System parameters code part 
        /// <summary>
        /// Writes six temperature parameters in a fixed order with 40 ms gaps, then shows one
        /// message based on errorcount, the shared failure counter that the Set_ methods in this
        /// file also raise. Validation runs first, and nothing is sent if a required enabled field
        /// is empty.
        /// </summary>
        private void WriteParam_btn_Click(object sender, EventArgs e)
        {
            // Refused while backgroundWorker1 runs, so parameter writes never overlap an upgrade
            // on the serial port.
            if (backgroundWorker1.IsBusy)
            {
                MessageBox.Show(MsgW01);/*Don't use the function while the upgrading the device firmware*/
                return;
            }

            try
            {
                // button1WasClicked gates all writing; when it is false, only MsgW03 is shown and
                // nothing is sent.
                if (button1WasClicked)
                {
                    /*Entries validations if any of the config value is not entered then prompt the message to fill*/
                    if (((String.IsNullOrEmpty(Setpoint_txt.Text) && Setpoint_txt.Enabled == true)) || (String.IsNullOrEmpty(Hyste_txt.Text) && Hyste_txt.Enabled == true) ||
                   (String.IsNullOrEmpty(lowWar_txt.Text) && lowWar_txt.Enabled == true) || (String.IsNullOrEmpty(highWar_txt.Text) && highWar_txt.Enabled == true) ||
                 (String.IsNullOrEmpty(LowWarPro_txt.Text) && LowWarPro_txt.Enabled == true) || (String.IsNullOrEmpty(HighWarPro_txt.Text) && HighWarPro_txt.Enabled == true))
                    {
                        MessageBox.Show(Msg05);
                    }
                    else if ((String.IsNullOrEmpty(textBox1.Text) && textBox1.Enabled == true))
                    {
                        // textBox1 is checked after the six parameter fields, so Msg05 takes
                        // priority when both checks fail.
                        MessageBox.Show(Msg01);
                    }
                    /*For configuring*/
                    else
                    {
                        // timer1 is turned off before the writes and stays off if any write
                        // failed; only a run with errorcount at zero restores it from label39.
                        timer1.Enabled = false;
                        {
                            System.Threading.Thread.Sleep(40);
                            S_TemperatureSetpoint();
                            System.Threading.Thread.Sleep(40);
                            S_Hysteresis();
                            System.Threading.Thread.Sleep(40);
                            S_High_Warning_Int_Temp();
                            System.Threading.Thread.Sleep(40);
                            S_Low_Warning_Int_Temp();
                            System.Threading.Thread.Sleep(40);
                            S_High_Warning_Process_Temp();
                            System.Threading.Thread.Sleep(40);
                            S_Low_Warning_Process_Temp();
                            System.Threading.Thread.Sleep(40);
                            // errorcount is reset only in the failure branch after MsgE10, so
                            // after either branch the next click starts with a count of zero.
                            if (errorcount == 0)
                            {
                                MessageBox.Show(Msg07);

                                // Enabling or Disabling timer based on activation of tick timer label
                                if (label39.Text == "Active")
                                {
                                    timer1.Enabled = true;
                                }
                                else if (label39.Text == "Inactive")
                                {
                                    timer1.Enabled = false;
                                }
                                else
                                {
                                    timer1.Enabled = false;
                                }
                            }
                            else
                            {
                                errorcount = 0;
                                MessageBox.Show(MsgE10);
                            }
                        }
                    }
                }
                else if (!button1WasClicked)
                {
                    MessageBox.Show(MsgW03);
                }
            }
            catch
            {
                // An exception anywhere in the sequence chooses MsgW03 or MsgE01 by the same flag
                // and raises errorcount without resetting it.
                if (!button1WasClicked)
                {
                    MessageBox.Show(MsgW03);
                }
                else if (button1WasClicked)
                {
                    MessageBox.Show(MsgE01);
                }
                errorcount++;
            }
        }


        /// <summary>
        /// Sends one function-06 frame writing Reset_MinMaxProcessTemp to AO_CommandRegister, then
        /// waits 200 ms. Unlike the other Set_ methods it reads no reply and does no read-back
        /// check, so only an exception raises errorcount.
        /// </summary>
        private void Set_MaxProcessTemperature()
        {
            try
            {
                serialPort1.DiscardOutBuffer();
                serialPort1.DiscardInBuffer();
                serialPort1.ReadTimeout = 3000;

                byte[] Sending_production_frame;

                ushort[] Sending_production_frame_raw = new ushort[10];

                ushort[] Reading_production_frame_raw = new ushort[10];


                // When textBox1 is enabled and empty, nothing is sent: errorcount rises and Msg01
                // is shown.
                if ((String.IsNullOrEmpty(textBox1.Text) && textBox1.Enabled == true))
                {
                    errorcount++;
                    MessageBox.Show(Msg01);
                }
                else
                {
                    // In 2-wire mode a one-character deviceID is left-padded, so "5" becomes "05";
                    // the field itself changes, so the padded form stays for every later call.
                    if (OW_flag == onewire_flag.flag_2_wire && deviceID.Length == 1)
                    {
                        deviceID = "0" + deviceID;
                    }
                    Sending_production_frame = Build_MODBUS_Frame(FC06, AO_CommandRegister, Reset_MinMaxProcessTemp);
                    try
                    {
                        timer1.Enabled = false;
                        serialPort1.Write(Sending_production_frame, 0, 8);         /* sending max process temp data*/
                        Thread.Sleep(200);
                    }
                    catch
                    {
                        errorcount++;
                    }
                }
            }
            catch
            {
                // The outer catch covers failures before the send, such as a port that is not open
                // when the buffers are discarded. With button1WasClicked it blanks all four info
                // fields to '?' on white before MsgE01; either way errorcount rises.
                if (!button1WasClicked)
                {
                    MessageBox.Show(MsgW03);
                }
                else if (button1WasClicked)
                {
                    DeviceInfo_conn.BackColor = System.Drawing.Color.White;
                    Soft_info.BackColor = System.Drawing.Color.White;

                    updted_DeviceInfo.BackColor = System.Drawing.Color.White;
                    updted_SoftInfo.BackColor = System.Drawing.Color.White;

                    DeviceInfo_conn.Text = "?";
                    Soft_info.Text = "?"; ;
                    updted_DeviceInfo.Text = "?";
                    updted_SoftInfo.Text = "?"; ;

                    MessageBox.Show(MsgE01);
                }
                errorcount++;
            }
        }

        /// <summary>
        /// Writes the minimum process temperature with a function-06 frame, then reads the same
        /// register back with function 03 and counts a mismatch or timeout in errorcount. The value
        /// comes from MinProcessTempF when FnotC equals UnitFahrenheitNotCelsius and from
        /// MinProcessTemp otherwise.
        /// </summary>
        private void Set_MinProcessTemperature()
        {
            try
            {
                serialPort1.DiscardOutBuffer();
                serialPort1.DiscardInBuffer();
                serialPort1.ReadTimeout = 3000;

                byte[] Sending_production_frame;

                String minimumprocesstemp;

                ushort[] Sending_production_frame_raw = new ushort[10];

                ushort[] Reading_production_frame_raw = new ushort[10];

                int i = 0;

                if ((String.IsNullOrEmpty(textBox1.Text) && textBox1.Enabled == true))
                {
                    errorcount++;
                    MessageBox.Show(Msg01);
                }
                else
                {
                    // Same one-character deviceID padding for 2-wire mode as in
                    // Set_MaxProcessTemperature.
                    if (OW_flag == onewire_flag.flag_2_wire && deviceID.Length == 1)
                    {
                        deviceID = "0" + deviceID;
                    }

                    if (FnotC == UnitFahrenheitNotCelsius/*Fahrenheit enabled*/)
                    {
                        minimumprocesstemp = MinProcessTempF;
                    }
                    else
                    {
                        minimumprocesstemp = MinProcessTemp;
                    }

                    Sending_production_frame = Build_MODBUS_Frame(FC06, AO_MinProcessTemp, minimumprocesstemp);

                    try
                    {
                        timer1.Enabled = false;
                        Thread.Sleep(100);
                        serialPort1.Write(Sending_production_frame, 0, 8);         /* sending min process temp data*/
                        // In 1-wire mode this waits until the frame's last byte has echoed back
                        // before reading the device's answer.
                        if (OW_flag == onewire_flag.flag_1_wire) { while (serialPort1.ReadByte() != (Sending_production_frame[7])) { }; }

                        // Discarding right after the echo means only bytes that arrive from this
                        // point on are taken as the write reply.
                        serialPort1.DiscardOutBuffer();
                        serialPort1.DiscardInBuffer();
                        // Eight bytes are read as the write reply, the length of a function-06
                        // response, which repeats the request: address, function code, two
                        // register bytes, two value bytes and two CRC bytes.
                        for (i = 0; i < 8; i++)
                        {
                            Sending_production_frame_raw[i] = (ushort)serialPort1.ReadByte(); /*storing actual data in readings_str Raw_data1 after stripping the command and Id from it*/
                        }
                        serialPort1.DiscardOutBuffer();
                        serialPort1.DiscardInBuffer();

                        Thread.Sleep(100);
                        Sending_production_frame = Build_MODBUS_Frame(FC03, AO_MinProcessTemp, One);                // function code(1) + register address(2) + no. of register(2)

                        serialPort1.Write(Sending_production_frame, 0, 8);
                        if (OW_flag == onewire_flag.flag_1_wire) { while (serialPort1.ReadByte() != Sending_production_frame[7]) { }; }/* waitng till Preoduct code read is echoed back */

                        serialPort1.DiscardOutBuffer();
                        serialPort1.DiscardInBuffer();
                        // A one-register function-03 reply is seven bytes long: address, function
                        // code, byte count, two data bytes and two CRC bytes.
                        for (i = 0; i < 7; i++)
                        {
                            Reading_production_frame_raw[i] = (ushort)serialPort1.ReadByte(); /*storing actual data in readings_str Raw_data1 after stripping the command and Id from it*/
                        }

                        // Compares the value bytes of the write reply (indexes 4 and 5) with the
                        // data bytes of the read reply (indexes 3 and 4). Example: write reply 01
                        // 06 00 10 00 64 c c and read reply 01 03 02 00 64 c c match on 00 and 64,
                        // so errorcount is unchanged; reading back 00 63 would add one.
                        if (Sending_production_frame_raw[4] != Reading_production_frame_raw[3] || Sending_production_frame_raw[5] != Reading_production_frame_raw[4])
                        {
                            errorcount++;
                        }
                    }
                    catch
                    {
                        // A timeout in the write or the read-back lands here and counts as one
                        // error without showing any message.
                        errorcount++;
                    }

                }
            }
            catch
            {
                if (!button1WasClicked)
                {
                    MessageBox.Show(MsgW03);
                }
                else if (button1WasClicked)
                {
                    // Same recovery as in Set_MaxProcessTemperature: the four info fields go back
                    // to '?' on white, then MsgE01 is shown.
                    DeviceInfo_conn.BackColor = System.Drawing.Color.White;
                    Soft_info.BackColor = System.Drawing.Color.White;

                    updted_DeviceInfo.BackColor = System.Drawing.Color.White;
                    updted_SoftInfo.BackColor = System.Drawing.Color.White;

                    DeviceInfo_conn.Text = "?";
                    Soft_info.Text = "?"; ;
                    updted_DeviceInfo.Text = "?";
                    updted_SoftInfo.Text = "?"; ;

                    MessageBox.Show(MsgE01);
                }
                errorcount++;
            }

        }

        /// <summary>
        /// Same write-then-read-back sequence as Set_MinProcessTemperature, applied to
        /// AO_MaxIntTemp with MaxIntTempF or MaxIntTemp chosen by FnotC.
        /// </summary>
        private void Set_MaxInternalTemperature()
        {
            try
            {
                serialPort1.DiscardOutBuffer();
                serialPort1.DiscardInBuffer();
                serialPort1.ReadTimeout = 3000;

                byte[] Sending_production_frame;

                String maximuminternalmoduletemp;

                ushort[] Sending_production_frame_raw = new ushort[10];

                ushort[] Reading_production_frame_raw = new ushort[10];

                int i = 0;

                // An enabled but empty textBox1 again stops the write before any frame is built.
                if ((String.IsNullOrEmpty(textBox1.Text) && textBox1.Enabled == true))
                {
                    errorcount++;
                    MessageBox.Show(Msg01);
                }
                else
                {
                    if (OW_flag == onewire_flag.flag_2_wire && deviceID.Length == 1)
                    {
                        deviceID = "0" + deviceID;
                    }
                    if (FnotC == UnitFahrenheitNotCelsius/*Fahrenheit enabled*/)
                    {
                        maximuminternalmoduletemp = MaxIntTempF;
                    }
                    else
                    {
                        maximuminternalmoduletemp = MaxIntTemp;
                    }

                    Sending_production_frame = Build_MODBUS_Frame(FC06, AO_MaxIntTemp, maximuminternalmoduletemp);

                    try
                    {
                        timer1.Enabled = false;
                        Thread.Sleep(100);
                        serialPort1.Write(Sending_production_frame, 0, 8);         /* sending max internal temp data*/
                        if (OW_flag == onewire_flag.flag_1_wire) { while (serialPort1.ReadByte() != (Sending_production_frame[7])) { }; }

                        serialPort1.DiscardOutBuffer();
                        serialPort1.DiscardInBuffer();
                        // Eight-byte function-06 reply; its bytes 4 and 5 hold the value the
                        // device reports it stored.
                        for (i = 0; i < 8; i++)
                        {
                            Sending_production_frame_raw[i] = (ushort)serialPort1.ReadByte(); /*storing actual data in readings_str Raw_data1 after stripping the command and Id from it*/
                        }
                        serialPort1.DiscardOutBuffer();
                        serialPort1.DiscardInBuffer();

                        Thread.Sleep(100);
                        Sending_production_frame = Build_MODBUS_Frame(FC03, AO_MaxIntTemp, One);                // function code(1) + register address(2) + no. of register(2)

                        serialPort1.Write(Sending_production_frame, 0, 8);
                        if (OW_flag == onewire_flag.flag_1_wire) { while (serialPort1.ReadByte() != Sending_production_frame[7]) { }; }/* waitng till Preoduct code read is echoed back */

                        serialPort1.DiscardOutBuffer();
                        serialPort1.DiscardInBuffer();
                        // Seven-byte function-03 reply; its bytes 3 and 4 hold the value read back
                        // from AO_MaxIntTemp.
                        for (i = 0; i < 7; i++)
                        {
                            Reading_production_frame_raw[i] = (ushort)serialPort1.ReadByte(); /*storing actual data in readings_str Raw_data1 after stripping the command and Id from it*/
                        }

                        // Any difference in either value byte between the write reply and the
                        // read-back adds one to errorcount.
                        if (Sending_production_frame_raw[4] != Reading_production_frame_raw[3] || Sending_production_frame_raw[5] != Reading_production_frame_raw[4])
                        {
                            errorcount++;
                        }
                    }
                    catch
                    {
                        errorcount++;
                    }
                }
            }
            catch
            {
                if (!button1WasClicked)
                {
                    MessageBox.Show(MsgW03);
                }
                else if (button1WasClicked)
                {
                    // On an early failure with button1WasClicked set, the info fields are marked
                    // unknown exactly as in the other Set_ methods.
                    DeviceInfo_conn.BackColor = System.Drawing.Color.White;
                    Soft_info.BackColor = System.Drawing.Color.White;

                    updted_DeviceInfo.BackColor = System.Drawing.Color.White;
                    updted_SoftInfo.BackColor = System.Drawing.Color.White;

                    DeviceInfo_conn.Text = "?";
                    Soft_info.Text = "?"; ;
                    updted_DeviceInfo.Text = "?";
                    updted_SoftInfo.Text = "?"; ;

                    MessageBox.Show(MsgE01);
                }
                errorcount++;
            }
        }



        /// <summary>
        /// Same write-then-read-back sequence as Set_MinProcessTemperature, applied to
        /// AO_MinIntTemp with MinIntTempF or MinIntTemp chosen by FnotC.
        /// </summary>
        private void Set_MinInternalTemperature()
        {
            try
            {
                serialPort1.DiscardOutBuffer();
                serialPort1.DiscardInBuffer();
                serialPort1.ReadTimeout = 3000;

                byte[] Sending_production_frame;

                String minimuminternalmoduletemp;

                ushort[] Sending_production_frame_raw = new ushort[10];

                ushort[] Reading_production_frame_raw = new ushort[10];

                int i = 0;

                if ((String.IsNullOrEmpty(textBox1.Text) && textBox1.Enabled == true))
                {
                    errorcount++;
                    MessageBox.Show(Msg01);
                }
                else
                {
                    // Same deviceID padding for 2-wire mode; once padded, the field keeps two
                    // characters for all later frames.
                    if (OW_flag == onewire_flag.flag_2_wire && deviceID.Length == 1)
                    {
                        deviceID = "0" + deviceID;
                    }
                    if (FnotC == UnitFahrenheitNotCelsius/*Fahrenheit enabled*/)
                    {
                        minimuminternalmoduletemp = MinIntTempF;
                    }
                    else
                    {
                        minimuminternalmoduletemp = MinIntTemp;
                    }

                    Sending_production_frame = Build_MODBUS_Frame(FC06, AO_MinIntTemp, minimuminternalmoduletemp);

                    try
                    {
                        timer1.Enabled = false;
                        Thread.Sleep(100);
                        serialPort1.Write(Sending_production_frame, 0, 8);         /* sending min internal temp data*/
                        if (OW_flag == onewire_flag.flag_1_wire) { while (serialPort1.ReadByte() != (Sending_production_frame[7])) { }; }

                        serialPort1.DiscardOutBuffer();
                        serialPort1.DiscardInBuffer();
                        // The function-06 reply is stored here so its value bytes can be checked
                        // against the read-back.
                        for (i = 0; i < 8; i++)
                        {
                            Sending_production_frame_raw[i] = (ushort)serialPort1.ReadByte(); /*storing actual data in readings_str Raw_data1 after stripping the command and Id from it*/
                        }
                        serialPort1.DiscardOutBuffer();
                        serialPort1.DiscardInBuffer();

                        Thread.Sleep(100);
                        Sending_production_frame = Build_MODBUS_Frame(FC03, AO_MinIntTemp, One);                // function code(1) + register address(2) + no. of register(2)

                        serialPort1.Write(Sending_production_frame, 0, 8);
                        if (OW_flag == onewire_flag.flag_1_wire) { while (serialPort1.ReadByte() != Sending_production_frame[7]) { }; }/* waitng till Preoduct code read is echoed back */

                        serialPort1.DiscardOutBuffer();
                        serialPort1.DiscardInBuffer();
                        // The seven-byte function-03 reply gives the value now held in
                        // AO_MinIntTemp.
                        for (i = 0; i < 7; i++)
                        {
                            Reading_production_frame_raw[i] = (ushort)serialPort1.ReadByte(); /*storing actual data in readings_str Raw_data1 after stripping the command and Id from it*/
                        }

                        // A mismatch in either value byte counts as one error, as in the other
                        // read-back checks.
                        if (Sending_production_frame_raw[4] != Reading_production_frame_raw[3] || Sending_production_frame_raw[5] != Reading_production_frame_raw[4])
                        {
                            errorcount++;
                        }
                    }
                    catch
                    {
                        errorcount++;
                    }
                }
            }
            catch
            {
                if (!button1WasClicked)
                {
                    MessageBox.Show(MsgW03);
                }
                else if (button1WasClicked)
                {
                    DeviceInfo_conn.BackColor = System.Drawing.Color.White;
                    Soft_info.BackColor = System.Drawing.Color.White;

                    updted_DeviceInfo.BackColor = System.Drawing.Color.White;
                    updted_SoftInfo.BackColor = System.Drawing.Color.White;

                    DeviceInfo_conn.Text = "?";
                    Soft_info.Text = "?"; ;
                    updted_DeviceInfo.Text = "?";
                    updted_SoftInfo.Text = "?"; ;

                    MessageBox.Show(MsgE01);
                }
                // Every failure that reaches the outer catch raises errorcount once, whatever
                // message was shown before it.
                errorcount++;
            }
        }
        #endregion
    }
}
