/*
 * Handles the main form's UI events and drives a byte-level serial protocol that connects to a
 * device, reads its identity, and writes, reads back and verifies a 16384-byte image. Connecting
 * runs on backgroundWorker2: interfaces are validated, Check_Commnication probes for a three-byte
 * reply and falls back to a MODBUS version query, and a timer then repeats Status_update. The
 * COMMAND_ methods send a command byte plus arguments on serialPort1. When OW_flag is one-wire,
 * they wait for sent bytes to be echoed before going on, and most end by expecting 0x0d as
 * acknowledgement. Block load and block read share the form fields write_buffer and read_buffer
 * and the running indexes jj and ll, and they report progress through backgroundWorker1.
 * Disconnect undoes the connect state: it stops the status timer, closes the port and resets the
 * info labels.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using ValteRo.Properties;
using System.IO.Ports;
using System.Threading;
using System.Management;
using System.Reflection;
using System.Resources;

namespace ValteRo
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Hover styling gives the fill and border the same light grey, so the border blends in,
        /// and switches the left icon to its red variant. The values go into the Idle* properties,
        /// not into a separate hover state.
        /// </summary>
        private void bunifuButton3_MouseHover(object sender, EventArgs e)
        {
            bunifuButton3.IdleFillColor = Color.FromArgb(217, 218, 219);
            bunifuButton3.IdleBorderColor = Color.FromArgb(217, 218, 219);
            bunifuButton3.IdleIconLeftImage = Resources.Param_red;
            bunifuButton3.ForeColor = Color.Black;
        }

        /// <summary>
        /// Same hover styling as bunifuButton3, with the device-status icon.
        /// </summary>
        private void bunifuButton4_MouseHover(object sender, EventArgs e)
        {
            bunifuButton4.IdleFillColor = Color.FromArgb(217, 218, 219);
            bunifuButton4.IdleBorderColor = Color.FromArgb(217, 218, 219);
            bunifuButton4.IdleIconLeftImage = Resources.device_status_red;
            bunifuButton4.ForeColor = Color.Black;
        }

        /// <summary>
        /// Maximizes the window and swaps this button for bunifuImageButton4, whose tooltip reads
        /// Restore Down, so only one of the two is visible at a time.
        /// </summary>
        private void bunifuImageButton6_Click(object sender, EventArgs e)
        {
            WindowState = FormWindowState.Maximized;

            bunifuImageButton6.Visible = false;
            bunifuImageButton4.Visible = true;
        }

        private void bunifuButton5_Click(object sender, EventArgs e)
        {

            bunifuPages1.SelectedTab = tabPage2;
        }

        /// <summary>
        /// Lets through only digits, backspace and the minus sign; setting Handled drops any other
        /// typed character. The minus sign is accepted at any position and more than once, so text
        /// such as 1-2 can still be typed.
        /// </summary>
        private void Setpoint_txt_KeyPress_1(object sender, KeyPressEventArgs e)
        {
            if (!((e.KeyChar >= '0' && e.KeyChar <= '9') || e.KeyChar == (char)Keys.Back || e.KeyChar == '-'))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Same digit, backspace and minus filter as Setpoint_txt.
        /// </summary>
        private void Hyste_txt_KeyPress_1(object sender, KeyPressEventArgs e)
        {
            if (!((e.KeyChar >= '0' && e.KeyChar <= '9') || e.KeyChar == (char)Keys.Back  || e.KeyChar == '-'))
            {
                e.Handled = true;
            }
        }

        private void bunifuImageButton1_MouseMove(object sender, MouseEventArgs e)
        {

        }

        private void bunifuImageButton7_MouseMove(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// Same digit, backspace and minus filter as Setpoint_txt.
        /// </summary>
        private void highWar_txt_KeyPress_1(object sender, KeyPressEventArgs e)
        {
            if (!((e.KeyChar >= '0' && e.KeyChar <= '9') || e.KeyChar == (char)Keys.Back || e.KeyChar == '-'))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Same digit, backspace and minus filter as Setpoint_txt.
        /// </summary>
        private void lowWar_txt_KeyPress_1(object sender, KeyPressEventArgs e)
        {
            if (!((e.KeyChar >= '0' && e.KeyChar <= '9') || e.KeyChar == (char)Keys.Back || e.KeyChar == '-'))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Same digit, backspace and minus filter as Setpoint_txt.
        /// </summary>
        private void HighWarPro_txt_KeyPress_1(object sender, KeyPressEventArgs e)
        {
            if (!((e.KeyChar >= '0' && e.KeyChar <= '9') || e.KeyChar == (char)Keys.Back || e.KeyChar == '-'))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Same digit, backspace and minus filter as Setpoint_txt.
        /// </summary>
        private void LowWarPro_txt_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!((e.KeyChar >= '0' && e.KeyChar <= '9') || e.KeyChar == (char)Keys.Back || e.KeyChar == '-'))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Sends command 0x41 followed by a two-byte address, high byte first; both address bytes
        /// keep their default zero, so the address sent is 0x0000. In one-wire mode each byte comes
        /// back as an echo, and each while loop reads and drops bytes until that echo appears. The
        /// next byte is the device's answer: 0x0d gives true, anything else false. A read that
        /// waits longer than 5000 ms throws TimeoutException, which is caught, so the method then
        /// returns false.
        /// </summary>
        private bool COMMAND_SET_ADDRESS()
        {
            byte[] write_buff = new byte[] { 0x41 };
            byte[] write_address_HighByte = new byte[1];
            byte[] write_address_LowByte = new byte[1];

            UInt16[] spi_read_data_1 = new UInt16[10];
            bool status = false;
            try
            {
                serialPort1.DiscardOutBuffer();
                serialPort1.DiscardInBuffer();
                serialPort1.ReadTimeout = 5000;
                serialPort1.Write(write_buff, 0, 1);
                if (OW_flag == onewire_flag.flag_1_wire)
                {
                    while ((UInt16)(serialPort1.ReadByte()) != 0x41);
                }
                Array.Clear(spi_read_data_1, 0, 9);
                serialPort1.Write(write_address_HighByte, 0, 1);
                if (OW_flag == onewire_flag.flag_1_wire)
                {
                    while ((UInt16)(serialPort1.ReadByte()) != 0x00);
                }
                serialPort1.Write(write_address_LowByte, 0, 1);
                if (OW_flag == onewire_flag.flag_1_wire)
                {
                    while ((UInt16)(serialPort1.ReadByte()) != 0x00);

                }
                spi_read_data_1[0] = (UInt16)serialPort1.ReadByte();
                if (spi_read_data_1[0] == 0x0d)
                {
                    status = true;
                }
                else
                {
                    status = false;
                }
            }
            catch (Exception)
            {
            }
            return status;
        }


        /// <summary>
        /// Sends write_buffer to the device as 128 blocks of 128 bytes, 16384 bytes in all. Each
        /// block is command 0x42, the length 0x00 0x80 (128, high byte first), 0x46 and then the
        /// data, after which the method waits for 0x0d before the next block. Any exception,
        /// including a 5000 ms read timeout, ends the transfer and returns false; true means all
        /// 128 blocks were acknowledged.
        /// </summary>
        private bool COMMAND_START_BLOCKLOAD()
        {           
                Block_time_out_flag = 100000;
                // Scales the block counter into progress from 0 to 50: for the last block, ii =
                // 127 gives 0.4015748 × 127 = 50.9999996, which the cast to short truncates to 50.
                // Block read then continues from 51.
                double scalar = 0.4015748;
                short progress;
                int k;
                byte[] write_buff = new byte[] { 0x42 };
                byte[] write_big_buff = new byte[] { 0x00, 0x80 };
                byte[] cmd_issue = new byte[] { 0x46 };
                byte[] data_buff = new byte[] { 0x46 };
                byte[] read_buffer = new byte[] { 0x46 };
                UInt16[] write_dummy = new UInt16[129];
                bool status = false;
            try
                 {  
                
                serialPort1.DiscardOutBuffer();
                serialPort1.DiscardInBuffer();
                serialPort1.ReadTimeout = 5000;
                Array.Clear(write_dummy, 0, 129);
                // ii is a form field, not a local, so its value after the loop stays visible to
                // the rest of the class.
                for (ii = 0; ii < 128; ii++)
                {
                    serialPort1.DiscardOutBuffer();
                    serialPort1.DiscardInBuffer();
                    serialPort1.Write(write_buff, 0, 1);
                    serialPort1.Write(write_big_buff, 0, 2);
                    serialPort1.Write(cmd_issue, 0, 1);
                    for (k = 0; k < 128; k++)
                    {
                        // jj indexes write_buffer across all blocks and is not reset here.
                        // Starting from 0 on entry, it sends write_buffer[0] through
                        // write_buffer[16383].
                        data_buff[0] = write_buffer[jj];
                        serialPort1.Write(data_buff, 0, 1);
                        // In one-wire mode this loop drops received bytes until the echo of this
                        // data byte arrives; an echo that never comes ends in a timeout exception.
                        if (OW_flag == onewire_flag.flag_1_wire)
                        {
                            while ((UInt16)(serialPort1.ReadByte()) != data_buff[0]) ;
                        }
                        jj++;
                    }
                    // Waits for the block acknowledgement 0x0d in both modes; any other bytes
                    // received before it are read and dropped.
                    while ((UInt16)(serialPort1.ReadByte()) != 0x0d)
                        ;
                    progress = (short)(scalar * ii);
                    // ReportProgress throws InvalidOperationException when backgroundWorker1 does
                    // not have WorkerReportsProgress set, and the catch below would then turn that
                    // into false.
                    backgroundWorker1.ReportProgress(progress);

                }
                status = true;
             }
                catch
                {
                    status = false;
                }
           return status;
        }
        /// <summary>
        /// Reads the 16384-byte image back from the device and compares it with write_buffer. It
        /// sends 0x67, the length 0x40 0x00 (16384, high byte first) and 0x46, waiting for each
        /// echo in one-wire mode, then reads 16384 bytes. On a full match it shows Msg07 and
        /// returns true. On the first mismatch it sets the address, calls COMMAND_CHIP_ERASE, shows
        /// MsgE16 and returns false. Exceptions are swallowed and also give false.
        /// </summary>
        private bool COMMAND_START_BLOCKREAD()
            {  
            short ctr = 0;
                short progress;
                int k;
                byte[] write_buff = new byte[] { 0x67 };     
                byte[] write_big_buff = new byte[] { 0x40, 0x00 };
                byte[] cmd_issue = new byte[] { 0x46 };
                byte[] data_buff = new byte[] { 0x46 };
                byte[] read_buffer = new byte[] { 0x46 };
                bool read_status = false;
                bool verify_status = false;
                // this.read_buffer is the form field, separate from the local read_buffer declared
                // above; the field is cleared over 16384 entries before the read.
                Array.Clear(this.read_buffer, 0, 16384);
            try
            {
                serialPort1.DiscardOutBuffer();
                serialPort1.DiscardInBuffer();
                serialPort1.ReadTimeout = 5000;

                serialPort1.Write(write_buff, 0, 1);
                if (OW_flag == onewire_flag.flag_1_wire)
                {
                    while ((UInt16)(serialPort1.ReadByte()) != 0x67) ;
                }
                serialPort1.Write(write_big_buff, 0, 2);
                if (OW_flag == onewire_flag.flag_1_wire)
                {
                    while ((UInt16)(serialPort1.ReadByte()) != 0x40) ;
                    while ((UInt16)(serialPort1.ReadByte()) != 0x00) ;
                }
                serialPort1.Write(cmd_issue, 0, 1);
                if (OW_flag == onewire_flag.flag_1_wire)
                {
                    while ((UInt16)(serialPort1.ReadByte()) != 0x46) ;
                }
                for (k = 0; k < 16384; k++)
                {
                    // Bytes are stored from index ll, a field not reset here, while the comparison
                    // below reads from index 0, so the two line up only when ll is 0 on entry.
                    this.read_buffer[ll] = (byte)serialPort1.ReadByte();
                    ll++;
                    // Progress steps at k = 0, 328, 656 … 16072, which is 50 steps in all. ctr
                    // therefore runs from 1 to 50 and the reported value from 51 to 100, following
                    // block load's 0 to 50.
                    if (k % 328 == 0)
                    {
                        ctr++;
                        if (ctr <= 100)
                        {
                            progress = (short)(ctr + 50);
                            backgroundWorker1.ReportProgress(progress);
                        }
                    }
                }
                // verify_buffer becomes a copy of write_buffer, the data that block load sent.
                for (k = 0; k < 16384; k++)
                {
                    verify_buffer[k] = write_buffer[k];
                }
                // Zeroing d_shift_register before and after each call keeps descrambler state from
                // carrying over between bytes. The results go to descrambled_buffer, while the
                // comparison below works on verify_buffer.
                for (k = 0; k < 16384; k++)
                {
                    d_shift_register = 0;
                    descrambled_buffer[k] = descrambler(verify_buffer[k]);
                    d_shift_register = 0;
                }
                // verify_status ends true only if every one of the 16384 bytes matches; the loop
                // stops at the first difference.
                for (k = 0; k < 16384; k++)
                {
                    if (verify_buffer[k] == this.read_buffer[k])
                    {
                        verify_status = true;
                    }
                    else
                    {
                        verify_status = false;
                        break;
                    }
                }
                if (verify_status == true)
                {
                    read_status = true;
                    // BeginInvoke posts the message box to the form's thread without waiting, so
                    // this method returns without blocking on the dialog.
                    this.BeginInvoke(new MethodInvoker(() => MessageBox.Show(Msg07)));
                }
                else if (verify_status == false)
                {
                    // On a mismatch, the address is set to 0x3f80 before the chip erase, and
                    // read_status stays false.
                    COMMAND_SET_ADDRESS_TO_ERASE_LAST_PAGE();
                    COMMAND_CHIP_ERASE();
                    this.BeginInvoke(new MethodInvoker(() => MessageBox.Show(MsgE16)));
                    
                }
            }
            catch (Exception)
            {
            }
            return read_status;
        }
        /// <summary>
        /// Same exchange as COMMAND_SET_ADDRESS, but with address 0x3f80. That is 16256 = 16384 −
        /// 128, the first byte of the last 128-byte block written by block load. The echo waits
        /// look for 0x3f and 0x80 because those are the bytes just sent.
        /// </summary>
        private bool COMMAND_SET_ADDRESS_TO_ERASE_LAST_PAGE()
        {
            byte[] write_buff = new byte[] { 0x41 };
            byte[] write_address_HighByte = new byte[] { 0x3f };
            byte[] write_address_LowByte = new byte[] { 0x80 };

            UInt16[] spi_read_data_1 = new UInt16[10];
            bool status = false;
            try
            {
                serialPort1.DiscardOutBuffer();
                serialPort1.DiscardInBuffer();
                serialPort1.ReadTimeout = 5000;
                serialPort1.Write(write_buff, 0, 1);
                if (OW_flag == onewire_flag.flag_1_wire)
                {
                    while ((UInt16)(serialPort1.ReadByte()) != 0x41);
                }
                Array.Clear(spi_read_data_1, 0, 9);
                serialPort1.Write(write_address_HighByte, 0, 1);
                if (OW_flag == onewire_flag.flag_1_wire)
                {
                    while ((UInt16)(serialPort1.ReadByte()) != 0x3f) ;

                }
                serialPort1.Write(write_address_LowByte, 0, 1);
                if (OW_flag == onewire_flag.flag_1_wire)
                {
                    while ((UInt16)(serialPort1.ReadByte()) != 0x80) ;

                }
                spi_read_data_1[0] = (UInt16)serialPort1.ReadByte();
                if (spi_read_data_1[0] == 0x0d)
                {
                    status = true;
                }
                else
                {
                    status = false;
                }
            }
            catch (Exception)
            {
            }
            return status;
        }
        /// <summary>
        /// Sends 0x45 and, after its echo in one-wire mode, expects 0x0d. It uses a 2000 ms timeout
        /// rather than 5000 ms, and a timeout or any other exception returns false.
        /// </summary>
        private bool COMMAND_EXIT_BOOTLOADER()
        {
            byte[] write_buff = new byte[] { 0x45 };
            UInt16[] spi_read_data_1 = new UInt16[10];
            bool status = false;
            try
            {
                serialPort1.DiscardOutBuffer();
                serialPort1.DiscardInBuffer();
                serialPort1.ReadTimeout = 2000;
                serialPort1.Write(write_buff, 0, 1);
                Array.Clear(spi_read_data_1, 0, 2);
                if (OW_flag == onewire_flag.flag_1_wire)
                {
                    while ((UInt16)(serialPort1.ReadByte()) != 0x45);
                }
                spi_read_data_1[0] = (UInt16)serialPort1.ReadByte();
                if (spi_read_data_1[0] == 0x0d)
                {
                    status = true;
                }
                else
                {
                    status = false;
                }
            }
            catch (Exception)
            {
            }
            return status;
        }

        /// <summary>
        /// Tooltip text is reassigned on every mouse move over the button; the two language buttons
        /// show Eng and De.
        /// </summary>
        private void bunifuImageButton1_MouseMove_1(object sender, MouseEventArgs e)
        {
            toolTip1.SetToolTip(bunifuImageButton1, "Eng");
        }

        private void bunifuImageButton7_MouseMove_1(object sender, MouseEventArgs e)
        {
            toolTip1.SetToolTip(bunifuImageButton7, "De");
        }

        private void bunifuCustomLabel5_Click(object sender, EventArgs e)
        {

        }

        private void bunifuCustomLabel10_Click(object sender, EventArgs e)
        {

        }

        private void bunifuImageButton3_MouseMove(object sender, MouseEventArgs e)
        {
            toolTip1.SetToolTip(bunifuImageButton3, "Minimize");
        }

        private void bunifuImageButton6_MouseMove(object sender, MouseEventArgs e)
        {
                toolTip1.SetToolTip(bunifuImageButton6, "Maximize");


        }

        private void bunifuImageButton4_MouseMove(object sender, MouseEventArgs e)
        {
            toolTip1.SetToolTip(bunifuImageButton4, "Restore Down");
        }

        private void bunifuImageButton2_MouseMove(object sender, MouseEventArgs e)
        {
            toolTip1.SetToolTip(bunifuImageButton2, "Close");
        }

        private void tabPage4_Click(object sender, EventArgs e)
        {

        }

        private void label2_Click(object sender, EventArgs e)
        {

        }

        private void comboBox1_RightToLeftChanged(object sender, EventArgs e)
        {

        }



        /// <summary>
        /// Runs Check_Commnication on the UI thread, so its blocking serial reads hold the form
        /// until they finish or time out. Its BeginInvoke updates run only after this handler
        /// returns.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            Check_Commnication();
        }

        /// <summary>
        /// Connect_was_Pressed is set on every click, but the connect sequence starts only when
        /// backgroundWorker2 is idle, so a click during a running attempt starts nothing new.
        /// timer1 is stopped first; Check_Commnication later decides whether it runs again.
        /// </summary>
        private void Conne_btn_Click_1(object sender, EventArgs e)
        {
            Connect_was_Pressed = true;
            if (!backgroundWorker2.IsBusy)
            {
                timer1.Enabled = false;
                backgroundWorker2.RunWorkerAsync();

            }
        }

        private void tabPage1_Click(object sender, EventArgs e)
        {

        }

        private void Pan_Header_Paint(object sender, PaintEventArgs e)
        {

        }

        /// <summary>
        /// Stores BDM_lan under the BDMLan setting; Save persists it so it outlives this run.
        /// </summary>
        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            Settings.Default["BDMLan"] = BDM_lan;
            Settings.Default.Save();
        }

        private void bunifuCustomLabel16_Click(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Returns the form to the unconnected state. Disposing Status_timer first stops further
        /// scheduled Status_update calls before the port closes, and the ?. operator covers a form
        /// that never connected. Called from DisConne_btn_Click, it runs on the UI thread, so
        /// controls are set without Invoke.
        /// </summary>
        private void Disconnect()
        {
            bunifuPages1.SelectedTab = tabPage1;
            Status_timer?.Dispose();
            serialPort1.Close();   //When the port closes, it should go to Tab1
            timer1.Enabled = false;
            If_Inactive();
            If_Inactive_Param();
            DeviceInfo_conn.BackColor = System.Drawing.Color.White;
            Soft_info.BackColor = System.Drawing.Color.White;
            updted_DeviceInfo.BackColor = System.Drawing.Color.White;
            updted_SoftInfo.BackColor = System.Drawing.Color.White;
            DeviceInfo_conn.Text = "?";
            Soft_info.Text = "?";
            updted_DeviceInfo.Text = "?";
            updted_SoftInfo.Text = "?";
            Conne_btn.Visible = true;
            DisConne_btn.Visible = false;



        }

        private void DisConne_btn_Click(object sender, EventArgs e)
        {
            Disconnect();

        }

        private void button1_Click_1(object sender, EventArgs e)
        {
            

            
        }

        private void bunifuCustomLabel3_Click(object sender, EventArgs e)
        {

        }

        private void bunifuCustomLabel1_Click(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Runs on a thread-pool thread, so control changes here go through Invoke.
        /// </summary>
        private void backgroundWorker2_DoWork(object sender, DoWorkEventArgs e)
        {
            New_validate_interface();
            // The buttons below are swapped only when one interface validated.
            if ((OW_validate == 1 || MOD_validate == 1))
            {
                Thread.Sleep(100);
                Check_Commnication();
                // Due time 0 makes the first Status_update run immediately on a thread-pool
                // thread. Each connect assigns a new timer to Status_timer; Disconnect disposes it.
                Status_timer = new System.Threading.Timer(_ => { Status_update(); }, null, 0, 21600000); // every 6 hours
                // Invoke waits until the UI thread has run the delegate, so the Connect button is
                // hidden before DisConne_btn is shown.
                if (Conne_btn.InvokeRequired)

                {

                    Conne_btn.Invoke(new MethodInvoker(delegate { Conne_btn.Visible = false; }));
                }
                if (DisConne_btn.InvokeRequired)

                {

                    DisConne_btn.Invoke(new MethodInvoker(delegate { DisConne_btn.Visible = true; }));

                }
            }
        }

        /// <summary>
        /// Identifies the device on serialPort1 in two ways. It first sends 0x73 and reads three
        /// bytes; the reply 0x45 0x94 0x1e selects the path that reads the version from EEPROM and
        /// marks application firmware as absent. If that exchange throws, for example when no byte
        /// arrives within 2000 ms, the catch sends a MODBUS version request instead. A failure
        /// there resets the info labels and shows MsgE01. The port is opened outside the try, so an
        /// Open failure reaches the caller.
        /// </summary>
        private void Check_Commnication()
        {
            if (!serialPort1.IsOpen)
            {
                serialPort1.Open();
            }


            UInt16[] check = new UInt16[100];
            byte[] charch = new byte[100];
            int k;
            button1WasClicked = true;

            try
            {
                serialPort1.DiscardOutBuffer();
                serialPort1.DiscardInBuffer();
                serialPort1.ReadTimeout = 2000;
                byte[] write_scan_buff = new byte[1];
                write_scan_buff[0] = (byte)(0x73);
                serialPort1.Write(write_scan_buff, 0, 1);
                if (OW_flag == onewire_flag.flag_1_wire)
                {
                    while ((UInt16)(serialPort1.ReadByte()) != 0x73) ;
                }
                for (k = 0; k < 3; k++)
                {
                    check[k] = (UInt16)serialPort1.ReadByte();

                }
                // A three-byte reply that differs throws nothing, so the labels stay unchanged and
                // the MODBUS attempt in the catch does not run.
                if (check[0] == 0x45 && check[1] == 0x94 && check[2] == 0x1e)
                {
                    this.BeginInvoke(new MethodInvoker(() => Browsee_btn.Enabled = true));


                    serialPort1.DiscardOutBuffer();
                    serialPort1.DiscardInBuffer();
                    serialPort1.ReadTimeout = 2000;
                    {
                        // The EEPROM read runs only after COMMAND_SET_EEPROM_ADDRESS returns true;
                        // otherwise product_verion keeps its previous value for the label below.
                        bool flag01 = COMMAND_SET_EEPROM_ADDRESS();
                        if (flag01)
                        {
                            product_verion = COMMAND_EEPROM_BLOCKREAD();

                        }
                    }

                    // Within this one delegate the label is set from product_verion before the
                    // field is overwritten with the no-firmware text, so the label shows the
                    // version that was read. De selects the German wording.
                    this.BeginInvoke(new MethodInvoker(() =>
                    {
                        DeviceInfo_conn.Text = product_verion;
                        DeviceInfo_conn.BackColor = System.Drawing.Color.LawnGreen;
                        HWVer_NoAvail = true;
                        if (De)
                        {
                            Soft_info.Text = "Keine Anwendungsfirmware vorhanden";
                        }
                        else
                        {
                            Soft_info.Text = "No applictaion firmware Present";
                        }
                        product_verion = "No applictaion firmware Present";
                        Soft_info.BackColor = System.Drawing.Color.MistyRose;
                        timer1.Enabled = false;
                    }));
                }
            }
            catch
            {
                try
                {
                    serialPort1.DiscardOutBuffer();
                    serialPort1.DiscardInBuffer();
                    serialPort1.ReadTimeout = 2000;
                    byte[] ascii_modbus = new byte[8];
                    string[] modbus = new string[2];
                    // Builds an 8-byte request from FC04, AI_DevVersionString and Thirty_Two. In
                    // one-wire mode only the echo of the last byte, ascii_modbus[7], is awaited,
                    // and the loop drops the bytes that arrive before it.
                    ascii_modbus = Build_MODBUS_Frame(FC04, AI_DevVersionString, Thirty_Two);
                    serialPort1.Write(ascii_modbus, 0, 8);
                    if (OW_flag == onewire_flag.flag_1_wire)
                    {
                        while ((UInt16)(serialPort1.ReadByte()) != ascii_modbus[7]) ;
                    }
                    Array.Clear(check, 0, 20);
                    // Reads at most 70 bytes and stops after the first '$' (0x24), which is kept
                    // in charch; check and charch hold 100 entries, so 70 stays in range.
                    for (k = 0; k < 70; k++)
                    {
                        check[k] = (UInt16)serialPort1.ReadByte();
                        charch[k] = Convert.ToByte(check[k]);


                        if (check[k] == 0x24)
                        {
                            break;
                        }
                    }
                    this.BeginInvoke(new MethodInvoker(() => Browsee_btn.Enabled = true));
                    // Decodes 55 bytes from index 3, skipping the first three reply bytes.
                    // Positions not filled by the read are zero, so GetString always yields 55
                    // characters here. Once the '$' is removed, characters 0 to 3 go to Soft_info
                    // and characters 4 to 31 go to DeviceInfo_conn.
                    product_verion = System.Text.Encoding.ASCII.GetString(charch, 3, 55);
                    product_verion = product_verion.Replace("$", "");
                    modbus[0] = product_verion.Substring(0, 4);
                    modbus[1] = product_verion.Substring(4, 28);

                    this.BeginInvoke(new MethodInvoker(() =>
                    {
                        DeviceInfo_conn.Text = modbus[1];
                        Soft_info.Text = modbus[0];
                        DeviceInfo_conn.BackColor = System.Drawing.Color.LawnGreen;
                        Soft_info.BackColor = System.Drawing.Color.LawnGreen;
                    }));
                    Thread.Sleep(100);
                    // Field_update runs after a 100 ms pause; timer1 is then turned on only when
                    // label39 reads Active, and any other text leaves it off.
                    Field_update();
                    this.BeginInvoke(new MethodInvoker(() => { if (label39.Text == "Active")timer1.Enabled = true; else if (label39.Text == "Inactive")timer1.Enabled = false;else timer1.Enabled = false; }));
                    
                }
                catch
                {
                    // All four labels return to ? on white, as in Disconnect, and MsgE01 is shown;
                    // each change is posted to the UI thread separately.
                    this.BeginInvoke(new MethodInvoker(() => DeviceInfo_conn.BackColor = System.Drawing.Color.White));
                    this.BeginInvoke(new MethodInvoker(() => Soft_info.BackColor = System.Drawing.Color.White));
                    this.BeginInvoke(new MethodInvoker(() => updted_DeviceInfo.BackColor = System.Drawing.Color.White));
                    this.BeginInvoke(new MethodInvoker(() => updted_SoftInfo.BackColor = System.Drawing.Color.White));
                    this.BeginInvoke(new MethodInvoker(() => DeviceInfo_conn.Text = "?"));
                    this.BeginInvoke(new MethodInvoker(() => Soft_info.Text = "?"));
                    this.BeginInvoke(new MethodInvoker(() => updted_DeviceInfo.Text = "?"));
                    this.BeginInvoke(new MethodInvoker(() => updted_SoftInfo.Text = "?"));
                    this.BeginInvoke(new MethodInvoker(() => MessageBox.Show(MsgE01)));
                    
                }
            }
        }

        private void USLang_Click(object sender, EventArgs e)
        {
            English();
        }
    }
}
