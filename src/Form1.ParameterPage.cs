using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ValteRo
{

    //###################################################################
    public partial class Form1 : Form
    {

        #region[ Begin 'Set_High_Warning_Process_Temp'  ]
        private void Set_High_Warning_Process_Temp()
        {
            try
            {
                serialPort1.DiscardOutBuffer();                            //------------------------------------
                serialPort1.DiscardInBuffer();                            // Clears Serial Port buffers
                serialPort1.ReadTimeout = 3000;                            //-------------------------------------
                string Frame_High_Warning; //< Variable to keep 'high warning value data'
                byte[] ModBusFrame_instance = new byte[8];                     //  Serial frame to write to BFC7 MODBUS buffers
                ushort[] received_data_buffer_1 = new ushort[10];//< variable to store the first response from BFC7 received from serial port buffers
                ushort[] received_data_buffer_2 = new ushort[10];//< variable to store the second response from BFC7 received from serial port buffers
                int i = 0;                                      //< counter




                // The empty check applies only while textBox1 is enabled; when it is disabled, an
                // empty value passes. An empty address counts as an error, since nothing is written.
                if (string.IsNullOrEmpty(textBox1.Text) && textBox1.Enabled == true)
                {    // 01  Check Textbox has text

                    errorcount++;
                    MessageBox.Show(Msg01);
                    return;
                }

                // deviceID is changed in place, so a one-character ID such as "5" stays "05" for
                // later calls. Once it has two characters the condition no longer matches. The
                // padding is applied only when OW_flag is 0.
                if (OW_flag == onewire_flag.flag_2_wire && deviceID.Length == 1)
                {
                    deviceID = "0" + deviceID;
                }
                if (string.IsNullOrEmpty(HighWarPro_txt.Text) && HighWarPro_txt.Enabled == true)  //02 Check 'Max Process Temperature' Textbox has text.
                {
                    errorcount++;
                    MessageBox.Show(Msg05);     // ->  Values are Empty
                    return;

                }


                // 1. Set Value

                long num = Convert.ToInt64(HighWarPro_txt.Text);
                // Check to see the value is within range

                if (num < 32768 && num > -32768)
                {
                    // Reached only for -32767..32767, so this conversion cannot overflow; -32768
                    // fails the strict comparison above even though Int16 holds it. Text that is
                    // not a whole number makes Convert.ToInt64 throw before this point, and that
                    // ends in the outer catch.
                    Int16 Maxprocesstemp_int = Convert.ToInt16(HighWarPro_txt.Text);
                    // ToString("X") on an Int16 gives the 16-bit two's-complement pattern, so
                    // negatives always come out as four digits: -5 becomes "FFFB". Positive values
                    // give one to four digits and are left-padded to four below.
                    string Maxprocesstemp_Hex = Maxprocesstemp_int.ToString("X");

                    if (Maxprocesstemp_Hex.Length == 3)
                    {
                        Maxprocesstemp_Hex = "0" + Maxprocesstemp_Hex;
                    }
                    else if (Maxprocesstemp_Hex.Length == 2)
                    {
                        Maxprocesstemp_Hex = "00" + Maxprocesstemp_Hex;
                    }
                    else if (Maxprocesstemp_Hex.Length == 1)
                    {
                        Maxprocesstemp_Hex = "000" + Maxprocesstemp_Hex;
                    }
                    // Splits the four digits into high-byte and low-byte text. 100 gives "0064",
                    // then "00" and " 64", which are joined below into " 00 64". That is the same
                    // spaced layout as the register address " 00 07".
                    string string1_Temp = Maxprocesstemp_Hex.Substring(0, 2);
                    string string2_Temp = Maxprocesstemp_Hex.Substring(2);
                    string2_Temp = " " + string2_Temp;

                    Frame_High_Warning = " " + string1_Temp + string2_Temp;
                    //<Frame_High_Warning contains the value to be written by user to the BFC7's MODBUS HOLDING register address (00 07)
                    ModBusFrame_instance = Build_MODBUS_Frame(FC06, AO_setHiWarningProcessTemp, Frame_High_Warning); // "reg_address" = " 00 07"
                                                                                                    //< 'Build_MODBUS_Frame' builds the frame according to Function Codes passed ( 'FC06' )

                    try
                    {
                        timer1.Enabled = false; // stop temperature reading when writing value
                        serialPort1.Write(ModBusFrame_instance, 0, 8);  // Write the BFC7 MODBUS frame with the value into the serial port
                        // With OW_flag at 1, incoming bytes are dropped up to and including the
                        // first one equal to the request's last byte (index 7), and the reply is
                        // read after that. If no such byte arrives, ReadByte throws
                        // TimeoutException after ReadTimeout (3000 ms) and the catch below runs.
                        if (OW_flag == onewire_flag.flag_1_wire)
                        {
                            while ((ushort)serialPort1.ReadByte() != ModBusFrame_instance[7]) ; //repeat until "slave id"
                        }
                        // The FC06 reply read here is 8 bytes: address, function, two
                        // register-address bytes, two value bytes and two CRC bytes. Indices 4 and
                        // 5 therefore hold the echoed value's high and low bytes, which are
                        // compared after the read-back.
                        for (i = 0; i < 8; i++) // store the first response in 'received_data_buffer_1'
                        {
                            received_data_buffer_1[i] = (ushort)serialPort1.ReadByte();
                        }

                        // Drops whatever the port still holds from the write exchange, so the
                        // first byte read after the FC03 request belongs to its reply. The 40 ms
                        // pause gives the device a gap before the next frame.
                        serialPort1.DiscardOutBuffer();             //------------------------------------ 1.   Clear buffers
                        serialPort1.DiscardInBuffer();              // 
                        System.Threading.Thread.Sleep(40);//wait 40ms       //------------------------------------

                        // II/O 2. Verification by reading register back again
                        ModBusFrame_instance = Build_MODBUS_Frame(FC03, AO_setHiWarningProcessTemp, One); //<'FC03' frame response contains the [ variable value ] one register loaded
                                                                                             // at "reg_address" = 00 07.
                        serialPort1.Write(ModBusFrame_instance, 0, 8); // write ADU frame over serial port E.g Frame for BFC7-B1
                        if (OW_flag == onewire_flag.flag_1_wire)
                        {
                            while ((ushort)serialPort1.ReadByte() != ModBusFrame_instance[7]) ;//repeat until "slave id"

                        }
                        // An FC03 reply for one register is 7 bytes: address, function, byte
                        // count, value high, value low and two CRC bytes. Its indices 3 and 4 are
                        // compared with indices 4 and 5 of the FC06 reply. A mismatch counts an
                        // error and leaves the box colour unchanged.
                        for (i = 0; i < 7; i++)                   // store the second response in 'received_data_buffer_2'
                        {
                            received_data_buffer_2[i] = (ushort)serialPort1.ReadByte();
                        }

                        // 3. Compare the MSB and LSB of received data 
                        if ((received_data_buffer_1[4] == received_data_buffer_2[3]) && (received_data_buffer_1[5] == received_data_buffer_2[4]))
                        {
                            //turn textbox white

                            HighWarPro_txt.BackColor = Color.White;
                        }
                        else { errorcount++; }
                        return;
                    }

                    catch
                    {
                        // A failed exchange resets the four device-info fields to "?" on white,
                        // counts an error and shows Msg03. Set_HiWarproc_Click then leaves the
                        // timer stopped.
                        DeviceInfo_conn.BackColor = Color.White;
                        Soft_info.BackColor = Color.White;
                        updted_DeviceInfo.BackColor = Color.White;
                        updted_SoftInfo.BackColor = Color.White;
                        errorcount++;
                        DeviceInfo_conn.Text = "?";
                        Soft_info.Text = "?";
                        updted_DeviceInfo.Text = "?";
                        updted_SoftInfo.Text = "?";
                        MessageBox.Show(Msg03);
                        return;
                    }
                }
                // Out-of-range values fall through to here: nothing is sent, an error is counted
                // and MsgW04 is shown.
                errorcount++;
                MessageBox.Show(MsgW04);
            }
            catch
            {
                // Reached for exceptions outside the serial exchange, such as non-numeric input or
                // a closed port. button1WasClicked picks the message; only when it is true are the
                // device-info fields reset to "?".
                if (button1WasClicked != true)
                    MessageBox.Show(MsgW03);
                else if (button1WasClicked == true)
                {
                    DeviceInfo_conn.BackColor = Color.White;
                    Soft_info.BackColor = Color.White;
                    updted_DeviceInfo.BackColor = Color.White;
                    updted_SoftInfo.BackColor = Color.White;
                    DeviceInfo_conn.Text = "?";
                    Soft_info.Text = "?";
                    updted_DeviceInfo.Text = "?";
                    updted_SoftInfo.Text = "?";
                    MessageBox.Show(MsgE01);
                }
                errorcount++;
            }
        }


        #endregion
        #region[ Begin 'Set_Low_Warning_Process_Temp'  ]
        private void Set_Low_Warning_Process_Temp()
        {
            try
            {
                serialPort1.DiscardOutBuffer();                            //------------------------------------
                serialPort1.DiscardInBuffer();                            // Clears Serial Port buffers
                serialPort1.ReadTimeout = 3000;                            //-------------------------------------
                string Frame_Low_Warning; //< Variable to keep 'low warning value data'
                byte[] ModBusFrame_instance = new byte[8];                     //  Serial frame to write to BFC7 MODBUS buffers
                ushort[] received_data_buffer_1 = new ushort[10];//< variable to store the first response from BFC7 received from serial port buffers
                ushort[] received_data_buffer_2 = new ushort[10];//< variable to store the second response from BFC7 received from serial port buffers
                int i = 0;                                      //< counter


                if (string.IsNullOrEmpty(textBox1.Text) && textBox1.Enabled == true)
                {    // 01  Check Textbox has text

                    errorcount++;
                    MessageBox.Show(Msg01);
                    return;
                }

                if (OW_flag == onewire_flag.flag_2_wire && deviceID.Length == 1)
                {
                    deviceID = "0" + deviceID;
                }

                if (string.IsNullOrEmpty(LowWarPro_txt.Text) && LowWarPro_txt.Enabled == true)  //02 Check 'Min Process Temperature' Textbox has text.
                {
                    errorcount++;
                    MessageBox.Show(Msg05);     // ->  Values are Empty
                    return;

                }

                //       Send Messages with value to MODBUS server aka Address ie   BFC7-SSR/-RLA Address
                // 1. Set Value

                long num = Convert.ToInt64(LowWarPro_txt.Text);
                // Check the value is within range

                if (num < 32768 && num > -32768)
                {

                    Int16 Minprocesstemp_int = Convert.ToInt16(LowWarPro_txt.Text);
                    string Minprocesstemp_Hex = Minprocesstemp_int.ToString("X");

                    if (Minprocesstemp_Hex.Length == 3)
                    {
                        Minprocesstemp_Hex = "0" + Minprocesstemp_Hex;
                    }
                    else if (Minprocesstemp_Hex.Length == 2)
                    {
                        Minprocesstemp_Hex = "00" + Minprocesstemp_Hex;
                    }
                    else if (Minprocesstemp_Hex.Length == 1)
                    {
                        Minprocesstemp_Hex = "000" + Minprocesstemp_Hex;
                    }
                    // Same byte split as the high-warning write: -5 gives "FFFB", which becomes "
                    // FF FB".
                    string string1_Temp = Minprocesstemp_Hex.Substring(0, 2);
                    string string2_Temp = Minprocesstemp_Hex.Substring(2);
                    string2_Temp = " " + string2_Temp;

                    Frame_Low_Warning = " " + string1_Temp + string2_Temp;
                    //<Frame_Low_Warning contains the value to be written by user to the BFC7's MODBUS HOLDING register address (00 08)
                    ModBusFrame_instance = Build_MODBUS_Frame(FC06, AO_setLoWarningProcessTemp, Frame_Low_Warning); // "reg_address" = " 00 08"
                                                                                                   //< 'Build_MODBUS_Frame' builds the frame according to Function Codes passed ( 'FC06' )

                    try
                    {
                        // The timer is not stopped inside this method; Set_Lowarproc_Click stops
                        // it before calling.
                        serialPort1.Write(ModBusFrame_instance, 0, 8);  // Write the BFC7 MODBUS frame with the value into the serial port
                        if (OW_flag == onewire_flag.flag_1_wire)
                        {
                            while ((ushort)serialPort1.ReadByte() != ModBusFrame_instance[7]) ; //repeat until "slave id"
                        }
                        // 8-byte FC06 reply; value bytes at indices 4 and 5, as in the
                        // high-warning write.
                        for (i = 0; i < 8; i++) // store the first response in 'received_data_buffer_1'
                        {
                            received_data_buffer_1[i] = (ushort)serialPort1.ReadByte();
                        }

                        serialPort1.DiscardOutBuffer();             //------------------------------------ 1.   Clear buffers
                        serialPort1.DiscardInBuffer();              // 
                        System.Threading.Thread.Sleep(40);//wait 40ms       //------------------------------------

                        // II/O 2. Verification by reading register back again
                        ModBusFrame_instance = Build_MODBUS_Frame(FC03, AO_setLoWarningProcessTemp, One); //<'FC03' frame response contains the [ variable value ] one register loaded
                                                                                             // at "reg_address" = 00 08.
                        serialPort1.Write(ModBusFrame_instance, 0, 8); // write ADU frame over serial port E.g Frame for BFC7-B1
                        if (OW_flag == onewire_flag.flag_1_wire)
                        {
                            while ((ushort)serialPort1.ReadByte() != ModBusFrame_instance[7]) ;//repeat until "slave id"

                        }
                        // 7-byte FC03 reply; value bytes at indices 3 and 4.
                        for (i = 0; i < 7; i++)                   // store the second response in 'received_data_buffer_2'
                        {
                            received_data_buffer_2[i] = (ushort)serialPort1.ReadByte();
                        }

                        // 3. Compare the MSB and LSB of received data 
                        if ((received_data_buffer_1[4] == received_data_buffer_2[3]) && (received_data_buffer_1[5] == received_data_buffer_2[4]))
                        {


                            LowWarPro_txt.BackColor = Color.White;
                        }
                        else { errorcount++; }

                        return;

                    }

                    catch
                    {
                        // A failed exchange here counts an error and shows Msg03, with no field
                        // reset. The click handler then leaves the timer stopped.
                        errorcount++;
                        MessageBox.Show(Msg03);
                        return;
                    }
                }

                errorcount++;
                MessageBox.Show(MsgW04);
            }
            catch
            {
                if (button1WasClicked != true)
                    MessageBox.Show(MsgW03);
                else if (button1WasClicked == true)
                {
                    DeviceInfo_conn.BackColor = Color.White;
                    Soft_info.BackColor = Color.White;
                    updted_DeviceInfo.BackColor = Color.White;
                    updted_SoftInfo.BackColor = Color.White;
                    DeviceInfo_conn.Text = "?";
                    Soft_info.Text = "?";
                    updted_DeviceInfo.Text = "?";
                    updted_SoftInfo.Text = "?";
                    MessageBox.Show(MsgE01);
                }
                errorcount++;
            }
        }

        private void Setpoint_txt_OnValueChanged(object sender, EventArgs e)
        {

            // Yellow marks a value changed by typing or by loading a file. A successful device
            // read or verified write turns it back to white.
            Setpoint_txt.BackColor = Color.Yellow;
        }

        private void Hyste_txt_OnValueChanged(object sender, EventArgs e)
        {

            Hyste_txt.BackColor = Color.Yellow;
        }

        private void highWar_txt_OnValueChanged(object sender, EventArgs e)
        {

            highWar_txt.BackColor = Color.Yellow;
        }

        private void lowWar_txt_OnValueChanged(object sender, EventArgs e)
        {

            lowWar_txt.BackColor = Color.Yellow;
        }

        private void HighWarPro_txt_OnValueChanged(object sender, EventArgs e)
        {

            HighWarPro_txt.BackColor = Color.Yellow;
        }

        private void LowWarPro_txt_OnValueChanged(object sender, EventArgs e)
        {

            LowWarPro_txt.BackColor = Color.Yellow;
        }
        #endregion

        #region Set-Values
        private void Set_Hys_Click(object sender, EventArgs e)
        {
            // These handlers start no serial exchange while backgroundWorker1 is busy; they only
            // show MsgW01.
            if (backgroundWorker1.IsBusy)
            {
                var result = MessageBox.Show(MsgW01);
                return; // Do Nothing
            }
            timer1.Enabled = false; // stop temperature reading when writing value
            // When LnC is 4 the limiter variants run instead. Read_Param likewise reads registers
            // 00 02 and 00 03 instead of 00 00 and 00 01 in that case.
            if (LnC != LIMITER)
            {
                Set_Hysteresis(); }
            else
            {
                Set_LimiterHysteresis();
            }


            // errorcount is the only success signal from the Set_ methods. On success, polling
            // resumes only when label39 reads exactly "Active". On failure the timer stays off,
            // and errorcount is reset to 0 so the next operation starts from zero.
            if (errorcount == 0)
            {
   
                if (label39.Text == "Active") { timer1.Enabled = true; }
                else if (label39.Text == "Inactive") { timer1.Enabled = false; }
                else { timer1.Enabled = false; }
                MessageBox.Show(Msg07);
            }
            else { errorcount = 0; }
            return;

        }

        private void Set_settemp_Click(object sender, EventArgs e)
        {
            if (backgroundWorker1.IsBusy)
            {
                var result = MessageBox.Show(MsgW01);
                return; // Do Nothing
            }
            timer1.Enabled = false; // stop temperature reading when writing value
            if (LnC != LIMITER)
            {
                Set_TemperatureSetpoint();
            }
            else
            {
                Set_LimiterTemperatureSetpoint();
            }


            if (errorcount == 0)
            {
                if (label39.Text == "Active") { timer1.Enabled = true; }
                else if (label39.Text == "Inactive") { timer1.Enabled = false; }
                else { timer1.Enabled = false; }
                MessageBox.Show(Msg07);
            }
            else { errorcount = 0; }
            return;

        }

        private void Set_HiWarint_Click(object sender, EventArgs e)
        {
            if (backgroundWorker1.IsBusy)
            {
                var result = MessageBox.Show(MsgW01);
                return; // Do Nothing
            }
            timer1.Enabled = false; // stop temperature reading when writing value
            Set_High_Warning_Int_Temp();
            if (errorcount == 0)
            {
                if (label39.Text == "Active") { timer1.Enabled = true; }
                else if (label39.Text == "Inactive") { timer1.Enabled = false; }
                else { timer1.Enabled = false; }
                MessageBox.Show(Msg07);
            }
            else { errorcount = 0; }
            return;

        }

        private void Set_LoWarint_Click(object sender, EventArgs e)
        {
            if (backgroundWorker1.IsBusy)
            {
                var result = MessageBox.Show(MsgW01);
                return; // Do Nothing
            }
            timer1.Enabled = false; // stop temperature reading when writing value
            Set_Low_Warning_Int_Temp();
            if (errorcount == 0)
            {
                if (label39.Text == "Active") { timer1.Enabled = true; }
                else if (label39.Text == "Inactive") { timer1.Enabled = false; }
                else { timer1.Enabled = false; }
                MessageBox.Show(Msg07);
            }
            else { errorcount = 0; }
            return;

        }

        private void Set_HiWarproc_Click(object sender, EventArgs e)
        {
            if (backgroundWorker1.IsBusy)
            {
                var result = MessageBox.Show(MsgW01);
                return; // Do Nothing
            }
            timer1.Enabled = false; // stop temperature reading when writing value
            Set_High_Warning_Process_Temp();
            if (errorcount == 0)
            {
                if (label39.Text == "Active") { timer1.Enabled = true; }
                else if (label39.Text == "Inactive") { timer1.Enabled = false; }
                else { timer1.Enabled = false; }
                MessageBox.Show(Msg07);
            }
            else { errorcount = 0; }
            return;

        }

        private void Set_Lowarproc_Click(object sender, EventArgs e)
        {
            if (backgroundWorker1.IsBusy)
            {
                var result = MessageBox.Show(MsgW01);
                return; // Do Nothing
            }
            timer1.Enabled = false; // stop temperature reading when writing value
            Set_Low_Warning_Process_Temp();
            if (errorcount == 0)
            {
                if (label39.Text == "Active") { timer1.Enabled = true; }
                else if (label39.Text == "Inactive") { timer1.Enabled = false; }
                else { timer1.Enabled = false; }
                MessageBox.Show(Msg07);
            }
            else { errorcount = 0; }
            return;

        }

        #endregion

        #region btns

        private void Read_Param()
        {
            try {
                // Reset first because the final check treats any nonzero count as failure, and the
                // six reads below each add to it independently.
                errorcount = 0;
                serialPort1.DiscardOutBuffer();//------------------------------------
                serialPort1.DiscardInBuffer(); // Clears Serial Port buffers
                serialPort1.ReadTimeout = 3000;//-------------------------------------
                string HEX1, HEX2;
                byte[] ModBusFrame_Instance1 = new byte[8]; //  Serial frame to write to BFC7 MODBUS buffer
                ushort[] Receiv_Buffer = new UInt16[10];//< variable to store the MODBUS response from BFC7
                int i = 0; //< counter
                Array.Clear(ModBusFrame_Instance1, 0, 8);
                Array.Clear(Receiv_Buffer, 0, 10);

                if (string.IsNullOrEmpty(textBox1.Text) && textBox1.Enabled == true)
                {    // 01  Check Textbox is empty
                    MessageBox.Show(Msg01);
                    return; // Do Nothing
                }

                if (OW_flag == onewire_flag.flag_2_wire && deviceID.Length == 1)
                {
                    deviceID = "0" + deviceID;
                }

                try
                {    // a) Setpoint Value ->> Frame  :  " 03 0000 0001"
                    // Each of the six reads has its own try, so a timeout on one register counts
                    // an error and the next is still tried. With a silent device each read waits
                    // about 3 s, so a full pass can hold the form for about 6 × 3 s + 5 × 70 ms =
                    // 18.35 s.
                    timer1.Enabled = false; // stop temperature reading while reading values
                    if (LnC != LIMITER)
                        ModBusFrame_Instance1 = Build_MODBUS_Frame(FC03, AO_setTemp, One);  //<'FC03' frame response contains the [ variable value ] one register loaded at "reg_address" = 00 00.
                    else
                        ModBusFrame_Instance1 = Build_MODBUS_Frame(FC03, AO_setLimiterTemp, One);  //<'FC03' frame response contains the [ variable value ] one register loaded at "reg_address" = 00 02.

                    // Write 'ModBusRequest' frame on serial port
                    serialPort1.Write(ModBusFrame_Instance1, 0, 8);

                    if (OW_flag == onewire_flag.flag_1_wire)
                    {
                        while ((ushort)serialPort1.ReadByte() != ModBusFrame_Instance1[7]) ; //repeat until "slave id" is there in received frame
                    }
                    // Store 
                    for (i = 0; i < 7; i++) // Store the MODBUS slave response from BFC7 variable value in 'Receiv_Buffer' input buffers 
                    {
                        Receiv_Buffer[i] = (ushort)serialPort1.ReadByte();

                    }

                    // Check that Values are not all Zeros, indicitive of No device present
                    if ((Receiv_Buffer[0] != (ushort)0) && (Receiv_Buffer[6] != (ushort)0))
                    {
                        // Reached when the reply's first and last bytes are nonzero. Only then is
                        // the box updated and turned white; otherwise an error is counted and the
                        // box keeps its previous text.
                        Setpoint_txt.BackColor = Color.White;
                        // (buffer num, [3]  & [4]) repersent the MSB and LSB of the value 
                        // fetch the MSB and LSB "Hex" value and Parse into string to combine two value 
                        // parse string to Int16 to get actually vaule
                        HEX1 = Receiv_Buffer[3].ToString("X");
                        // Each byte must become exactly two hex digits before the halves are
                        // joined. Without the pad, bytes 0x01 and 0x05 would join as "15" (21)
                        // instead of "0105" (261).
                        if (HEX1.Length == 1)
                        {
                            HEX1 = "0" + HEX1;
                                                    }
                        HEX2 = Receiv_Buffer[4].ToString("X");
                        if (HEX2.Length == 1)
                        {
                            HEX2 = "0" + HEX2;
                        }
                        // Int16.Parse with HexNumber reads the four digits as a 16-bit
                        // two's-complement value, so signed temperatures keep their sign. Bytes
                        // 0xFF and 0xFB give "FFFB", which parses to -5; bytes 0x00 and 0x64 give
                        // "0064", which is 100.
                        Int16 asd = Int16.Parse(HEX1 + HEX2, System.Globalization.NumberStyles.HexNumber);
                        Setpoint_txt.Text = asd.ToString();
                        if (string.IsNullOrEmpty(Setpoint_txt.Text))
                        {
                            Setpoint_txt.Text = "0";
                        }
                        HEX1 = null;
                        HEX2 = null;

                    }
                    else { errorcount++; }

                }
                catch
                {
                    
                    errorcount++;

                }

                // 70 ms pause before the next request. Each following block clears Receiv_Buffer
                // and both port buffers so its 7-byte read starts at the new reply.
                System.Threading.Thread.Sleep(70);//wait 70ms
                try
                {   // a) Hysteresis Value ->> Frame  :  " 03 0001 0001"
                    Array.Clear(Receiv_Buffer, 0, 10);
                    serialPort1.DiscardOutBuffer();//------------------------------------ // Clears Buffers
                    serialPort1.DiscardInBuffer(); //
                    serialPort1.ReadTimeout = 3000;//--------------

                    if (LnC != LIMITER)
                        ModBusFrame_Instance1 = Build_MODBUS_Frame(FC03, AO_setHysteresis, One);  //<'FC03' frame response contains the [ variable value ] one register loaded at "reg_address" = 00 01.
                    else
                        ModBusFrame_Instance1 = Build_MODBUS_Frame(FC03, AO_setLimiterHysteresis, One);  //<'FC03' frame response contains the [ variable value ] one register loaded at "reg_address" = 00 03.

                    // Write 'ModBusRequest' frame on serial port
                    serialPort1.Write(ModBusFrame_Instance1, 0, 8);

                    if (OW_flag == onewire_flag.flag_1_wire)
                    {
                        while ((ushort)serialPort1.ReadByte() != ModBusFrame_Instance1[7]) ; //repeat until "slave id" is there in received frame
                    }
                    // Store 
                    for (i = 0; i < 7; i++) // Store the MODBUS slave response from BFC7 variable value in 'Receiv_Buffer' input buffers 
                    {
                        Receiv_Buffer[i] = (ushort)serialPort1.ReadByte();  //MODBUS device/slave holding register > contains hysteresis value

                    }

                    // Check that Values are not all Zeros, indicitive of No device present
                    if ((Receiv_Buffer[0] != (ushort)0) && (Receiv_Buffer[6] != (ushort)0))
                    {
                        Hyste_txt.BackColor = Color.White;
                        // (buffer num, [3]  & [4]) repersent the MSB and LSB of the value 
                        // fetch the MSB and LSB "Hex" value and Parse into string to combine two value 
                        // parse string to Int16 to get actually vaule
                        HEX1 = Receiv_Buffer[3].ToString("X");
                        if (HEX1.Length == 1)
                        {
                            HEX1 = "0" + HEX1;
                        }
                        HEX2 = Receiv_Buffer[4].ToString("X");
                        if (HEX2.Length == 1)
                        {
                            HEX2 = "0" + HEX2;
                        }

                        Int16 Read_Hysteresis = Int16.Parse(HEX1 + HEX2, System.Globalization.NumberStyles.HexNumber);
                        Hyste_txt.Text = Read_Hysteresis.ToString();
                        if (string.IsNullOrEmpty(Hyste_txt.Text))
                        {
                            Hyste_txt.Text = "0";

                        }
                        HEX1 = null;
                        HEX2 = null;
                    }
                    else { errorcount++; }

                }
                catch
                {

                    errorcount++;

                }

                System.Threading.Thread.Sleep(70);//wait 70ms
                try
                {   // a) High Warning Value ->> Frame  :  " 03 0005 0001"
                    Array.Clear(Receiv_Buffer, 0, 10);
                    serialPort1.DiscardOutBuffer();//------------------------------------ // Clears Buffers
                    serialPort1.DiscardInBuffer(); //
                    serialPort1.ReadTimeout = 3000;//--------------

                    // Request to read 1 register from address plc specific START_ADDRESS_READ(00 05)
                    ModBusFrame_Instance1 = Build_MODBUS_Frame(FC03, AO_setHiWarningIntTemp, One);  //<'FC03' frame response contains the [ variable value ] one register loaded at "reg_address" = 00 05.
                                                                                           // Write 'ModBusRequest' frame on serial port
                    serialPort1.Write(ModBusFrame_Instance1, 0, 8);

                    if (OW_flag == onewire_flag.flag_1_wire)
                    {
                        while ((ushort)serialPort1.ReadByte() != ModBusFrame_Instance1[7]) ; //repeat until "slave id" is there in received frame
                    }
                    // Store 
                    for (i = 0; i < 7; i++) // Store the MODBUS slave response from BFC7 variable value in 'Receiv_Buffer' input buffers 
                    {
                        Receiv_Buffer[i] = (ushort)serialPort1.ReadByte();

                    }

                    // Check that Values are not all Zeros, indicitive of No device present
                    if ((Receiv_Buffer[0] != (ushort)0) && (Receiv_Buffer[6] != (ushort)0))
                    {
                        highWar_txt.BackColor = Color.White;
                        // (buffer num, [3]  & [4]) repersent the MSB and LSB of the value 
                        // fetch the MSB and LSB "Hex" value and Parse into string to combine two value 
                        // parse string to Int16 to get actually vaule
                        HEX1 = Receiv_Buffer[3].ToString("X");
                        if (HEX1.Length == 1)
                        {
                            HEX1 = "0" + HEX1;
                        }
                        HEX2 = Receiv_Buffer[4].ToString("X");
                        if (HEX2.Length == 1)
                        {
                            HEX2 = "0" + HEX2;
                        }
                        Int16 Read_hiwar = Int16.Parse(HEX1 + HEX2, System.Globalization.NumberStyles.HexNumber);
                        highWar_txt.Text = Read_hiwar.ToString();
                        if (string.IsNullOrEmpty(highWar_txt.Text))
                        {
                            highWar_txt.Text = "0";
                        }
                        HEX1 = null;
                        HEX2 = null;


                    }
                    else { errorcount++; }

                }
                catch
                {

                    errorcount++;

                }

                System.Threading.Thread.Sleep(70);//wait 70ms
                try
                {   // a) Low Warning Value ->> Frame  :  " 03 0006 0001"
                    Array.Clear(Receiv_Buffer, 0, 10);
                    serialPort1.DiscardOutBuffer();//------------------------------------ // Clears Buffers
                    serialPort1.DiscardInBuffer(); //
                    serialPort1.ReadTimeout = 3000;//--------------

                    // Request to read 1 register from address plc specific START_ADDRESS_READ(00 06)
                    ModBusFrame_Instance1 = Build_MODBUS_Frame(FC03, AO_setLoWarningIntTemp, One);  //<'FC03' frame response contains the [ variable value ] one register loaded at "reg_address" = 00 06.
                                                                                           // Write 'ModBusRequest' frame on serial port
                    serialPort1.Write(ModBusFrame_Instance1, 0, 8);

                    if (OW_flag == onewire_flag.flag_1_wire)
                    {
                        while ((ushort)serialPort1.ReadByte() != ModBusFrame_Instance1[7]) ; //repeat until "slave id" is there in received frame
                    }
                    // Store 
                    for (i = 0; i < 7; i++) // Store the MODBUS slave response from BFC7 variable value in 'Receiv_Buffer' input buffers 
                    {
                        Receiv_Buffer[i] = (ushort)serialPort1.ReadByte();

                    }

                    // Check that Values are not all Zeros, indicitive of No device present
                    if ((Receiv_Buffer[0] != (ushort)0) && (Receiv_Buffer[6] != (ushort)0))
                    {
                        lowWar_txt.BackColor = Color.White;
                        // Fetch Value from Array "Receiv_Buffer" and return the value as output

                        HEX1 = Receiv_Buffer[3].ToString("X");
                        if (HEX1.Length == 1)
                        {
                            HEX1 = "0" + HEX1;
                        }

                        HEX2 = Receiv_Buffer[4].ToString("X");
                        if (HEX2.Length == 1)
                        {
                            HEX2 = "0" + HEX2;
                        }

                        Int16 Read_lowWar = Int16.Parse(HEX1 + HEX2, System.Globalization.NumberStyles.HexNumber);
                        lowWar_txt.Text = Read_lowWar.ToString();
                        if (string.IsNullOrEmpty(lowWar_txt.Text))
                        {
                            lowWar_txt.Text = "0";

                        }
                        HEX1 = null;
                        HEX2 = null;
                    }
                    else { errorcount++; }

                }
                catch
                {
                    errorcount++;
                }

                System.Threading.Thread.Sleep(70);//wait 70ms
                try
                {   // a) High Warning Process Value ->> Frame  :  " 03 0007 0001"
                    Array.Clear(Receiv_Buffer, 0, 10);
                    serialPort1.DiscardOutBuffer();//------------------------------------ // Clears Buffers
                    serialPort1.DiscardInBuffer(); //
                    serialPort1.ReadTimeout = 3000;//--------------

                    // Request to read 1 register from address plc specific START_ADDRESS_READ(00 07)
                    ModBusFrame_Instance1 = Build_MODBUS_Frame(FC03, AO_setHiWarningProcessTemp, One);  //<'FC03' frame response contains the [ variable value ] one register loaded at "reg_address" = 00 07.
                                                                                           // Write 'ModBusRequest' frame on serial port
                    serialPort1.Write(ModBusFrame_Instance1, 0, 8);

                    if (OW_flag == onewire_flag.flag_1_wire)
                    {
                        while ((ushort)serialPort1.ReadByte() != ModBusFrame_Instance1[7]) ; //repeat until "slave id" is there in received frame
                    }
                    // Store 
                    for (i = 0; i < 7; i++) // Store the MODBUS slave response from BFC7 variable value in 'Receiv_Buffer' input buffers 
                    {
                        Receiv_Buffer[i] = (ushort)serialPort1.ReadByte();

                    }

                    // Check that Values are not all Zeros, indicitive of No device present
                    if ((Receiv_Buffer[0] != (ushort)0) && (Receiv_Buffer[6] != (ushort)0))
                    {
                        HighWarPro_txt.BackColor = Color.White;
                        // Fetch Value from Array "Receiv_Buffer" and return the value as output

                        HEX1 = Receiv_Buffer[3].ToString("X");
                        if (HEX1.Length == 1)
                        {
                            HEX1 = "0" + HEX1;
                        }

                        HEX2 = Receiv_Buffer[4].ToString("X");
                        if (HEX2.Length == 1)
                        {
                            HEX2 = "0" + HEX2;
                        }

                        Int16 Read_Maxpro = Int16.Parse(HEX1 + HEX2, System.Globalization.NumberStyles.HexNumber);
                        HighWarPro_txt.Text = Read_Maxpro.ToString();
                        if (string.IsNullOrEmpty(HighWarPro_txt.Text))
                        {
                            HighWarPro_txt.Text = "0";

                        }
                        HEX1 = null;
                        HEX2 = null;
                    }
                    else { errorcount++; }

                }
                catch
                {

                    errorcount++;

                }

                System.Threading.Thread.Sleep(70);//wait 70ms
                try
                {   // a) Low Warning Process Value ->> Frame  :  " 03 0008 0001"
                    Array.Clear(Receiv_Buffer, 0, 10);
                    serialPort1.DiscardOutBuffer();//------------------------------------ // Clears Buffers
                    serialPort1.DiscardInBuffer(); //
                    serialPort1.ReadTimeout = 3000;//--------------

                    // Request to read 1 register from address plc specific START_ADDRESS_READ(00 08)
                    ModBusFrame_Instance1 = Build_MODBUS_Frame(FC03, AO_setLoWarningProcessTemp, One);  //<'FC03' frame response contains the [ variable value ] one register loaded at "reg_address" = 00 08.
                                                                                           // Write 'ModBusRequest' frame on serial port
                    serialPort1.Write(ModBusFrame_Instance1, 0, 8);

                    if (OW_flag == onewire_flag.flag_1_wire)
                    {
                        while ((ushort)serialPort1.ReadByte() != ModBusFrame_Instance1[7]) ; //repeat until "slave id" is there in received frame
                    }
                    // Store 
                    for (i = 0; i < 7; i++) // Store the MODBUS slave response from BFC7 variable value in 'Receiv_Buffer' input buffers 
                    {
                        Receiv_Buffer[i] = (ushort)serialPort1.ReadByte();

                    }

                    // Check that Values are not all Zeros, indicitive of No device present
                    if ((Receiv_Buffer[0] != (ushort)0) && (Receiv_Buffer[6] != (ushort)0))
                    {
                        LowWarPro_txt.BackColor = Color.White;
                        // Fetch Value from Array "Receiv_Buffer" and return the value as output

                        HEX1 = Receiv_Buffer[3].ToString("X");
                        if (HEX1.Length == 1)
                        {
                            HEX1 = "0" + HEX1;
                        }

                        HEX2 = Receiv_Buffer[4].ToString("X");
                        if (HEX2.Length == 1)
                        {
                            HEX2 = "0" + HEX2;
                        }

                        Int16 Read_MineProTemp = Int16.Parse(HEX1 + HEX2, System.Globalization.NumberStyles.HexNumber);
                        LowWarPro_txt.Text = Read_MineProTemp.ToString();
                        if (string.IsNullOrEmpty(LowWarPro_txt.Text))
                        {
                            LowWarPro_txt.Text = "0";
                        }
                        HEX1 = null;
                        HEX2 = null;
                    }
                    else { errorcount++; }

                }
                catch
                {

                    errorcount++;

                }
                //
                if (errorcount == 0)
                {
                    if (label39.Text == "Active")
                    {
                        timer1.Enabled = true; // Resume temperature reading
                    }
                    else if (label39.Text == "Inactive")
                    {
                        timer1.Enabled = false;

                    }
                    else { timer1.Enabled = false; }
                    MessageBox.Show(Msg07);       //    << Result :  Valid, no errors  >>

                }
                else
                {

                    // Any failed read ends here with MsgE12 and the timer left stopped. The count
                    // is reset so that it does not fail the next operation.
                    errorcount = 0;
                    MessageBox.Show(MsgE12);

                }
            }
            catch
            {
                // The outer catch covers failures before the per-register blocks, such as
                // discarding buffers on a closed port.
                if (button1WasClicked != true)
                    MessageBox.Show(MsgW03);
                else if (button1WasClicked == true)
                    MessageBox.Show(MsgE01);
                errorcount++;
            }
        }

        #endregion

        #region Label_click
        private void ReadParam_btn_Click(object sender, EventArgs e)
        {
            if (backgroundWorker1.IsBusy)
            {
                var result = MessageBox.Show(MsgW01);
                return; // Do Nothing
            }
            else
                Read_Param();
        }

        private void LoadFile_btn_Click(object sender, EventArgs e)
        {
            if (backgroundWorker1.IsBusy)
            {
                var result = MessageBox.Show(MsgW01);
                return; // Do Nothing
            }

            string fileName;
            int lineCount, lineIndex;
            int boxIndex = 0;
            string[] fileLines = new string[20];
            int[] values = new int[20];
            // The order of these six boxes must match the order in Savefile_btn_Click, since file
            // rows 4 to 9 are assigned to them by position.
            TextBox[] TBtxt = { Setpoint_txt, Hyste_txt, highWar_txt, lowWar_txt, HighWarPro_txt, LowWarPro_txt };

            OpenFileDialog openFileDialog1 = new OpenFileDialog();
            openFileDialog1.Title = "Open Text File";
            openFileDialog1.Filter = "BHTC file|*.bhtc";

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                fileName = openFileDialog1.FileName;
                using (StreamReader reader = new StreamReader(fileName))
                {
                    // The file is read twice: once here to count its lines and once through
                    // reader. fileLines has 20 slots, sized above the 10 lines Savefile_btn_Click
                    // writes.
                    lineCount = File.ReadAllLines(fileName).Length;
                    for (lineIndex = 0; lineIndex < lineCount; lineIndex++)
                    {
                        fileLines[lineIndex] = reader.ReadLine();
                        // parameter rows start after the header rows; keep only the value
                        if (lineIndex > 3)
                        {
                            // Rows 0 to 3 are the header, empty, model and empty lines written on
                            // save. From row 4 on, only the text after the last comma is kept, so
                            // "label,250" becomes "250".
                            fileLines[lineIndex] = fileLines[lineIndex].Substring(fileLines[lineIndex].LastIndexOf(',') + 1);
                        }
                    }
                }
            }
            else
            {
                return;
            }

            // Stored values are tenths of a degree Celsius. With FnotC at 2 they are shown in
            // Fahrenheit: 250 becomes 250 * 1.8 + 320 = 770, which Div10Round turns into whole
            // degrees.
            if (FnotC == UnitFahrenheitNotCelsius)
            {
                boxIndex = 0;
                for (int row = 4; row < 10; row++)
                {
                    // A missing row, a non-numeric row or one outside -32768..32767 shows
                    // MsgE12 and ends the load.
                    if (!short.TryParse(fileLines[row], out short value)) { MessageBox.Show(MsgE12); return; }
                    values[row] = value;
                    values[row] = CelsiustoFahrenheit(values[row]);
                    TBtxt[boxIndex].Text = values[row].ToString();
                    boxIndex++;
                }
                return;
            }

            boxIndex = 0;
            for (int row = 4; row < 10; row++)
            {
                // Celsius path: Div10Round turns tenths into whole degrees, so 250 is shown as 25.
                if (!int.TryParse(fileLines[row], out values[row])) { MessageBox.Show(MsgE12); return; }
                values[row] = Div10Round(values[row]);
                TBtxt[boxIndex].Text = values[row].ToString();
                boxIndex++;
            }
        }

        // Converts Fahrenheit to tenths of a degree Celsius
        private int FahrenheittoCelsius(int temperature)
        {
            // 77 gives (77 - 32) / 1.8 * 10 = 250. The cast truncates toward zero, so 33 gives
            // 5.55… → 5, and 0 gives -177.7… → -177.
            return (int)((temperature - 32) / 1.8 * 10);
        }

        // Converts tenths of a degree Celsius to Fahrenheit
        private int CelsiustoFahrenheit(int temperature)
        {
            // 320 is 32 °F in tenths, matching the input unit: 250 gives 450 + 320 = 770. The cast
            // truncates before Div10Round, so 251 gives 771.8 → 771.
            int fahrenheit = (int)(temperature * 1.8 + 320);
            fahrenheit = Div10Round(fahrenheit);
            return fahrenheit;
        }

        private void Savefile_btn_Click(object sender, EventArgs e)
        {
            int[] fc = new int[6];
            string[] Tempstr = new string[6];

            if (backgroundWorker1.IsBusy)
            {
                var result = MessageBox.Show(MsgW01);
                return; // Do Nothing
            }

            SaveFileDialog saveFileDialog1 = new SaveFileDialog();

            // CreatePrompt asks before a new file is created, and OverwritePrompt asks before an
            // existing one is replaced.
            saveFileDialog1.CreatePrompt = true;
            saveFileDialog1.OverwritePrompt = true;
            saveFileDialog1.FileName = "ThermoSettings";
            saveFileDialog1.DefaultExt = "bhtc";
            saveFileDialog1.Filter = "Text files (*.bhtc)|*.bhtc|All files (*.*)|*.*";
            saveFileDialog1.InitialDirectory = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    Stream save_Stream;
                    save_Stream = saveFileDialog1.OpenFile();
                    using (StreamWriter sw = new StreamWriter(save_Stream))
                    {
                        // Element 0 is never set, and string.Join writes a null element as empty,
                        // so the first line begins with a comma. De selects the German header and
                        // model label.
                        string[] _headerBrivenor = new string[2];
                        if (De)
                        {
                            _headerBrivenor[1] = "Brivenor Gefährlicher Temperaturregler";
                        }
                        else _headerBrivenor[1] = "Brivenor Hazardous Temperature Controller";

                        // Write Header
                        sw.WriteLine(string.Join(",", _headerBrivenor));

                        // Write Single Empty row
                        sw.WriteLine("");

                        // Write  Model number and Value
                        if (De)
                        {
                            sw.WriteLine(string.Format("{0},{1}", "Modell-Nr:", DeviceInfo_conn.Text));
                        }
                        else sw.WriteLine(string.Format("{0},{1}", "Model Number:", DeviceInfo_conn.Text));

                        // Write Single Empty row
                        sw.WriteLine("");

                        // Write other parameter Values
                        string[] Param_Name = new string[12];
                        // Lbltxt and TBtxt pair by index. Each row is written as "label
                        // text,value", and loading keeps only what follows the last comma.
                        Label[] Lbltxt = { label43, label31, label27, label25, label22, label20 };
                        TextBox[] TBtxt = { Setpoint_txt, Hyste_txt, highWar_txt, lowWar_txt, HighWarPro_txt, LowWarPro_txt };
                        // The file always holds tenths of a degree Celsius: 77 in Fahrenheit mode
                        // and 25 in Celsius mode are both written as 250. An empty or non-numeric
                        // box makes int.Parse throw, which ends in MsgW05.
                        if (FnotC == UnitFahrenheitNotCelsius)
                        {
                            for (int i = 0; i < Lbltxt.Length; i++)
                            {
                                fc[i] = int.Parse(TBtxt[i].Text);
                                fc[i] = FahrenheittoCelsius(fc[i]);
                                Tempstr[i] = fc[i].ToString();
                            }
                        }
                        else
                        {
                            for (int i = 0; i < Lbltxt.Length; i++)
                            {
                                fc[i] = int.Parse(TBtxt[i].Text);
                                fc[i] = fc[i] * 10;
                                Tempstr[i] = fc[i].ToString();
                            }
                        }
                        for (int ew = 0; ew < Lbltxt.Length; ew++)
                        {
                            Param_Name[ew] = string.Format("{0},{1}", Lbltxt[ew].Text, Tempstr[ew]);
                            sw.WriteLine(Param_Name[ew]);

                        }


                    }

                    save_Stream.Close();
                    MessageBox.Show(Msg07);      // ->  "....Done..."

                }
                catch
                {
                    MessageBox.Show(MsgW05);
                }
            }
        }
        #region TimeLabel
        // Refreshes device's temperature status every second tick pair
        //********************************************************************************************************************************************
        private void timer1_Tick(object sender, System.EventArgs e)
        {
            // Polling runs only on every second tick. _ticks is reset to 0 when it reaches 2, so
            // odd ticks only count.
            _ticks++;

            // delay value reads so value writes get carried out during 'Set_' methods
            if (_ticks == 2)
            {
                _ticks = 0;  //index

                // Polls only once button1WasClicked is set, and only when textBox1 holds text or
                // OW_flag is 1 with textBox1 disabled. Soft_info is compared as exact text, so
                // this literal must match, character for character, the string written into
                // Soft_info.
                if ((!string.IsNullOrEmpty(textBox1.Text) && button1WasClicked && Soft_info.Text != "No applictaion firmware Present") ||
                (OW_flag == onewire_flag.flag_1_wire && !textBox1.Enabled && button1WasClicked && Soft_info.Text != "No applictaion firmware Present"))
                {// if button "Device Info" has been clicked as well as does the textbox has some Value

                    //  01)-------------- Device Coil  --------------------//
                    status_of_device = false;
                    // Each query runs only if the previous one returned true, with a 100 ms sleep
                    // on the UI thread before each. A full pass therefore blocks the form for at
                    // least 500 ms.
                    System.Threading.Thread.Sleep(100);
                    status_of_device = Device_Coil_Status();

                    if (status_of_device)
                    {
                        status_of_device = false;
                        System.Threading.Thread.Sleep(100);
                        status_of_device = Get_Actual_Temperature();
                        if (status_of_device)
                        {
                            //  02)-------------- Holding Register  --------------------//
                            status_of_device = false;
                            System.Threading.Thread.Sleep(100);
                            status_of_device = device_status_holdingReg();

                            //  03)-------------- Discrete Input or Contact --------------------//
                            if (status_of_device)
                            {
                                status_of_device = false;
                                System.Threading.Thread.Sleep(100);
                                status_of_device = Device_status_DIC();
                                if (status_of_device)
                                {
                                    status_of_device = false;
                                    System.Threading.Thread.Sleep(100);
                                    status_of_device = device_status_AIR();
                                    // Only a failure of the last query resets the device-info
                                    // fields and shows Msg03. An earlier false just ends this pass
                                    // without a message.
                                    if (!status_of_device)
                                    {
                                        // if failed to fetch info from all sources
                                        DeviceInfo_conn.BackColor = Color.White;
                                        Soft_info.BackColor = Color.White;
                                        updted_DeviceInfo.BackColor = Color.White;
                                        updted_SoftInfo.BackColor = Color.White;
                                        DeviceInfo_conn.Text = "?";
                                        Soft_info.Text = "?";
                                        updted_DeviceInfo.Text = "?";
                                        updted_SoftInfo.Text = "?";
                                        MessageBox.Show(Msg03);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion
        //********************************************************************************************************************************************
        #endregion
    }
}
