/*
 * Polls a Modbus RTU device over serialPort1 and shows the results on the form's labels. Each read
 * clears the port buffers and sends a frame from Build_MODBUS_Frame. On a one-wire link it first
 * skips the echoed request, then reads the reply byte by byte and checks either the CRC high byte
 * or the reply address before parsing anything. Multi-register replies lose their three header
 * bytes and are decoded by Parse_Recieved_Bytes into signed decimal strings, and Div10Round scales
 * the relay life value to a percentage. Fields such as FnotC, LnC, OW_flag and the sensor-error
 * flags choose units and label colours, and a failed reply check or an exception ends in
 * Disconnect.
 */
using System;
using System.Windows.Forms;
using System.Management;
using System.Threading;
using System.Drawing;

namespace ValteRo
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Reads the actual-temperature input register and then the high internal-temperature
        /// warning holding register, and colours bunifuCustomLabel3 by comparing the two. It
        /// returns true on the one-wire path, where nothing is read and "--?--" is shown. It
        /// returns false when textBox1 is empty while enabled (after Msg01), on a CRC mismatch, or
        /// on an exception.
        /// </summary>
        private bool Get_Actual_Temperature()
        {
            
            // func mirrors each reply byte so that ModRTU_CRC can run over the reply as a byte
            // array.
            byte[] func = new byte[8];
            bool Return = false;
            /***** Reading AI ActualTempeture  *****/
            if (OW_flag == onewire_flag.flag_1_wire)
            {
                bunifuCustomLabel3.ForeColor = Color.Red;
                bunifuCustomLabel3.Text = "--?--";
                Return = true;
            }
            else
            {
                byte[] sndBuff = new byte[8];
                UInt16[] rcvBufHex = new UInt16[10];
                UInt16[] rcvBufDec = new UInt16[10];
                int index = 0;
                if (string.IsNullOrEmpty(textBox1.Text) && textBox1.Enabled == true)
                {
                    MessageBox.Show(Msg01);
                }
                else
                {
                    // In two-wire mode a one-character deviceID is left-padded before the frame is
                    // built, so "7" becomes "07".
                    if ((OW_flag == onewire_flag.flag_2_wire) && (deviceID.Length == 1))
                    {
                        deviceID = '0' + deviceID;
                    }
                    sndBuff = Build_MODBUS_Frame(FC04, AI_actTemp, One);
                    try
                    {
                        serialPort1.DiscardOutBuffer();
                        serialPort1.DiscardInBuffer();
                        // ReadTimeout applies to each ReadByte call, so a silent device throws a
                        // TimeoutException after 3 s, and the catch block disconnects.
                        serialPort1.ReadTimeout = 3000;
                        serialPort1.Write(sndBuff, 0, 8);
                        Array.Clear(rcvBufHex, 0, 10);
                        // A one-register reply is seven bytes: address, function code, byte count,
                        // two data bytes and two CRC bytes. The value therefore sits in slots 3
                        // and 4.
                        for (index = 0; index < 7; ++index)
                        {
                            rcvBufHex[index] = (UInt16)serialPort1.ReadByte();
                            func[index] = (byte)rcvBufHex[index];
                        }

                        // Only the last reply byte is compared, against the high byte of
                        // ModRTU_CRC over the first six bytes. On a mismatch Disconnect is called
                        // and the method returns false without parsing the value.
                        if ((byte)((ModRTU_CRC(func, 6) >> 8)) != rcvBufHex[6])
                        {
                            /*********   Enable Configuration Tab & Boot Tab ******/
                            tabPage1.Show();
                            Disconnect();
                            return false;
                        }

                        // Each byte becomes two hex digits, so the four-digit string parses as a
                        // 16-bit pattern. Int16 parsing makes patterns from 0x8000 upward
                        // negative, so FF and 38 give "FF38" = -200.
                        string highByte = rcvBufHex[3].ToString("X");
                        if (highByte.Length == 1)
                        {
                            highByte = "0" + highByte;
                        }

                        string lowByte = rcvBufHex[4].ToString("X");
                        if (lowByte.Length == 1)
                        {
                            lowByte = "0" + lowByte;
                        }

                        Int16 Actual_Temp = Int16.Parse(highByte + lowByte, System.Globalization.NumberStyles.HexNumber);
                /*********************************************************/

                        System.Threading.Thread.Sleep(100);
                        // After the 100 ms pause the buffers are cleared again, so leftover bytes
                        // from the first exchange can't be read as part of the second reply.
                        serialPort1.DiscardOutBuffer();
                        serialPort1.DiscardInBuffer();
                        sndBuff = Build_MODBUS_Frame(FC03, AO_setHiWarningIntTemp, One);
                        serialPort1.Write(sndBuff, 0, 8);
                        for (index = 0; index < 7; ++index)
                        {
                            rcvBufDec[index] = (UInt16)serialPort1.ReadByte();
                            func[index] = (byte)rcvBufDec[index];
                        }
                        if ((byte)((ModRTU_CRC(func, 6) >> 8)) != rcvBufDec[6])
                        {
                            Disconnect();
                            return false;
                        }

                        // The warning register is decoded the same way as the temperature, high
                        // byte first, into a signed value.
                        string highByte_1 = rcvBufDec[3].ToString("X");
                        if (highByte_1.Length == 1)
                        {
                            highByte_1 = "0" + highByte_1;
                        }

                        string lowByte_1 = rcvBufDec[4].ToString("X");
                        if (lowByte_1.Length == 1)
                        {
                            lowByte_1 = "0" + lowByte_1;
                        }

                        Int16 setHiWarningIntTemp = Int16.Parse(highByte_1 + lowByte_1, System.Globalization.NumberStyles.HexNumber);

                        // Below the warning limit the value is green, or dark orange when SEDiff
                        // is 1. The other flags must also be 0, and FnotC must be 0 or
                        // UnitFahrenheitNotCelsius; any other combination shows red "--?--".
                        if (Actual_Temp < setHiWarningIntTemp)
                        {
                            /**** Green ****/
                            if ((FnotC == UnitFahrenheitNotCelsius) && (SECableResToHi == 0) && (SEDiff == 0) && (SELimit == 0))
                            {
                                bunifuCustomLabel3.ForeColor = Color.Green;
                                bunifuCustomLabel3.Text = Actual_Temp.ToString("D") + "°F";
                            }
                            else if ((FnotC == 0) && (SECableResToHi == 0) && (SEDiff == 0) && (SELimit == 0))
                            {
                                bunifuCustomLabel3.ForeColor = Color.Green;
                                bunifuCustomLabel3.Text = Actual_Temp.ToString("D") + "°C";
                            }

                            /**** Orange ****/
                            else if ((SECableResToHi == 0) && (SEDiff == 1) && (SELimit == 0) && (FnotC == 0))
                            {
                                bunifuCustomLabel3.ForeColor = Color.DarkOrange;
                                bunifuCustomLabel3.Text = Actual_Temp.ToString("D") + "°C";
                            }
                            else if ((SECableResToHi == 0) && (SEDiff == 1) && (SELimit == 0) && (FnotC == UnitFahrenheitNotCelsius))
                            {
                                bunifuCustomLabel3.ForeColor = Color.DarkOrange;
                                bunifuCustomLabel3.Text = Actual_Temp.ToString("D") + "°F";
                            }

                            /**** Red ****/
                            else
                            {
                                bunifuCustomLabel3.ForeColor = Color.Red;
                                bunifuCustomLabel3.Text = "--?--";
                            }
                        }
                        else if (Actual_Temp > setHiWarningIntTemp)
                        {
                            /**** Yellow ****/
                            if ((FnotC == UnitFahrenheitNotCelsius) && (SECableResToHi == 0) && (SEDiff == 0) && (SELimit == 0))
                            {
                                // Above the limit the value is gold in the current unit. A reading
                                // equal to the limit matches neither outer branch and leaves the
                                // label as it was.
                                bunifuCustomLabel3.ForeColor = Color.Gold;
                                bunifuCustomLabel3.Text = Actual_Temp.ToString("D") + "°F";
                            }
                            else if ((FnotC == 0) && (SECableResToHi == 0) && (SEDiff == 0) && (SELimit == 0))
                            {
                                bunifuCustomLabel3.ForeColor = Color.Gold;
                                bunifuCustomLabel3.Text = Actual_Temp.ToString("D") + "°C";
                            }
                            else
                            {
                                bunifuCustomLabel3.ForeColor = Color.Red;
                                bunifuCustomLabel3.Text = "--?--";
                            }
                        }
                        // Return is only set here, after both exchanges succeed. The CRC-failure
                        // paths return false directly and skip the Msg09 box.
                        Return = true;
                    }
                    catch (Exception)
                    {
                        Return = false;
                        Disconnect();

                        MessageBox.Show(Msg09);
                    }
                }
            }
            return Return;
        }
        /// <summary>
        /// Reads Eighteen holding registers from address 0 and fills the setpoint and temperature
        /// labels, in °F when FnotC is 2 and otherwise in °C. Returns false after an exception or
        /// a reply from another address, having disconnected.
        /// </summary>
        private bool device_status_holdingReg()
        {
            bool Return = false;
            byte[] func = new byte[8];
            string[] Board_1_value = new string[20];
            string[] Board_2_value = new string[20];
            Int16[] Return_Value = new Int16[16];
            // Holds the raw reply, one byte per slot. Its 100 slots bound the reply length that
            // the loop below can store.
            short[] ComDevice_Rx = new short[100];
            int index = 0;
            try
            {
                serialPort1.DiscardOutBuffer();
                serialPort1.DiscardInBuffer();

                serialPort1.ReadTimeout = 3000;
                // The request frame is kept because its bytes are reused below: func[0] for the
                // address check, func[5] for the reply length and func[7] for skipping the echo.
                func = Build_MODBUS_Frame(FC03, Zero, Eighteen);
                serialPort1.Write(func, 0, 8);

                // On a one-wire bus the sent frame comes back as echo. Bytes are discarded until
                // one equals the request's last byte, so the reply starts at the next read.
                if (OW_flag == onewire_flag.flag_1_wire)
                {
                    while (serialPort1.ReadByte() != func[7]);
                }

                // func[5] is the low byte of the register count in the eight-byte request. The
                // reply is that many two-byte registers plus address, function code, byte count
                // and two CRC bytes, so a count of 18 gives 18*2+5 = 41 bytes.
                int len = func[5] * 2 + 5;
                for (index = 0; index < len; index++)
                {

                    ComDevice_Rx[index] = (Int16)serialPort1.ReadByte();
                }

                // Checks only that the reply carries the device address sent in the request. As
                // with the CRC checks, a mismatch disconnects and returns false.
                if (func[0] != ComDevice_Rx[0])
                {
                    /*********   Enable Configuration Tab & Boot Tab ******/
                    tabPage1.Show();
                    Disconnect();
                    return false;
                }

                /******** remove headers unnecessary data ********/
                int z = 0;
                // Shifts the buffer left by three to drop address, function code and byte count.
                // Register n then sits at bytes 2n and 2n+1, and the last three slots keep their
                // old contents.
                for (index = 3; index < ComDevice_Rx.Length; index++)
                {
                    ComDevice_Rx[z] = ComDevice_Rx[index];
                    ++z;
                }

                /*****  Parse Received Data  *****/
                string setTemp = Parse_Recieved_Bytes(1, 0, ComDevice_Rx);
                // Each call passes (n+1, n) to decode register n alone. For example, (6, 5) reads
                // bytes 10 and 11, the sixth register from address 0.
                string setHysteresis = Parse_Recieved_Bytes(2, 1, ComDevice_Rx);
                string setLimiterTemp = Parse_Recieved_Bytes(3, 2, ComDevice_Rx);
                string setLimiterHysteresis = Parse_Recieved_Bytes(4, 3, ComDevice_Rx);
                string freeHoldingReg = Parse_Recieved_Bytes(5, 4, ComDevice_Rx);
                string setHiWarningIntTemp = Parse_Recieved_Bytes(6, 5, ComDevice_Rx);
                string setLoWarningIntTemp = Parse_Recieved_Bytes(7, 6, ComDevice_Rx);
                string setHiWarningProcessTemp = Parse_Recieved_Bytes(8, 7, ComDevice_Rx);
                string setLoWarningProcessTemp = Parse_Recieved_Bytes(9, 8, ComDevice_Rx);
                string minIntTemp = Parse_Recieved_Bytes(10, 9, ComDevice_Rx);
                /******************************************************************/
                string maxIntTemp = Parse_Recieved_Bytes(11, 10, ComDevice_Rx);
                string minProcessTemp = Parse_Recieved_Bytes(12, 11, ComDevice_Rx);
                string maxProcessTemp = Parse_Recieved_Bytes(13, 12, ComDevice_Rx);
                string sensorErrorDiffCounter = Parse_Recieved_Bytes(14, 13, ComDevice_Rx);
                string unitOverTemperatureCounter = Parse_Recieved_Bytes(15, 14, ComDevice_Rx);
                string discreteOutputCoil = Parse_Recieved_Bytes(16, 15, ComDevice_Rx);
                string commandRegister = Parse_Recieved_Bytes(17, 16, ComDevice_Rx);
                string passwordRegister = Parse_Recieved_Bytes(18, 17, ComDevice_Rx);




                // Only the unit suffix depends on FnotC; the numbers are shown as received, with
                // no conversion.
                if (FnotC == UnitFahrenheitNotCelsius)
                {
                    bunifuCustomLabel1.Text = maxProcessTemp + "°F";
                    bunifuCustomLabel2.Text = minProcessTemp + "°F";

                    // With LnC equal to LIMITER, labels 22 and 23 show the limiter hysteresis and
                    // temperature instead of the regular setpoint pair.
                    if (LnC == LIMITER)
                    {
                        bunifuCustomLabel22.Text = setLimiterHysteresis + "°F";
                        bunifuCustomLabel23.Text = setLimiterTemp + "°F";
                    }
                    else
                    {
                        bunifuCustomLabel22.Text = setHysteresis + "°F";
                        bunifuCustomLabel23.Text = setTemp + "°F";
                    }

                    bunifuCustomLabel37.Text = maxIntTemp + "°F";
                    bunifuCustomLabel7.Text = minIntTemp + "°F";
                    bunifuCustomLabel6.Text = unitOverTemperatureCounter;
                    bunifuCustomLabel32.Text = sensorErrorDiffCounter;
                }

                else
                {
                    bunifuCustomLabel1.Text = maxProcessTemp + "°C";
                    bunifuCustomLabel2.Text = minProcessTemp + "°C";

                    if (LnC == LIMITER)
                    {
                        bunifuCustomLabel22.Text = setLimiterHysteresis + "°C";
                        bunifuCustomLabel23.Text = setLimiterTemp + "°C";
                    }
                    else
                    {
                        bunifuCustomLabel22.Text = setHysteresis + "°C";
                        bunifuCustomLabel23.Text = setTemp + "°C";
                    }

                    bunifuCustomLabel37.Text = maxIntTemp + "°C";
                    bunifuCustomLabel7.Text = minIntTemp + "°C";
                    bunifuCustomLabel6.Text = unitOverTemperatureCounter;
                    bunifuCustomLabel32.Text = sensorErrorDiffCounter;
                }

                // Return becomes true only after every label has been written. An exception midway
                // leaves earlier labels updated and ends in the catch.
                Return = true;
            }

            catch (Exception)
            {
                Return = false;
                Disconnect();
                MessageBox.Show(Msg09);

            }
            return Return;
        }
        /// <summary>
        /// Reads discrete inputs from address 0 with FC02 and sets Heater_ON and the relay label
        /// from the RelayOn bits. It returns false on a CRC mismatch or an exception, after
        /// disconnecting.
        /// </summary>
        private bool Device_status_DIC()
        {
            bool Return;
            byte[] func = new byte[8];
            UInt16[] rcvBufDec = new UInt16[10];
            int index = 0;
            byte[] Msg = new byte[8];

            try
            {
                serialPort1.DiscardOutBuffer();
                serialPort1.DiscardInBuffer();

                serialPort1.ReadTimeout = 3000;
                func = Build_MODBUS_Frame(FC02, Zero, Fifteen);

                serialPort1.Write(func, 0, 8);

                if (OW_flag == onewire_flag.flag_1_wire)
                {
                    while (serialPort1.ReadByte() != func[7]);
                }

                // As in the single-register reads, seven bytes are taken: address, function code,
                // byte count, two packed input bytes and two CRC bytes.
                for (index = 0; index < 7; ++index)
                {
                    rcvBufDec[index] = (UInt16)serialPort1.ReadByte();
                    Msg[index] = (byte)rcvBufDec[index];
                }

                if ((byte)((ModRTU_CRC(Msg, 6) >> 8)) != rcvBufDec[6])
                {
                    /*********   Enable Configuration Tab & Boot Tab ******/
                    tabPage1.Show();
                    Disconnect();
                    return false;
                }

                /******************/
                UInt16 values = (UInt16)(rcvBufDec[4] << 8 | rcvBufDec[3]);
                // Byte 4 is shifted high and byte 3 stays low, so the first eight inputs form the
                // low bits of values, the bit order Modbus uses for packed discrete inputs. The
                // colour is reset to black before either text branch runs.
                bunifuCustomLabel21.ForeColor = System.Drawing.Color.Black;
                Result = (UInt16)(values & RelayOn);
                // ON needs every RelayOn bit set and OFF needs none. A partial match changes
                // neither Heater_ON nor the text, though the colour is already black. De selects
                // the AUF/AUS texts instead of ON/OFF.
                if (Result == RelayOn)
                {
                    Heater_ON = true;
                    if (De)
                    {
                        bunifuCustomLabel21.Text = "AUF";
                    }
                    else
                    {
                        bunifuCustomLabel21.Text = "ON";
                    }
                }
                else if (Result == 0x0000)
                {
                    Heater_ON = false;
                    if (De)
                    {
                        bunifuCustomLabel21.Text = "AUS";
                    }
                    else
                    {
                        bunifuCustomLabel21.Text = "OFF";
                    }
                }

                // Result is a shared field, and this second masking replaces the relay bits with
                // the SensorErrorLimit bits for whatever reads Result later.
                Result = (UInt16)(values & SensorErrorLimit);

                Return = true;
            }
            catch (Exception)
            {
                Return = false;
                Disconnect();
                MessageBox.Show(Msg09);
            }

            return Return;
        }

        /// <summary>
        /// Copies the bytes from Lo_Add*2 up to Hi_Add*2 of a header-stripped buffer and combines
        /// each pair, high byte first, into a signed 16-bit number. It returns the decimal text of
        /// the last pair only. With Hi_Add equal to Lo_Add nothing is copied and null comes back,
        /// and a range past the buffer's end throws IndexOutOfRangeException.
        /// </summary>
        private string Parse_Recieved_Bytes(Int16 Hi_Add, Int16 Lo_Add, Int16[] buffer)
        {
            string Data = null;
            Int16 sum;
            int z = 0;
            int index = 0;
            int j = 0;

            // The array length is twice the register span, always even, so the paired reads below
            // never run past its end.
            Int16[] HLD_Reg = new Int16[((Hi_Add - Lo_Add) * 2)];
            for (index = Lo_Add * 2; index < (Hi_Add * 2); index++)
            {
                HLD_Reg[j] = buffer[index];
                ++j;
            }

            for (int j1 = 0; j1 < HLD_Reg.Length; ++j1)
            {
                string highByte = HLD_Reg[j1].ToString("X");
                if (highByte.Length == 1)
                {
                    highByte = "0" + highByte;
                }

                // This extra increment, together with the loop's own, moves j1 by two per pass, so
                // each pass consumes one high/low byte pair.
                j1++;

                string lowByte = HLD_Reg[j1].ToString("X");
                if (lowByte.Length == 1)
                {
                    lowByte = "0" + lowByte;
                }

                // For example, bytes 0x01 and 0x2C give "012C", parsed as 300. Bytes 0xFF and 0xFF
                // give -1.
                sum = Int16.Parse(highByte + lowByte, System.Globalization.NumberStyles.HexNumber);

                Data = sum.ToString();// conversion from hex to dec 
                Data = Data.Replace(',', ' ');
                if (string.IsNullOrEmpty(Data))
                {
                    Data = "0";
                }

                ++z;
            }
            return Data;

        }
        /// <summary>
        /// Reads holding register 5, then Thirty_Three input registers from address 0, and fills
        /// the temperature, memory, counter and relay-life labels. Uses a 7000 ms read timeout instead of 3000
        /// ms.
        /// </summary>
        private bool device_status_AIR()
        {
            bool Return = false;
            byte[] func = new byte[8];

            UInt16[] rcvBufDec = new UInt16[10];
            short[] ComDevice_Rx = new short[100];
            int index = 0;
            byte[] Msg = new byte[8];
            try
            {
                serialPort1.DiscardOutBuffer();
                serialPort1.DiscardInBuffer();
                // The longer timeout covers every ReadByte in this method, including the echo
                // skipping on a one-wire link.
                serialPort1.ReadTimeout = 7000;
                // The first exchange reads the same warning register as the second request in
                // Get_Actual_Temperature; it is used below to colour the internal temperature.
                func = Build_MODBUS_Frame(FC03, AO_setHiWarningIntTemp, One);

                serialPort1.Write(func, 0, 8);

                if (OW_flag == onewire_flag.flag_1_wire)
                {
                    while (serialPort1.ReadByte() != func[7]) ;
                }

                // The count here is func[5] + 6, so a one-register request reads seven bytes,
                // matching the CRC check on slot 6.
                for (index = 0; index < func[5] + 6; index++)
                {
                    rcvBufDec[index] = (UInt16)serialPort1.ReadByte();
                    Msg[index] = (byte)rcvBufDec[index];
                }
                if ((byte)((ModRTU_CRC(Msg, 6) >> 8)) != rcvBufDec[6])
                {

                    /*********   Enable Configuration Tab & Boot Tab ******/
                    tabPage1.Show();
                    Disconnect();
                    return false;
                }

                string highByte = rcvBufDec[3].ToString("X");
                if (highByte.Length == 1)
                {
                    highByte = "0" + highByte;
                }

                string lowByte = rcvBufDec[4].ToString("X");
                if (lowByte.Length == 1)
                {
                    lowByte = "0" + lowByte;
                }

                Int16 setHiWarningIntTemp = Int16.Parse(highByte + lowByte, System.Globalization.NumberStyles.HexNumber);

                /***** Air HLD Reg *****/
                serialPort1.DiscardOutBuffer();
                // After clearing the buffers the code waits 40 ms before sending the
                // input-register request.
                serialPort1.DiscardInBuffer();
                Thread.Sleep(40);

                func = Build_MODBUS_Frame(FC04, Zero, Thirty_Three);
                serialPort1.Write(func, 0, 8);
                if (OW_flag == onewire_flag.flag_1_wire)
                {
                    while (serialPort1.ReadByte() != func[7]) ;
                }

                // Same length rule as the holding-register read: a count of n gives 2n + 5 bytes,
                // which must fit in ComDevice_Rx.
                int len = func[5] * 2 + 5;
                for (index = 0; index < len; index++)
                {
                    ComDevice_Rx[index] = (Int16)serialPort1.ReadByte();
                }

                /******** remove headers unnecessary data ********/
                int z = 0;
                // Same header strip as in device_status_holdingReg, so input register n is at
                // bytes 2n and 2n+1.
                for (index = 3; index < ComDevice_Rx.Length; index++)
                {
                    ComDevice_Rx[z] = ComDevice_Rx[index];
                    ++z;
                }

                /***** End remove headers unnecessary data *****/


                string discreteInputCoil = Parse_Recieved_Bytes(23, 22, ComDevice_Rx);
                // Only registers 22 to 32 of the reply are decoded, each passed as (n+1, n) like
                // the line above.
                string actTemp = Parse_Recieved_Bytes(24, 23, ComDevice_Rx);
                string intTemp = Parse_Recieved_Bytes(25, 24, ComDevice_Rx);
                string relayLifeTime = Parse_Recieved_Bytes(26, 25, ComDevice_Rx);
                string cableResistance = Parse_Recieved_Bytes(27, 26, ComDevice_Rx);
                string absMinIntTemp = Parse_Recieved_Bytes(28, 27, ComDevice_Rx);
                string absMaxIntTemp = Parse_Recieved_Bytes(29, 28, ComDevice_Rx);
                string absMinProcessTemp = Parse_Recieved_Bytes(30, 29, ComDevice_Rx);
                string absMaxProcessTemp = Parse_Recieved_Bytes(31, 30, ComDevice_Rx);
                string absUnitOverTemperatureCounter = Parse_Recieved_Bytes(32, 31, ComDevice_Rx);
                string absWDTresetCounter = Parse_Recieved_Bytes(33, 32, ComDevice_Rx);



                /******* color of life time percentage *******/
                if (RLT80per == 1)
                {
                    // The relay-life colour comes from the RLT80per and RLTOver fields, not from
                    // the value just read. RLT80per wins when both are 1.
                    bunifuCustomLabel4.ForeColor = System.Drawing.Color.Gold;
                }
                else if (RLTOver == 1)
                {
                    bunifuCustomLabel4.ForeColor = System.Drawing.Color.Red;
                }
                else
                {
                    bunifuCustomLabel4.ForeColor = System.Drawing.Color.Green;
                }

                bunifuCustomLabel33.Text = cableResistance;

                // The raw value is divided by ten with rounding, so 875 gives 88 and the label
                // shows "88%". A non-numeric or null string throws, and the catch disconnects.
                LifeTime = Div10Round(Int32.Parse(relayLifeTime));
                bunifuCustomLabel4.Text = LifeTime + "%";
                bunifuCustomLabel8.Text = absUnitOverTemperatureCounter;
                bunifuCustomLabel34.Text = absWDTresetCounter;

                /******** Temp. unit as F ********/
                if (FnotC == UnitFahrenheitNotCelsius)
                {
                    // As in the holding-register read, only the suffix follows FnotC; values are
                    // shown unconverted.
                    bunifuCustomLabel9.Text = intTemp + "°F";
                    bunifuCustomLabel17.Text = absMinProcessTemp + "°F";
                    bunifuCustomLabel16.Text = absMaxProcessTemp + "°F";
                    bunifuCustomLabel15.Text = absMinIntTemp + "°F";
                    bunifuCustomLabel14.Text = absMaxIntTemp + "°F";
                }

                /*****************  °C supported *******************/
                else
                {
                    bunifuCustomLabel9.Text = intTemp + "°C";
                    bunifuCustomLabel17.Text = absMinProcessTemp + "°C";
                    bunifuCustomLabel16.Text = absMaxProcessTemp + "°C";
                    bunifuCustomLabel15.Text = absMinIntTemp + "°C";
                    bunifuCustomLabel14.Text = absMaxIntTemp + "°C";
                }

                /***** UOT and sensor threshold colors *****/
                if (Int16.Parse(intTemp) > setHiWarningIntTemp)
                {
                    // Gold for an internal temperature above the warning register takes precedence
                    // over the red UOT state. Green is shown only when neither applies.
                    bunifuCustomLabel9.ForeColor = Color.Gold;
                }
                else if (UOT == UnitOverTemperature)
                {
                    bunifuCustomLabel9.ForeColor = Color.Red;
                }
                else
                {
                    bunifuCustomLabel9.ForeColor = Color.Green;
                }
                Return = true;

            }
            catch
            {
                Return = false;
                Disconnect();
                MessageBox.Show(Msg09);
            }
            return Return;
        }
        /// <summary>
        /// Divides by ten and rounds halves away from zero. 157 gives 16 (remainder 7), 154 gives
        /// 15, and -155 gives -16, because C# truncates -155/10 to -15 and the remainder moves it
        /// one further from zero.
        /// </summary>
        private int Div10Round(int value)
        {
            bool isnegative = false;
            if (value < 0)
            {
                isnegative = true;
            }

            // Math.Abs is needed because % keeps the dividend's sign; -157 % 10 is -7, whose
            // absolute value 7 passes the test.
            if (Math.Abs(value % 10) >= 5)
            {
                if (isnegative)
                {
                    value = (value / 10) - 1;
                }
                else
                {
                    value = (value / 10) + 1;
                }
            }
            else
            {
                // Remainders from -4 to 4 just truncate toward zero, so -154 gives -15 and 4 gives
                // 0.
                value = value / 10;
            }
            return value;
        }
    }
    
}
