/*
 * Drives a device over serialPort1: it stores default parameters with one command write, writes
 * four 16-bit settings and reads each back, sets the link mode from the interface chosen in
 * comboBox1, and runs a firmware upgrade on backgroundWorker1. The upgrade parses an Intel HEX
 * file line by line through ihex_readrec into the shared single_line_data, and read_to_Program
 * copies each data record into write_buffer at its load offset. That buffer then goes through
 * descrambling, checksum and a fixed order of bootloader commands, and the upgrade stops at the
 * first failed step. Most failures in the setting writes add one to errorcount, which
 * Store_Default_Param_Click clears before its write and reports after it. DoWork touches controls
 * only through BeginInvoke.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Security.Principal;
using System.Windows.Forms;
using System.IO.Ports;
using System.Threading;
using System.IO;
using System.Security.Permissions;
using System.Management;
using System.Linq;

namespace ValteRo
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Sends the store-default command without reading a reply, then reloads values through
        /// Read_Param. Refused with MsgW01 while backgroundWorker1 is busy, so it never interleaves
        /// with a running upgrade.
        /// </summary>
        private void Store_Default_Param_Click(object sender, EventArgs e)
        {
            if (backgroundWorker1.IsBusy == true)
            {
                MessageBox.Show(MsgW01);
                return;
            }
            // timer1 is stopped before the port is used and is restarted below only when
            // errorcount is still zero and label39 reads Active.
            timer1.Enabled = false;

            // The 3000 ms timeout stays set on serialPort1 after this method returns.
            this.serialPort1.ReadTimeout = 3000;
            // Discarding both buffers drops bytes left from earlier exchanges, so they cannot be
            // mixed into later reads.
            this.serialPort1.DiscardOutBuffer();
            this.serialPort1.DiscardInBuffer();

            ushort[] response_buffer = new ushort[10];
            Array.Clear(response_buffer, 0, 8);
            byte[] message = new byte[8];

            // Builds an FC06 frame for AO_CommandRegister carrying Store_Default_Param; the array
            // allocated above is replaced, and the frame must be at least 8 bytes because 8 are
            // written.
            message = Build_MODBUS_Frame(FC06, AO_CommandRegister, Store_Default_Param);

            // Cleared so that a count left by an earlier operation does not report this write as
            // failed.
            errorcount = 0;
            try
            {
                // No reply is read here; the method waits a fixed 500 ms after the write.
                this.serialPort1.Write(message, 0, 8);
                Thread.Sleep(500);

                // errorcount was cleared before the write. A nonzero count is reported once and
                // reset here.
                if(errorcount == 0)
                {
                    // label39 is set to Active by Status_update; any other text, Inactive
                    // included, leaves the timer stopped.
                    if (label39.Text == "Active")
                    {
                        timer1.Enabled = true;
                    }
                    else if(label39.Text == "Inactive")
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

            catch (Exception) { MessageBox.Show(MsgE10); }

            // Runs even when the write threw, after MsgE10 has reported it.
            Read_Param();
        }

        /// <summary>
        /// Resets the read, descramble and verify buffers and their counters; DoWork calls it
        /// whenever an upgrade step fails. Each buffer must hold at least 0x4000 elements or
        /// Array.Clear throws ArgumentException. write_buffer is left as it is; DoWork refills it
        /// with 0x27 itself.
        /// </summary>
        private void Clear_Buffer()
        {
            Array.Clear(read_buffer, 0, 0x4000);//clear read buffer array
            Array.Clear(descrambled_buffer, 0, 0x4000);//clear descramble buffer array
            Array.Clear(verify_buffer, 0, 0x4000);//clear verify buffer array
            jj = 0; ii = 0; ll = 0;
            final_string = null;
        }

        /// <summary>
        /// Acts only while serialPort1 is closed, since PortName cannot be changed on an open port;
        /// otherwise MsgW10 is shown and nothing changes.
        /// </summary>
        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (serialPort1.IsOpen == false)
            {
                // The port name is taken from the first entry of CP_Name whichever item is
                // selected.
                serialPort1.PortName = CP_Name[0];
                // Matching uses Contains, so the selected text only has to include the interface
                // name. A selection matching neither name leaves OW_flag, textBox1 and Conne_btn
                // as they were.
                if (comboBox1.Text.Contains("Brivenor OneWire-Interface"))
                {

                    // The one-wire interface takes no address, so the address box is emptied and
                    // disabled; the setting writes skip their empty-address check only while it is
                    // disabled.
                    textBox1.Text = "";
                    textBox1.Enabled = false;
                    if (!string.IsNullOrEmpty(comboBox1.Text))
                    {
                        Conne_btn.Enabled = true;
                        OW_flag = onewire_flag.flag_1_wire;
                    }
                }
                else if (comboBox1.Text.Contains("Brivenor RS485-Interface"))
                {
                    // The RS485 interface takes an address in textBox1; the setting writes stop
                    // with Msg01 while it is enabled and empty. Conne_btn is not enabled in this
                    // branch.
                    textBox1.Enabled = true;

                    if (string.IsNullOrEmpty(comboBox1.Text))
                    {
                        DeviceInfo_conn.BackColor = Color.White;
                        Soft_info.BackColor = Color.White;
                        updted_DeviceInfo.BackColor = Color.White;
                        updted_SoftInfo.BackColor = Color.White;

                        DeviceInfo_conn.Text = "?";
                        Soft_info.Text = "?";
                        updted_DeviceInfo.Text = "?";
                        updted_SoftInfo.Text = "?";

                        MessageBox.Show(Msg04);
                    }
                    else
                    {
                        OW_flag = onewire_flag.flag_2_wire;
                    }

                }
            }
            else // Port is Open Error Message 
            {
                MessageBox.Show(MsgW10);
            }
        }
        private void textBox1_TextChanged(object sender, EventArgs e)
        {
 
        }

        /// Copy all the data of flash existing in the hex file to target program.
        /// Returns false, having shown MsgW11, when a record reaches beyond the flash.
        private bool read_to_Program()
        {
            int i, k;
            uint intended_target = 0;
            uint loop_count = 0;
            uint position;
            uint mark = 0;
            position = 0;

            // The whole file is read at once; a missing or unreadable file throws out of this
            // method and so out of DoWork.
            filelines1 = File.ReadAllLines(hexfilename);

            // Each line must be a complete record: ihex_readrec takes fixed substrings, so a blank
            // or short line throws ArgumentOutOfRangeException.
            for (i = 0; i < filelines1.Length; i++)
            {
                ihex_readrec(filelines1[i]);
                // Only type 0 and type 1 records are acted on and any other type is skipped, so no
                // address extension is applied and every record lands at its 16-bit load offset.
                if (ihex.rectyp == 0)       //type 0 data record
                {
                    // intended_target stays 0, so position equals the load offset. Example: a
                    // record with offset 0x0100 and length 0x10 fills write_buffer[0x0100] through
                    // [0x010F].
                    position = intended_target + ihex.loadofs;

                    // The record's end is checked, not its start: with a limit L, a 16-byte record
                    // starting at L - 8 ends at L + 8 and is rejected even though it starts inside
                    // the flash.
                    if ((position + ihex.reclen) > MAX_FLASHSIZE_BYTES)
                    {
                        // This runs on the worker thread, so the message is posted to the UI
                        // thread and the return does not wait for it.
                        this.BeginInvoke(new MethodInvoker(delegate
                        {
                            MessageBox.Show(MsgW11);
                        }));
                        return false;
                    }

                    // Copies the bytes ihex_readrec just left in single_line_data; mark stays 0,
                    // so the target index is position + k.
                    for (k = 0; k < ihex.reclen; k++)
                    {
                        write_buffer[position + k - mark] = single_line_data[k];
                    }
                    if ((position + ihex.reclen) > loop_count)
                    {
                        loop_count = position + ihex.reclen;
                    }

                }
                else if (ihex.rectyp == 1)  //type 1 data record
                {
                    // An end-of-file record stops parsing and later lines are ignored; a file with
                    // no such record also returns true after its last line.
                    break;
                }
            }
            return true;
        }

        /// Converts the information contained in a string in typical .hex format containing a single address programming information
        /// into n bytes. It also descrambles the received byte to generate the final checksum.
        /// This function will fill the struct ihex, which contains Array of data, checksum, length of received data, destination
        /// target address of the received data and the reception mode.
        private int ihex_readrec(string received)
        {
            int rlen = received.Length;
            int i;
            string str1;
            byte loadofset1, loadofset2;
            byte checksum = 0;

            // Fixed columns of a record: the colon at index 0 is not checked, characters 1-2 give
            // the byte count, 3-6 the load offset and 7-8 the type. Example: a line beginning
            // :10010000 gives reclen 0x10, loadofs 0x0100 and rectyp 0. Non-hex text makes Convert
            // throw FormatException.
            ihex.reclen = Convert.ToByte(received.Substring(1, 2), 16);
            ihex.loadofs = Convert.ToUInt16(received.Substring(3, 4), 16);
            ihex.rectyp = Convert.ToByte(received.Substring(7, 2), 16);

            loadofset1 = (byte)(ihex.loadofs & 0xFF);
            loadofset2 = (byte)((ihex.loadofs & 0xFF00) >> 8);
            checksum = (byte)(ihex.reclen + loadofset1 + loadofset2 + ihex.rectyp);

            // Data starts at index 9, two hex characters per byte, and goes into the shared
            // single_line_data that read_to_Program copies from; reclen can reach 255, so that
            // array needs at least 255 entries.
            for (i = 0; i < ihex.reclen; i++)
            {
                str1 = received.Substring(9 + i * 2, 2);
                single_line_data[i] = Convert.ToByte(str1, 16);
                checksum += (byte)(descrambler(single_line_data[i]));
            }

            // The record's own checksum follows the data at index 9 + 2 * reclen; for reclen 0x10
            // that is index 41.
            ihex.cksum = Convert.ToByte(received.Substring(9 + (ihex.reclen * 2), 2), 16);      //get checksum from the record

            return 1;
        }

        /// Programming Flow
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            this.BeginInvoke(new MethodInvoker(delegate
            {
                if (updted_DeviceInfo.Text == ("No applictaion firmware Present") || updted_DeviceInfo.Text == ("Keine Anwendungsfirmware vorhanden"))
                {
                 }
            }));

            // Every byte of the 0x5000-byte image starts as 0x27, so addresses that no data record
            // covers keep that value; write_buffer must hold at least 0x5000 bytes.
            for (int i = 0; i < 0x5000; i++) { write_buffer[i] = (byte)0x27; }

            init();
            // A file with a record beyond the flash stops here, before the device is touched.
            status_of_progress = read_to_Program();  //read hex file, parse and write the data to write_buffer
            // A parse failure falls through to the last else, which shows MsgE02 after
            // read_to_Program has already posted MsgW11.
            if (status_of_progress == true)
            {
                status_of_progress = false;
                // The shared counters are zeroed here, and a and b before each later step, so no
                // step starts from values that an earlier step or an earlier upgrade left behind.
                i = 0; j = 0; m = 0; k = 0;
                descram_data();     //descramble the hex data

                a = 0; b = 0;
                Concatenate_org_data();//descrambled data is concatenated and stored back in write_buffer which will be send to microcontroller

                a = 0; b = 0;
                Calculate_Checksum();

                a = 0; b = 0;
                Write_Descrambled_Hex_File();

                Thread.Sleep(100);
                // The comparison is exact, so only this precise text in product_verion skips the
                // jump to the bootloader.
                if(product_verion == "No applictaion firmware Present")
                {
                    status_of_progress = true;
                }
                else
                {
                    status_of_progress = Jump_to_bootloader();
                }
                // From here most steps run only if the one before returned true, each after a 100
                // ms pause. The first false ends the chain in its matching else, which calls
                // Clear_Buffer and posts tabPage1 back on together with that step's message.
                if (status_of_progress == true)
                {
                    
                    status_of_progress = false;
                    Thread.Sleep(100);
                    status_of_progress = check_firmware_version();
                    status_of_progress = true;
                    if (status_of_progress == true)
                    {
                        status_of_progress = false;

                        Thread.Sleep(100);
                        status_of_progress = COMMAND_CHECK_BLOCKLOAD();
                        if (status_of_progress == true)
                        {
                            status_of_progress = false;

                            Thread.Sleep(100);
                            status_of_progress = COMMAND_READ_SIGBYTES();
                            if (status_of_progress == true)
                            {
                                status_of_progress = false;

                                Thread.Sleep(100);
                                status_of_progress = COMMAND_SET_ADDRESS_TO_ERASE_LAST_PAGE();
                                if (status_of_progress == true)
                                {
                                    status_of_progress = false;

                                    Thread.Sleep(100);
                                    status_of_progress = COMMAND_SET_ADDRESS();
                                   
                                    Thread.Sleep(100);
                                    // The device order is erase, set address, block load, set
                                    // address again, block read, then exit, so the read starts
                                    // from the same address as the load.
                                    status_of_progress = COMMAND_CHIP_ERASE();
                                    if (status_of_progress == true)
                                    {
                                        status_of_progress = false;

                                        Thread.Sleep(100);
                                        status_of_progress = COMMAND_SET_ADDRESS();
                                        if (status_of_progress == true)
                                        {
                                            status_of_progress = false;

                                            Thread.Sleep(100);
                                            status_of_progress = COMMAND_START_BLOCKLOAD();

                                            if (status_of_progress == true)
                                            {
                                                status_of_progress = false;

                                                Thread.Sleep(100);
                                                status_of_progress = COMMAND_SET_ADDRESS();
                                                if (status_of_progress == true)
                                                {
                                                    status_of_progress = false;

                                                    Thread.Sleep(100);
                                                    status_of_progress = COMMAND_START_BLOCKREAD();
                                                    if (status_of_progress == true)
                                                    {
                                                        status_of_progress = false;
                                                        Thread.Sleep(100);
                                                        status_of_progress = COMMAND_EXIT_BOOTLOADER();
                                                        if(status_of_progress == true)
                                                        {
                                                            // On success the buffers are reset as Clear_Buffer
                                                            // does and write_buffer is refilled with 0x27, so
                                                            // the next upgrade starts from the same image; no
                                                            // message is posted and tabPage1 is not touched
                                                            // here.
                                                            for (int i = 0; i < 0x5000; i++) { write_buffer[i] = (byte)0x27; }
                                                            Array.Clear(read_buffer, 0, 0x4000);//clear read buffer array
                                                            Array.Clear(descrambled_buffer, 0, 0x4000);//clear descramble buffer array
                                                            Array.Clear(verify_buffer, 0, 0x4000);//clear verify buffer array
                                                            jj = 0; ii = 0; ll = 0;
                                                            final_string = null;
                                                            Thread.Sleep(100);

                                                        }
                                                        else 
                                                        {
                                                            // The exit command failed: buffers are cleared,
                                                            // tabPage1 is re-enabled and MsgE09 is shown on the
                                                            // UI thread.
                                                            Clear_Buffer(); 
                                                            this.BeginInvoke(new MethodInvoker(delegate
                                                            { 
                                                                tabPage1.Enabled = true;
                                                                MessageBox.Show(MsgE09);
                                                            }));
                                                        }

                                                    }
                                                    else 
                                                    {
                                                        Clear_Buffer(); 
                                                        this.BeginInvoke(new MethodInvoker(delegate
                                                        { 
                                                            tabPage1.Enabled = true;
                                                            MessageBox.Show(MsgE08); 
                                                        }));
                                                        }

                                                }

                                                else 
                                                { 
                                                    // MsgE07 is shown for both COMMAND_SET_ADDRESS
                                                    // failures, the one before block read here and the
                                                    // one before block load below.
                                                    Clear_Buffer();
                                                    this.BeginInvoke(new MethodInvoker(delegate
                                                    {
                                                        tabPage1.Enabled = true;
                                                        MessageBox.Show(MsgE07);
                                                    }));
                                                
                                                }
                                               
                                            }

                                            else 
                                            { 
                                                // A block-load failure also resets the four
                                                // device-info labels to "?" on white and shows
                                                // MsgE01 followed by MsgE06.
                                                Clear_Buffer(); 
                                                this.BeginInvoke(new MethodInvoker(delegate
                                                { 
                                                    tabPage1.Enabled = true;                                               
                                                    DeviceInfo_conn.BackColor = Color.White;
                                                    Soft_info.BackColor = Color.White;
                                                    updted_DeviceInfo.BackColor = Color.White;
                                                    updted_SoftInfo.BackColor = Color.White;

                                                    DeviceInfo_conn.Text = "?";
                                                    Soft_info.Text = "?";
                                                    updted_DeviceInfo.Text = "?";
                                                    updted_SoftInfo.Text = "?";
                                                    MessageBox.Show(MsgE01);
                                                    MessageBox.Show(MsgE06);
                                                }));
                                                
                                            }
                                            
                                        }

                                        else 
                                        {
                                            Clear_Buffer();
                                            this.BeginInvoke(new MethodInvoker(delegate
                                            {
                                                tabPage1.Enabled = true;
                                                MessageBox.Show(MsgE07);
                                            }));
                                        
                                        }

                                    }
                                    else 
                                    {
                                        // MsgE11 is shown both when chip erase fails and, below,
                                        // when setting the address for the last-page erase fails.
                                        Clear_Buffer();
                                        this.BeginInvoke(new MethodInvoker(delegate
                                        { 
                                            tabPage1.Enabled = true;
                                            MessageBox.Show(MsgE11); 
                                        }));
                                    
                                    }
                                   
                                }

                                else 
                                { 
                                    Clear_Buffer(); 
                                    this.BeginInvoke(new MethodInvoker(delegate
                                    { 
                                        tabPage1.Enabled = true;
                                        MessageBox.Show(MsgE11); 
                                    }));
                                
                                }
                                
                            }
                            else 
                            { 
                                Clear_Buffer(); 
                                this.BeginInvoke(new MethodInvoker(delegate
                                { 
                                    tabPage1.Enabled = true;
                                    MessageBox.Show(Msg12); 
                                }));
                            
                            }
                            
                        }
                        else 
                        {
                            Clear_Buffer(); 
                            this.BeginInvoke(new MethodInvoker(delegate
                            { 
                                tabPage1.Enabled = true;
                                MessageBox.Show(MsgE05); 
                            }));
                        
                        }
                    }
                    else 
                    { 
                        Clear_Buffer(); 
                        this.BeginInvoke(new MethodInvoker(delegate
                        { 
                            tabPage1.Enabled = true;
                            MessageBox.Show(MsgE04); 
                        }));
                    
                    }
                }

                else 
                { 
                    Clear_Buffer(); 
                    this.BeginInvoke(new MethodInvoker(delegate
                    { 
                        tabPage1.Enabled = true;
                        MessageBox.Show(MsgE03); 
                    }));
                
                }
            }

            else 
            { 
                // Reached when read_to_Program returns false; no processing step or device command
                // has run.
                Clear_Buffer(); 
                this.BeginInvoke(new MethodInvoker(delegate
                { 
                    tabPage1.Enabled = true;
                    MessageBox.Show(MsgE02); 
                }));            
                
            }
        }

 

        private void Status_update()
        {
            // callback is fixed to Param+Status, so the third case is the one that runs: both
            // labels turn green and read Active, and both tab pages are enabled.
            string callback = "Param+Status";

            switch (callback)
            {
                case ("Status"):
                    // Each case posts its changes with BeginInvoke, so they apply on the UI thread
                    // after this method has returned.
                    this.BeginInvoke(new MethodInvoker(delegate
                    {
                        label39.ForeColor = Color.Green;
                        if (label39.Text != "Active")
                        {
                            label39.Text = "Active";
                            lab39_IsInact = false;
                            tabPage5.Enabled = true;
                            timer1.Enabled = true;
                        }


                        label41.ForeColor = Color.Red;
                        label41.Text = "Inactive";

                        lab41_IsInact = true;
                        tabPage4.Enabled = false;

                    }));
                    break;

                case ("Param"):
                    this.BeginInvoke(new MethodInvoker(delegate
                    {
                        label41.ForeColor = Color.Green;
                        label41.Text = "Active";
                        lab41_IsInact = false;
                        tabPage4.Enabled = true;
                       
                        label39.ForeColor = Color.Red;
                        label39.Text = "Inactive";
                        lab39_IsInact = true;
                        tabPage5.Enabled = false;

                        If_Inactive();
                    }));
                    break;

                case ("Param+Status"):
                    this.BeginInvoke(new MethodInvoker(delegate
                    {
                        label41.ForeColor = Color.Green;
                        label39.ForeColor = Color.Green;
                        // timer1 is started and tabPage5 enabled only when label39 changes to
                        // Active, so a repeated call leaves a timer that was stopped elsewhere
                        // stopped.
                        if (label39.Text != "Active")
                        {
                            label39.Text = "Active";
                            lab39_IsInact = false;
                            tabPage5.Enabled = true;
                            timer1.Enabled = true;
                        }
                        
                        label41.Text = "Active";
                        lab41_IsInact = false;
                        tabPage4.Enabled = true;

                    }));
                    break;
            }

            int err = 0;

            if (err > 0)
            {
                if ((err == -1) || (err == 1) || (err == 15))
                {
                    validate_error = err;
                    validate3_err = true;
                    this.BeginInvoke(new MethodInvoker(delegate
                    {
                        label16.Visible = true;
                        if (De == true)
                        {
                            label16.Text = Lic_error_De(err);
                        }
                        else
                        {
                            label16.Text = Lic_error_En(err);
                        }

                    }));
                }
            }
        }


        /// <summary>
        /// Writes the value in Setpoint_txt to the device as a signed 16-bit register and reads it
        /// back to confirm. The register is the limiter one when LnC equals LIMITER, else
        /// AO_setTemp. Failures add to errorcount instead of throwing; an empty address only shows
        /// Msg01, and an empty field or bad value also shows a message.
        /// </summary>
        private void S_TemperatureSetpoint()
        {
            if (serialPort1.IsOpen)
            {
                string Value;
                byte[] message = new byte[8];
                ushort[] response_buffer = new ushort[10];
                ushort[] response_buffer_EE = new ushort[10];
                int j = 0;

                // An empty address stops here only while textBox1 is enabled, that is in RS485
                // mode, and it is not counted in errorcount.
                if ((this.textBox1.Text == "") && (this.textBox1.Enabled == true))
                {
                    MessageBox.Show(Msg01);
                    return;
                }
                // In two-wire mode a one-character deviceID gets a leading zero, so 5 becomes 05;
                // the field keeps the change for later calls.
                if ((this.OW_flag == onewire_flag.flag_2_wire) && (deviceID.Length == 1))
                {
                    deviceID = "0" + deviceID;
                }


                // An empty field passes here only while the box is disabled; TryParse then fails,
                // checkval becomes long.MaxValue and the value is rejected with MsgW04.
                if ((this.Setpoint_txt.Text == "") && (this.Setpoint_txt.Enabled == true))
                {
                    errorcount++;
                    MessageBox.Show(Msg05);
                    return;
                }

                // Invoke reads the text on the UI thread. Text that is no decimal integer within a
                // long counts as out of range. Reading into a long first lets the range check
                // reject values that would overflow Int16.
                Setpoint_txt.Invoke((MethodInvoker)(() => { checkval = long.TryParse(Setpoint_txt.Text, out long value) ? value : long.MaxValue; }));

                // Accepts -32767 through 32767: -32768 fits Int16 but fails the strict lower
                // bound. Example: 40000 and abc both end at MsgW04.
                if ((checkval < 32768) && (checkval > -32768))
                {
                    Setpoint_txt.Invoke((MethodInvoker)(() => { setpoint = Convert.ToInt16(Setpoint_txt.Text); }));
                    // ToString("X") gives four two's-complement digits for negatives and no
                    // leading zeros for positives, hence the padding. Examples: 100 gives 64,
                    // padded to 0064; -5 gives FFFB unchanged; 0 gives 0, padded to 0000.
                    string hexValue = setpoint.ToString("X");
                    if (hexValue.Length == 3)
                    {
                        hexValue = "0" + hexValue;
                    }
                    else if (hexValue.Length == 2)
                    {
                        hexValue = "00" + hexValue;
                    }
                    else if (hexValue.Length == 1)
                    {
                        hexValue = "000" + hexValue;
                    }

                    // The four digits are split into high and low byte text, each with a leading
                    // space, so 100 becomes " 00 64", the text form passed to Build_MODBUS_Frame.
                    string setpoint1 = hexValue.Substring(0, 2);
                    string setpoint2 = hexValue.Substring(2);
                    setpoint2 = " " + setpoint2;
                    Value = " " + setpoint1 + setpoint2;


                    if (LnC == LIMITER)
                    {
                        message = Build_MODBUS_Frame(FC06, AO_setLimiterTemp, Value);
                    }
                    else
                    {
                        message = Build_MODBUS_Frame(FC06, AO_setTemp, Value);
                    }

                    try
                    {
                        // Posted to the UI thread, so the timer may stop only after the write
                        // below has begun; this method never restarts it.
                        this.BeginInvoke(new MethodInvoker(delegate
                        {
                            timer1.Enabled = false;
                        }));
                        // Stale input is dropped so the reads below see only this exchange. Each
                        // ReadByte waits up to 3000 ms, and a timeout throws into the catch, which
                        // counts one error.
                        this.serialPort1.DiscardOutBuffer();
                        this.serialPort1.DiscardInBuffer();
                        this.serialPort1.ReadTimeout = 3000;
                        this.serialPort1.Write(message, 0, 8);
                        // In one-wire mode incoming bytes are discarded up to and including the
                        // first one equal to the last byte of the sent frame, and only then is the
                        // reply read; if no such byte arrives the read times out into the catch.
                        if (this.OW_flag == onewire_flag.flag_1_wire)
                        {
                            while ((ushort)serialPort1.ReadByte() != message[7]) ;
                        }
                        // Eight bytes are read, the length of a Modbus RTU reply to a
                        // single-register write: address, function, register (2), value (2), CRC
                        // (2).
                        for (j = 0; j < 8; j++)
                        {
                            response_buffer[j] = (ushort)serialPort1.ReadByte();
                        }

                        // Cleared again so that bytes after the eight cannot shift the read-back
                        // reply; the 70 ms pause separates the two requests.
                        this.serialPort1.DiscardOutBuffer();
                        this.serialPort1.DiscardInBuffer();
                        Thread.Sleep(70);

                        // The read-back requests the one register that was written.
                        message = Build_MODBUS_Frame(FC03, LnC == LIMITER ? AO_setLimiterTemp : AO_setTemp, One);
                        this.serialPort1.Write(message, 0, 8);
                        if (this.OW_flag == onewire_flag.flag_1_wire)
                        {
                            while ((ushort)serialPort1.ReadByte() != message[7]) ;
                        }
                        // Seven bytes make up a one-register read reply: address, function, byte
                        // count, value (2), CRC (2).
                        for (j = 0; j < 7; j++)
                        { response_buffer_EE[j] = (ushort)serialPort1.ReadByte(); }
                        // Bytes 4-5 of the write reply and bytes 3-4 of the read reply both hold
                        // the register value. Only a match resets the field's background to white;
                        // a mismatch counts one error and leaves the colour as it was.
                        if ((response_buffer[4] == response_buffer_EE[3]) && (response_buffer[5] == response_buffer_EE[4]))
                        {
                            this.BeginInvoke(new MethodInvoker(delegate
                            {
                                Setpoint_txt.BackColor = Color.White;
                            }));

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
                    // Out-of-range or non-numeric input counts one error and shows MsgW04 before
                    // any frame is sent.
                    errorcount++;
                    MessageBox.Show(MsgW04);
                    return;
                }
            }
            else 
            {
                // With the port closed nothing is sent and no message is shown; only errorcount
                // records it.
                errorcount++;
            }
        }

        /// <summary>
        /// Same sequence as S_TemperatureSetpoint for hysteresis. It writes register 0x0003 when
        /// LnC is 4, otherwise 0x0001, and reads back the same register.
        /// </summary>
        private void S_Hysteresis()
        {
            if (serialPort1.IsOpen)
            {
                string Value;
                byte[] message = new byte[8];
                ushort[] response_buffer = new ushort[10];
                ushort[] response_buffer_EE = new ushort[10];
                int j = 0;

                if ((this.textBox1.Text == "") && (this.textBox1.Enabled == true))
                {
                    MessageBox.Show(Msg01);
                    return;
                }
                if ((this.OW_flag == onewire_flag.flag_2_wire) && (deviceID.Length == 1))
                {
                    deviceID = "0" + deviceID;
                }

                if ((this.Hyste_txt.Text == "") && (this.Hyste_txt.Enabled == true))
                {
                    errorcount++;
                    MessageBox.Show(Msg05);
                    return;
                }

                // Same parsing and -32767 to 32767 range as the temperature setpoint; the result
                // goes into the shared setpoint field.
                Hyste_txt.Invoke((MethodInvoker)(() => { checkval = long.TryParse(Hyste_txt.Text, out long value) ? value : long.MaxValue; }));

                if ((checkval < 32768) && (checkval > -32768))
                {
                    Hyste_txt.Invoke((MethodInvoker)(() => { setpoint = Convert.ToInt16(Hyste_txt.Text); }));
                    string hexValue = setpoint.ToString("X");

                    if (hexValue.Length == 3)
                    {
                        hexValue = "0" + hexValue;
                    }
                    else if (hexValue.Length == 2)
                    {
                        hexValue = "00" + hexValue;
                    }
                    else if (hexValue.Length == 1)
                    {
                        hexValue = "000" + hexValue;
                    }

                    string Hysteresis1 = hexValue.Substring(0, 2);
                    string Hysteresis2 = hexValue.Substring(2);
                    Hysteresis2 = " " + Hysteresis2;
                    Value = " " + Hysteresis1 + Hysteresis2;

                    if (LnC == LIMITER)
                    {
                        message = Build_MODBUS_Frame(FC06, AO_setLimiterHysteresis, Value);
                    }
                    else
                    {
                        message = Build_MODBUS_Frame(FC06, AO_setHysteresis, Value);
                    }
                    try
                    {
                        this.BeginInvoke(new MethodInvoker(delegate
                        {
                            timer1.Enabled = false;
                        }));
                        this.serialPort1.DiscardOutBuffer();
                        this.serialPort1.DiscardInBuffer();
                        this.serialPort1.ReadTimeout = 3000;
                        this.serialPort1.Write(message, 0, (8));
                        if (this.OW_flag == onewire_flag.flag_1_wire)
                        {
                            while ((ushort)serialPort1.ReadByte() != message[7]) ;
                        }
                        for (j = 0; j < 8; j++)
                        {
                            response_buffer[j] = (ushort)serialPort1.ReadByte();
                        }

                        this.serialPort1.DiscardOutBuffer();
                        this.serialPort1.DiscardInBuffer();
                        // Waits 100 ms before the read-back, against 70 ms in
                        // S_TemperatureSetpoint.
                        Thread.Sleep(100);

                        message = Build_MODBUS_Frame(FC03, LnC == LIMITER ? AO_setLimiterHysteresis : AO_setHysteresis, One);
                        this.serialPort1.Write(message, 0, 8);
                        if (this.OW_flag == onewire_flag.flag_1_wire)
                        {
                            while ((ushort)serialPort1.ReadByte() != message[7]) ;
                        }
                        for (j = 0; j < 7; j++)
                        { response_buffer_EE[j] = (ushort)serialPort1.ReadByte(); }
                        // A differing byte counts one error; unlike S_TemperatureSetpoint, a match
                        // changes no background colour.
                        if ((response_buffer[4] != response_buffer_EE[3]) || (response_buffer[5] != response_buffer_EE[4]))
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
                    errorcount++;
                    MessageBox.Show(MsgW04);
                    return;
                }



            }
            else
            {
                errorcount++;
            }
        }

        /// <summary>
        /// Same write, read-back and error counting as S_TemperatureSetpoint, applied to
        /// highWar_txt but always to AO_setHiWarningIntTemp, whatever LnC holds; a match changes no
        /// colour.
        /// </summary>
        private void S_High_Warning_Int_Temp()
        {
            if (serialPort1.IsOpen)
            {
                string Value;
                byte[] message = new byte[8];
                ushort[] response_buffer = new ushort[10];
                ushort[] response_buffer_EE = new ushort[10];
                int j = 0;

                if ((this.textBox1.Text == "") && (this.textBox1.Enabled == true))
                {
                    MessageBox.Show(Msg01);
                    return;
                }
                if ((this.OW_flag == onewire_flag.flag_2_wire) && (deviceID.Length == 1))
                {
                    deviceID = "0" + deviceID;
                }

                if ((this.highWar_txt.Text == "") && (this.highWar_txt.Enabled == true))
                {
                    errorcount++;
                    MessageBox.Show(Msg05);
                    return;
                }
                highWar_txt.Invoke((MethodInvoker)(() => { checkval = long.TryParse(highWar_txt.Text, out long value) ? value : long.MaxValue; }));

                if ((checkval < 32768) && (checkval > -32768))
                {
                    highWar_txt.Invoke((MethodInvoker)(() => { setpoint = Convert.ToInt16(highWar_txt.Text); }));
                    string hexValue = setpoint.ToString("X");
                    if (hexValue.Length == 3)
                    {
                        hexValue = "0" + hexValue;
                    }
                    else if (hexValue.Length == 2)
                    {
                        hexValue = "00" + hexValue;
                    }
                    else if (hexValue.Length == 1)
                    {
                        hexValue = "000" + hexValue;
                    }

                    // Example: -20 gives FFEC, sent as " FF EC".
                    string RTD1 = hexValue.Substring(0, 2);
                    string RTD2 = hexValue.Substring(2);
                    RTD2 = " " + RTD2;
                    Value = " " + RTD1 + RTD2;

                    message = Build_MODBUS_Frame(FC06, AO_setHiWarningIntTemp, Value);
                    try
                    {
                        this.BeginInvoke(new MethodInvoker(delegate
                        {
                            timer1.Enabled = false;

                        }));
                        this.serialPort1.DiscardOutBuffer();
                        this.serialPort1.DiscardInBuffer();
                        this.serialPort1.ReadTimeout = 3000;
                        this.serialPort1.Write(message, 0, (8));
                        if (this.OW_flag == onewire_flag.flag_1_wire)
                        {
                            while ((ushort)serialPort1.ReadByte() != message[7]) ;
                        }
                        for (j = 0; j < 8; j++)
                        {
                            response_buffer[j] = (ushort)serialPort1.ReadByte();
                        }

                        this.serialPort1.DiscardOutBuffer();
                        this.serialPort1.DiscardInBuffer();

                        Thread.Sleep(100);
                        message = Build_MODBUS_Frame(FC03, AO_setHiWarningIntTemp, One);
                        this.serialPort1.Write(message, 0, 8);
                        if (this.OW_flag == onewire_flag.flag_1_wire)
                        {
                            while ((ushort)serialPort1.ReadByte() != message[7]) ;
                        }
                        for (j = 0; j < 7; j++)
                        { response_buffer_EE[j] = (ushort)serialPort1.ReadByte(); }
                        // A timeout in either ReadByte loop above lands in the catch and counts
                        // once, the same as a mismatch here.
                        if ((response_buffer[4] != response_buffer_EE[3]) || (response_buffer[5] != response_buffer_EE[4]))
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
                    errorcount++;
                    MessageBox.Show(MsgW04);
                    return;
                }
            }
            else
            {
                errorcount++;
            }
        }

        /// <summary>
        /// Mirrors S_High_Warning_Int_Temp for lowWar_txt and AO_setLoWarningIntTemp, and is also
        /// independent of LnC.
        /// </summary>
        private void S_Low_Warning_Int_Temp()
        {


            if (serialPort1.IsOpen)
            {
                string Value;
                byte[] message = new byte[8];
                ushort[] response_buffer = new ushort[10];
                ushort[] response_buffer_EE = new ushort[10];
                int j = 0;

                if ((this.textBox1.Text == "") && (this.textBox1.Enabled == true))
                {
                    MessageBox.Show(Msg01);
                    return;
                }
                if ((this.OW_flag == onewire_flag.flag_2_wire) && (deviceID.Length == 1))
                {
                    deviceID = "0" + deviceID;
                }


                if ((this.lowWar_txt.Text == "") && (this.lowWar_txt.Enabled == true))
                {
                    errorcount++;
                    MessageBox.Show(Msg05);
                    return;
                }

                lowWar_txt.Invoke((MethodInvoker)(() => { checkval = long.TryParse(lowWar_txt.Text, out long value) ? value : long.MaxValue; }));

                if ((checkval < 32768) && (checkval > -32768))
                {
                    lowWar_txt.Invoke((MethodInvoker)(() => { setpoint = Convert.ToInt16(lowWar_txt.Text); }));
                    string hexValue = setpoint.ToString("X");
                    if (hexValue.Length == 3)
                    {
                        hexValue = "0" + hexValue;
                    }
                    else if (hexValue.Length == 2)
                    {
                        hexValue = "00" + hexValue;
                    }
                    else if (hexValue.Length == 1)
                    {
                        hexValue = "000" + hexValue;
                    }

                    string lowWar1 = hexValue.Substring(0, 2);
                    string lowWar2 = hexValue.Substring(2);
                    lowWar2 = " " + lowWar2;
                    // Example: 7 is padded to 0007 and sent as " 00 07".
                    Value = " " + lowWar1 + lowWar2;

                    message = Build_MODBUS_Frame(FC06, AO_setLoWarningIntTemp, Value);
                    try
                    {
                        this.BeginInvoke(new MethodInvoker(delegate
                        {
                            timer1.Enabled = false;
                        }));
                        this.serialPort1.DiscardOutBuffer();
                        this.serialPort1.DiscardInBuffer();
                        this.serialPort1.ReadTimeout = 3000;
                        this.serialPort1.Write(message, 0, (8));
                        if (this.OW_flag == onewire_flag.flag_1_wire)
                        {
                            while ((ushort)serialPort1.ReadByte() != message[7]) ;
                        }
                        for (j = 0; j < 8; j++)
                        {
                            response_buffer[j] = (ushort)serialPort1.ReadByte();
                        }

                        this.serialPort1.DiscardOutBuffer();
                        this.serialPort1.DiscardInBuffer();

                        Thread.Sleep(100);
                        message = Build_MODBUS_Frame(FC03, AO_setLoWarningIntTemp, One);
                        this.serialPort1.Write(message, 0, 8);
                        if (this.OW_flag == onewire_flag.flag_1_wire)
                        {
                            while ((ushort)serialPort1.ReadByte() != message[7]) ;
                        }
                        for (j = 0; j < 7; j++)
                        { response_buffer_EE[j] = (ushort)serialPort1.ReadByte(); }
                        // Either differing byte counts one error; a matching reply leaves
                        // lowWar_txt as it is.
                        if ((response_buffer[4] != response_buffer_EE[3]) || (response_buffer[5] != response_buffer_EE[4]))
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
                    errorcount++;
                    MessageBox.Show(MsgW04);
                    return;
                }
            }
            else
            {
                // A closed port counts one error with no message, as in the other setting writes.
                errorcount++;
            }
        }



    }

}
