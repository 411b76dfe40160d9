using System;
using System.ComponentModel;
using System.Drawing;
using System.IO.Ports;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows.Forms;
using System.Management;
using System.IO;

namespace ValteRo
{
    public partial class Form1 : Form
    {
        #region Function

        //////////////////////////////////////////////////////////////////////////////////////////////////   
        /// 
        ///                             Device Coil Status => Heater , Warning , Error
        ///                             Works with Limiter and Controller
        /// 
        //////////////////////////////////////////////////////////////////////////////////////////////////

        private Boolean Device_Coil_Status()
        {
            //-------------------------
            //  Variables
            //-------------------------

            byte[] Modbus_Frame_Bytes = new byte[8];
            // Reads 15 status bits from the device over serialPort1. It decodes heater state,
            // temperature unit, limiter or controller type and sensor faults into fields and
            // labels. It returns true only when the exchange and the display update completed. It
            // blocks until each reply byte arrives or times out.
            UInt16[] ReceiveByteData = new UInt16[10];
            int x = 0;
            Boolean Send_Successful = false;
            byte[] Modbus_Byte_Cache = new byte[8];

            try
            {
                // Clear Buffer
                this.serialPort1.DiscardOutBuffer();
                // Both buffers are cleared so that leftover bytes from an earlier exchange are not
                // taken as the start of this reply.
                this.serialPort1.DiscardInBuffer();

                // Reset Timeout
                serialPort1.ReadTimeout = 8000;


                // The start address " 00 00" and the count " 00 0F" (15 bits) are passed as
                // space-prefixed hex byte strings. The frame is then written as exactly 8 bytes,
                // so Build_MODBUS_Frame has to return an array of at least that length, or Write
                // throws.
                Modbus_Frame_Bytes = Build_MODBUS_Frame(FC02, Zero, Fifteen);

                // Send
                this.serialPort1.Write(Modbus_Frame_Bytes, 0, 8);

                if (OW_flag == onewire_flag.flag_1_wire)
                {
                    while ((UInt16)serialPort1.ReadByte() != Modbus_Frame_Bytes[7]) ;
                }

                // Receive Bytes
                for (x = 0; x < 7; x++)
                {
                    // Seven reply bytes are read. The status bits come from bytes 3 and 4, and
                    // byte 0 is compared with the address byte sent in frame byte 0.
                    ReceiveByteData[x] = (UInt16)serialPort1.ReadByte();
                    Modbus_Byte_Cache[x] = (byte)ReceiveByteData[x];
                }

                #region Comm
                if (((ModRTU_CRC(Modbus_Byte_Cache, 6) >> 8) != ReceiveByteData[6]) || Modbus_Frame_Bytes[0] != ReceiveByteData[0])
                {
                    tabPage1.Show();
                    this.Disconnect();
                    return false;
                }
                #endregion

                // Byte 3 becomes the low half and byte 4 the high half of Status. Example: byte 3
                // = 0x05 and byte 4 = 0x40 give Status = 0x4005, with bits 0, 2 and 14 set. Every
                // mask below is tested against this one word.
                UInt16 Status = (UInt16)((ReceiveByteData[4] << 8) | ReceiveByteData[3]);


                #region Switch

                // Each flag test compares against the mask itself. With a one-bit mask this means
                // "bit set". If a mask had several bits and only some were set, neither branch
                // would run, and the label or field would keep the value from the previous read.
                Result = (UInt16)(Status & RelayOn);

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
                else if (Result == 0)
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


                #endregion

                
                #region Temperature

                Result = (UInt16)(Status & UnitFahrenheitNotCelsius);
                // FnotC keeps the masked value, either 0 or UnitFahrenheitNotCelsius, not 0/1.
                // Code reading it has to compare against the mask.
                FnotC = Result;
                if (Result == UnitFahrenheitNotCelsius)
                {
                    // All six unit labels are switched together. A new temperature label needs
                    // adding to both the °F and the °C list.
                    label42.Text = "°F";
                    label29.Text = "°F";
                    label26.Text = "°F";
                    label23.Text = "°F";
                    label21.Text = "°F";
                    label19.Text = "°F";
                }
                else if (Result == 0)
                {
                    label42.Text = "°C";
                    label29.Text = "°C";
                    label26.Text = "°C";
                    label23.Text = "°C";
                    label21.Text = "°C";
                    label19.Text = "°C";
                }

                #endregion


                #region Limiter or controler

                Result = (UInt16)(Status & LIMITER);
                // LnC holds the masked value, either 0 or LIMITER, not 0/1.
                LnC = Result;
                if (Result == LIMITER)
                {
                    groupBox3.Text = "LIMITER";
                }
                else if (Result == 0)
                {
                    groupBox3.Text = "CONTROLLER";
                }

                #endregion


                #region Warning

                Result = (UInt16)(Status & LimiterOverTemp);

                Result = (UInt16)(Status & WarningIntTemp);

                Result = (UInt16)(Status & WarningProcessTemp);

                Result = (UInt16)(Status & WarningWDTReset);

                Result = (UInt16)(Status & War_02);

                #endregion


                #region Error

                Result = (UInt16)(Status & SensorErrorLimit);

                if (Result == SensorErrorLimit)
                {
                    // SELimit, SECableResToHi and SEDiff are kept as 0/1 so the display block
                    // below can match them exactly. A value other than 0 or 1 would match none of
                    // its eight cases.
                    SELimit = 1;
                }
                else if (Result == 0)
                {
                    SELimit = 0;
                }


                Result = (UInt16)(Status & SensorErrorCableResToHi);
                if (Result == SensorErrorCableResToHi)
                {
                    SECableResToHi = 1;
                }
                else if (Result == 0)
                {
                    SECableResToHi = 0;
                }


                Result = (UInt16)(Status & SensorErrorDiff);
                if (Result == SensorErrorDiff)
                {
                    SEDiff = 1;
                }
                else if (Result == 0)
                {
                    SEDiff = 0;
                }


                Result = (UInt16)(Status & Err3);


                Result = (UInt16)(Status & RelayLifeTime80percent);
                if (Result == RelayLifeTime80percent)
                {
                    RLT80per = 1;
                }
                else if (Result == 0)
                {
                    RLT80per = 0;
                }


                Result = (UInt16)(Status & RelayLifeTimeOver);
                if (Result == RelayLifeTimeOver)
                {
                    RLTOver = 1;
                }
                else if (Result == 0)
                {
                    RLTOver = 0;
                }

                Result = (UInt16)(Status & UnitOverTemperature);
                // UOT stores the masked value. Nothing in this method displays it.
                UOT = Result;


                Result = (UInt16)(Status & Err_04);

                Result = 0;

                #endregion

                
                #region Sensor Error Disply
                // The eight branches cover every 0/1 combination of SELimit, SECableResToHi and
                // SEDiff. Label 30 shows the limit fault, 29 the cable resistance fault, 28 the
                // difference fault, and 31 the summary. A difference fault on its own is a warning
                // in DarkOrange. Any case with a limit or cable fault is an error in Red and also
                // sets bunifuCustomLabel3 to "--?--".
                if(OW_flag == onewire_flag.flag_2_wire)
                {
                    if (SELimit == 0 && SECableResToHi == 0 && SEDiff == 0)
                    {
                        bunifuCustomLabel31.ForeColor = System.Drawing.Color.Green;
                        bunifuCustomLabel30.Visible = false;
                        bunifuCustomLabel29.Visible = false;
                        bunifuCustomLabel28.Visible = false;
                        bunifuCustomLabel31.Text = "OK";

                    }

                    else if (SELimit == 0 && SECableResToHi == 0 && SEDiff == 1)
                    {
                        bunifuCustomLabel3.ForeColor = System.Drawing.Color.DarkOrange;
                        bunifuCustomLabel31.ForeColor = System.Drawing.Color.DarkOrange;
                        bunifuCustomLabel28.ForeColor = System.Drawing.Color.DarkOrange;
                        // Sensor_Stat_Warn and Sensor_Stat_WarnErr are set only in cases that
                        // include a difference fault. Warn is used when the difference is the only
                        // fault. WarnErr is used when it comes with a limit or cable fault.
                        Sensor_Stat_Warn = true;
                        Sensor_Stat_WarnErr = false;
                        if (De)
                        {
                            bunifuCustomLabel31.Text = "Warnung";
                        }
                        else
                        {
                            bunifuCustomLabel31.Text = "Warning";
                        }
                        bunifuCustomLabel30.Visible = false;
                        bunifuCustomLabel29.Visible = false;
                        bunifuCustomLabel28.Visible = true;
                        // SED, SEL and SEC mirror which of the detail labels 28, 30 and 29 this
                        // case makes visible.
                        SED = true;
                        SEL = false;
                        SEC = false;
                        if (De)
                        {
                            bunifuCustomLabel28.Text = "Sensorfehlerunterschied";
                        }
                        else
                        {
                            bunifuCustomLabel28.Text = "Sensor Error Difference";
                        }
                    }

                    else if (SELimit == 0 && SECableResToHi == 1 && SEDiff == 0)
                    {
                        bunifuCustomLabel31.ForeColor = System.Drawing.Color.Red;
                        bunifuCustomLabel29.ForeColor = System.Drawing.Color.Red;
                        if (De)
                        {
                            bunifuCustomLabel31.Text = "Fehler";
                        }
                        else
                        {
                            bunifuCustomLabel31.Text = "Error";
                        }
                        bunifuCustomLabel30.Visible = false;
                        bunifuCustomLabel29.Visible = true;
                        bunifuCustomLabel28.Visible = false;
                        bunifuCustomLabel3.ForeColor = System.Drawing.Color.Red;
                        bunifuCustomLabel3.Text = "--?--";
                        SED = false;
                        SEL = false;
                        SEC = true;
                        if (De)
                        {
                            bunifuCustomLabel29.Text = "Sensorkabelwiderstand zu hoch";
                        }
                        else
                        {
                            bunifuCustomLabel29.Text = "Sensor Cable Resistance Too High";
                        }
                    }

                    else if (SELimit == 0 && SECableResToHi == 1 && SEDiff == 1)
                    {
                        bunifuCustomLabel28.ForeColor = System.Drawing.Color.DarkOrange;
                        bunifuCustomLabel31.ForeColor = System.Drawing.Color.Red;
                        bunifuCustomLabel29.ForeColor = System.Drawing.Color.Red;
                        Sensor_Stat_WarnErr = true;
                        Sensor_Stat_Warn = false;
                        if (De)
                        {
                            bunifuCustomLabel31.Text = "Fehler";
                        }
                        else
                        {
                            bunifuCustomLabel31.Text = "Error";
                        }
                        bunifuCustomLabel30.Visible = false;
                        bunifuCustomLabel29.Visible = true;
                        bunifuCustomLabel28.Visible = true;
                        bunifuCustomLabel3.ForeColor = System.Drawing.Color.Red;
                        bunifuCustomLabel3.Text = "--?--";
                        SEL = false;
                        SEC = true;
                        SED = true;
                        if (De)
                        {
                            bunifuCustomLabel29.Text = "Sensorkabelwiderstand zu hoch";
                            bunifuCustomLabel28.Text = "Sensorfehlerunterschied";
                        }
                        else
                        {
                            bunifuCustomLabel29.Text = "Sensor Cable Resistance Too High";
                            bunifuCustomLabel28.Text = "Sensor Error Difference";
                        }
                    }

                    else if (SELimit == 1 && SECableResToHi == 0 && SEDiff == 0)
                    {
                        bunifuCustomLabel31.ForeColor = System.Drawing.Color.Red;
                        bunifuCustomLabel30.ForeColor = System.Drawing.Color.Red;
                        if (De)
                        {
                            bunifuCustomLabel31.Text = "Fehler";
                        }
                        else
                        {
                            bunifuCustomLabel31.Text = "Error";
                        }
                        bunifuCustomLabel30.Visible = true;
                        bunifuCustomLabel29.Visible = false;
                        bunifuCustomLabel28.Visible = false;
                        bunifuCustomLabel3.ForeColor = System.Drawing.Color.Red;
                        bunifuCustomLabel3.Text = "--?--";
                        SEL = true;
                        SEC = false;
                        SED = false;
                        if (De)
                        {
                            bunifuCustomLabel30.Text = "Sensorfehlergrenze";
                        }
                        else
                        {
                            bunifuCustomLabel30.Text = "Sensor Error Limit";
                        }
                    }

                    else if (SELimit == 1 && SECableResToHi == 0 && SEDiff == 1)
                    {
                        bunifuCustomLabel30.ForeColor = System.Drawing.Color.Red;
                        bunifuCustomLabel28.ForeColor = System.Drawing.Color.DarkOrange;
                        bunifuCustomLabel31.ForeColor = System.Drawing.Color.Red;
                        Sensor_Stat_Warn = false;
                        Sensor_Stat_WarnErr = true;
                        if (De)
                        {
                            bunifuCustomLabel31.Text = "Fehler";
                        }
                        else
                        {
                            bunifuCustomLabel31.Text = "Error";
                        }
                        bunifuCustomLabel30.Visible = true;
                        bunifuCustomLabel29.Visible = false;
                        bunifuCustomLabel28.Visible = true;
                        bunifuCustomLabel3.ForeColor = System.Drawing.Color.Red;
                        bunifuCustomLabel3.Text = "--?--";
                        SEL = true;
                        SED = true;
                        SEC = false;
                        if (De)
                        {
                            bunifuCustomLabel30.Text = "Sensorfehlergrenze";
                            bunifuCustomLabel28.Text = "Sensorfehlerunterschied";
                        }
                        else
                        {
                            bunifuCustomLabel30.Text = "Sensor Error Limit";
                            bunifuCustomLabel28.Text = "Sensor Error Difference";
                        }
                    }

                    else if (SELimit == 1 && SECableResToHi == 1 && SEDiff == 0)
                    {
                        bunifuCustomLabel31.ForeColor = System.Drawing.Color.Red;
                        bunifuCustomLabel30.ForeColor = System.Drawing.Color.Red;
                        bunifuCustomLabel29.ForeColor = System.Drawing.Color.Red;
                        if (De)
                        {
                            bunifuCustomLabel31.Text = "Fehler";
                        }
                        else
                        {
                            bunifuCustomLabel31.Text = "Error";
                        }
                        bunifuCustomLabel30.Visible = true;
                        bunifuCustomLabel29.Visible = true;
                        bunifuCustomLabel28.Visible = false;
                        bunifuCustomLabel3.ForeColor = System.Drawing.Color.Red;
                        bunifuCustomLabel3.Text = "--?--";
                        SEL = true;
                        SEC = true;
                        SED = false;
                        if (De)
                        {
                            bunifuCustomLabel30.Text = "Sensorfehlergrenze";
                            bunifuCustomLabel29.Text = "Sensorkabelwiderstand zu hoch";
                        }
                        else
                        {
                            bunifuCustomLabel30.Text = "Sensor Error Limit";
                            bunifuCustomLabel29.Text = "Sensor Cable Resistance Too High";
                        }
                    }

                    else if (SELimit == 1 && SECableResToHi == 1 && SEDiff == 1)
                    {
                        bunifuCustomLabel30.ForeColor = System.Drawing.Color.Red;
                        bunifuCustomLabel29.ForeColor = System.Drawing.Color.Red;
                        bunifuCustomLabel28.ForeColor = System.Drawing.Color.DarkOrange;
                        bunifuCustomLabel31.ForeColor = System.Drawing.Color.Red;
                        Sensor_Stat_Warn = false;
                        Sensor_Stat_WarnErr = true;
                        if (De)
                        {
                            bunifuCustomLabel31.Text = "Fehler";
                        }
                        else
                        {
                            bunifuCustomLabel31.Text = "Error";
                        }
                        bunifuCustomLabel30.Visible = true;
                        bunifuCustomLabel29.Visible = true;
                        bunifuCustomLabel28.Visible = true;
                        bunifuCustomLabel3.ForeColor = System.Drawing.Color.Red;
                        bunifuCustomLabel3.Text = "--?--";
                        SEL = true;
                        SEC = true;
                        SED = true;
                        if (De)
                        {
                            bunifuCustomLabel30.Text = "Sensorfehlergrenze";
                            bunifuCustomLabel29.Text = "Sensorkabelwiderstand zu hoch";
                            bunifuCustomLabel28.Text = "Sensorfehlerunterschied";
                        }
                        else
                        {
                            bunifuCustomLabel30.Text = "Sensor Error Limit";
                            bunifuCustomLabel29.Text = "Sensor Cable Resistance Too High";
                            bunifuCustomLabel28.Text = "Sensor Error Difference";
                        }
                    }
                    
                }
                else if (OW_flag == onewire_flag.flag_1_wire)
                {
                    bunifuCustomLabel31.ForeColor = System.Drawing.Color.Red;
                    bunifuCustomLabel30.Visible = false;
                    bunifuCustomLabel29.Visible = false;
                    bunifuCustomLabel28.Visible = false;
                    bunifuCustomLabel31.Text = "--?--";
                }
                #endregion

                // This is reached only after the read, the decoding and the display all ran
                // without an exception.
                Send_Successful = true;
            }
            catch (Exception)
            {
                // Any exception ends here, such as a read timeout, a closed port or an I/O error.
                // The connection is dropped, Msg09 is shown and the method returns false.
                Send_Successful = false;
                this.Disconnect();
                MessageBox.Show(Msg09);
            }
            return Send_Successful;
        }




        #endregion

        #region GUI Event
        // Update Button 
        private void Updatee_btn_Click(object sender, EventArgs e)
        {
            // RunWorkerAsync throws InvalidOperationException while the worker is still busy, so a
            // click during a running update does nothing.
            if(backgroundWorker1.IsBusy == false)
            {
                // The button, timer1 and tabPage1 are disabled before the worker starts. This
                // handler does not enable them again.
                Updatee_btn.Enabled = false;
                timer1.Enabled = false;
                updted_DeviceInfo.BackColor = Color.Transparent;
                updted_SoftInfo.BackColor = Color.Transparent;
                updted_DeviceInfo.BackColor = Color.White;
                updted_SoftInfo.BackColor = Color.White;
                // "?" marks the device and software info as not yet read for this run.
                updted_DeviceInfo.Text = "?";
                updted_SoftInfo.Text = "?";
                
                
                tabPage1.Enabled = false;
                backgroundWorker1.RunWorkerAsync();
            }

        }

        // Minimize Button
        private void bunifuImageButton3_Click(object sender, EventArgs e)
        {
            this.WindowState = FormWindowState.Minimized;
        }


        // Restore Button

        private void bunifuImageButton4_Click(object sender, EventArgs e)
        {
            this.WindowState = FormWindowState.Normal;
            // Restore hides its own button and shows bunifuImageButton6 in its place.
            bunifuImageButton4.Visible = false;
            bunifuImageButton6.Visible = true;
        }

        private void bunifuImageButton5_Click(object sender, EventArgs e)
        {
            bunifuPages1.SelectedTab = tabPage2;
        }



        #endregion


        //////////////////////////////////////////////////////////////////////////////////////////////////
        /// 
        ///                                  Client License Validation
        /// 
        //////////////////////////////////////////////////////////////////////////////////////////////////
        private void textBox1_KeyPress(object sender, KeyPressEventArgs e)
        {
            //here we're going to allow just some characters
            if ((e.KeyChar < '0' || e.KeyChar > '9') && (e.KeyChar != (char)8) && (e.KeyChar < 'A' || e.KeyChar > 'F') && (e.KeyChar < 'a' || e.KeyChar > 'f'))
            {
                //this is what you have to do to cancel the key input when its incorrect
                e.Handled = true;
            }
        }

        
        //////////////////////////////////////////////////////////////////////////////////////////////////
        /// 
        ///                             Activation Error Handling - Eng.
        /// 
        //////////////////////////////////////////////////////////////////////////////////////////////////
        private string Lic_error_En(int err)
        {
            // Maps license result codes -3 to 21, and 99, to English text. Any other code,
            // including 0, returns null, which shows as an empty label. Codes 15 and 16, 8 and 19,
            // and 9 and 20 share a text. Lic_error_De has to keep the same set of codes.
            string error_Str = null;

            if (err == -3)
            {
                error_Str = "Number of Activations for this license code are exceeded ";
            }
            else if (err == -2)
            {
                error_Str = "License Server is Disable";
            }
            else if (err == -1)
            {
                error_Str = "Server Validation Warning, Please connect your PC to the Internet";
            }
            else if (err == 1)
            {
                error_Str = "No Internet Connection, Please connect your PC to the Internet";
            }
            else if (err == 2)
            {
                error_Str = "License Connection Lost";
            }
            else if (err == 3)
            {
                error_Str = "License Code is in Lockout, Plesae contact Technical support";
            }
            else if (err == 4)
            {
                error_Str = "License CDM File is Invalid";
            }
            else if (err == 5)
            {
                error_Str = "Invalid Product key";
            }
            else if (err == 6)
            {
                error_Str = "Invalid Activation Code";
            }
            else if (err == 7)
            {
                error_Str = "Invalid License Password";
            }
            else if (err == 8)
            {
                error_Str = "Activation Expected";
            }
            else if (err == 9)
            {
                error_Str = "Reactivation Expected";
            }
            else if (err == 10)
            {
                error_Str = "Activation Code is Banned";
            }
            else if (err == 11)
            {
                error_Str = "Email not Provided";
            }
            else if (err == 12)
            {
                error_Str = "Invalid Build Number";
            }
            else if (err == 13)
            {
                error_Str = "Evaluation code already sent";
            }
            else if (err == 14)
            {
                error_Str = "Evaluation code unavailable";
            }
            else if (err == 15)
            {
                error_Str = "License CDM File is Expired";
            }
            else if (err == 16)
            {
                error_Str = "License CDM File is Expired";
            }
            else if (err == 17)
            {
                error_Str = "Invalid New Password";
            }
            else if (err == 18)
            {
                error_Str = "CDM File is write Protected";
            }
            else if (err == 19)
            {
                error_Str = "Activation Expected";
            }
            else if (err == 20)
            {
                error_Str = "Reactivation Expected";
            }
            else if (err == 21)
            {
                error_Str = "Activation Exceeded";
            }
            else if (err == 99)
            {
                error_Str = "Operation Failed";
            }

            return error_Str;
        }



        //////////////////////////////////////////////////////////////////////////////////////////////////
        /// 
        ///                             Activation Error Handling - Ger.
        /// 
        //////////////////////////////////////////////////////////////////////////////////////////////////
        private string Lic_error_De(int err)
        {
            // German counterpart of Lic_error_En with the same codes. An unmapped code returns
            // null.
            string error_Str = null;

            if (err == -3)
            {
                error_Str = "Die Anzahl der Aktivierungen für diesen Lizenzcode wurde überschritten";
            }
            else if (err == -2)
            {
                error_Str = "Der Lizenzserver ist deaktiviert";
            }
            else if (err == -1)
            {
                error_Str = "Servervalidierung Warnung, Bitte verbinden Sie Ihren PC mit dem Internet";
            }
            else if (err == 1)
            {
                error_Str = "Keine Internetverbindung. Bitte verbinden Sie Ihren PC mit dem Internet";
            }
            else if (err == 2)
            {
                error_Str = "Lizenzverbindung verloren";
            }
            else if (err == 3)
            {
                error_Str = "Der Lizenzcode befindet sich in Lockout. Bitte wenden Sie sich an den technischen Support";
            }
            else if (err == 4)
            {
                error_Str = "Lizenz-CDM-Datei ist ungültig";
            }
            else if (err == 5)
            {
                error_Str = "Ungültiger Produktschlüssel";
            }
            else if (err == 6)
            {
                error_Str = "Ungültiger Aktivierungscode";
            }
            else if (err == 7)
            {
                error_Str = "Ungültiges Lizenzkennwort";
            }
            else if (err == 8)
            {
                error_Str = "Aktivierung erwartet";
            }
            else if (err == 9)
            {
                error_Str = "Reaktivierung erwartet";
            }
            else if (err == 10)
            {
                error_Str = "Aktivierungscode ist gesperrt";
            }
            else if (err == 11)
            {
                error_Str = "E-Mail nicht bereitgestellt";
            }
            else if (err == 12)
            {
                error_Str = "Ungültige Build-Nummer";
            }
            else if (err == 13)
            {
                error_Str = "Bewertungscode bereits gesendet";
            }
            else if (err == 14)
            {
                error_Str = "Bewertungscode nicht verfügbar";
            }
            else if (err == 15)
            {
                error_Str = "Lizenz-CDM-Datei ist abgelaufen";
            }
            else if (err == 16)
            {
                error_Str = "Lizenz-CDM-Datei ist abgelaufen";
            }
            else if (err == 17)
            {
                error_Str = "Ungültiges neues Passwort";
            }
            else if (err == 18)
            {
                error_Str = "CDM-Datei ist schreibgeschützt";
            }
            else if (err == 19)
            {
                error_Str = "Aktivierung erwartet";
            }
            else if (err == 20)
            {
                error_Str = "Reaktivierung erwartet";
            }
            else if (err == 21)
            {
                error_Str = "Aktivierung überschritten";
            }
            else if (err == 99)
            {
                error_Str = "Operation fehlgeschlagen";
            }

            return error_Str;
        }


        
        private void bunifuButton2_Click(object sender, EventArgs e)
        {            
            int aa = 0;

            if (aa > 0)
            {
                if (aa == 98)
                {
                    label16.Visible = false;
                }
                else
                {
                    Active_err = true;
                    already_active = false;
                    active_succ = false;
                    active_error = aa;

                    string errCode = null;

                    label16.Visible = true;

                    if (De)
                    {
                        errCode = Lic_error_De(aa);

                        label16.Text = errCode;
                    }
                    else
                    {
                        errCode = Lic_error_En(aa);

                        label16.Text = errCode;
                    }
                }
                    
            }
            else
            {
                active_succ = true;
                already_active = false;
                Active_err = false;
                String Text_Language;
                label16.Visible = true;


                // Both languages choose "Param+Status", so activation marks both the status page
                // (tabPage5, label39) and the parameter page (tabPage4, label41) active and starts
                // timer1.
                if (De == true)
                {
                    Text_Language = "Param+Status";
                }
                else
                {
                    Text_Language = "Param+Status";
                }

                if (Text_Language == "Status")
                {
                    label39.ForeColor = Color.Green;
                    // The displayed words follow En, not De. Whenever En is false the German text
                    // is shown.
                    if (En)
                    {
                        label39.Text = "Active";
                    }
                    else
                    {
                        label39.Text = "Aktiv";
                    }
                        
                    lab39_IsInact = false;
                    tabPage5.Enabled = true;
                    timer1.Enabled = true;

                    label41.ForeColor = Color.Red;
                    if (En)
                    {
                        label41.Text = "Inactive";
                    }
                    else
                    {
                        label41.Text = "Inaktiv";
                    }
                        
                    lab41_IsInact = true;
                    tabPage4.Enabled = false;
                }
                else if (Text_Language == "Param")
                {
                    label41.ForeColor = Color.Green;
                    if (En)
                    {
                        label41.Text = "Active";
                    }
                    else
                    {
                        label41.Text = "Aktiv";
                    }
                        
                    lab41_IsInact = false;
                    tabPage4.Enabled = true;

                    label39.ForeColor = Color.Red;
                    if (En)
                    {
                        label39.Text = "Inactive";
                    }
                    else
                    {
                        label39.Text = "Inaktiv";
                    }
                        
                    lab39_IsInact = true;
                    tabPage5.Enabled = false;
                    If_Inactive();


                }
                else if (Text_Language == "Param+Status")
                {
                    label41.ForeColor = Color.Green;
                    label39.ForeColor = Color.Green;
                    if (En)
                    {
                        label39.Text = "Active";
                    }
                    else
                    {
                        label39.Text = "Aktiv";
                    }
                        
                    lab39_IsInact = false;
                    tabPage5.Enabled = true;
                    timer1.Enabled = true;

                    if (En)
                    {
                        label41.Text = "Active";
                    }
                    else
                    {
                        label41.Text = "Aktiv";
                    }
                        
                    lab41_IsInact = false;
                    tabPage4.Enabled = true;
                }

                // Only one of Activate and Deactivate is visible at a time. Deactivation swaps
                // them back.
                btnActivate.Visible = false;
                btnDeactivate.Visible = true;
            }

        }



        //////////////////////////////////////////////////////////////////////////////////////////////////
        ///                                   Deactivation
        //////////////////////////////////////////////////////////////////////////////////////////////////

        private void If_Inactive()
        {
            // Resets every status reading on the status page to the "-?-" placeholder.
            bunifuCustomLabel3.Text = "-?-";
            bunifuCustomLabel2.Text = "-?-";
            bunifuCustomLabel1.Text = "-?-";
            bunifuCustomLabel9.Text = "-?-";
            bunifuCustomLabel37.Text = "-?-";
            bunifuCustomLabel7.Text = "-?-";
            bunifuCustomLabel6.Text = "-?-";
            bunifuCustomLabel21.Text = "-?-";
            bunifuCustomLabel22.Text = "-?-";
            bunifuCustomLabel23.Text = "-?-";
            bunifuCustomLabel4.Text = "-?-";
            bunifuCustomLabel14.Text = "-?-";
            bunifuCustomLabel15.Text = "-?-";
            bunifuCustomLabel16.Text = "-?-";
            bunifuCustomLabel17.Text = "-?-";

            // Detail labels 28 to 30 get a single space instead of "-?-". Device_Coil_Status
            // writes their text again only in the cases that make them visible.
            bunifuCustomLabel28.Text = " ";
            bunifuCustomLabel29.Text = " ";
            bunifuCustomLabel30.Text = " ";
            bunifuCustomLabel31.Text = "-?-";
            bunifuCustomLabel32.Text = "-?-";
            bunifuCustomLabel33.Text = "-?-";
            bunifuCustomLabel8.Text = "-?-";
            bunifuCustomLabel34.Text = "-?-";
        }



        /// <summary>
        /// Parameter page counterpart of If_Inactive. It resets the setpoint, hysteresis and
        /// warning limit fields to "-?-".
        /// </summary>
        private void If_Inactive_Param()
        {
            Setpoint_txt.Text = "-?-";
            Hyste_txt.Text = "-?-";
            highWar_txt.Text = "-?-";
            lowWar_txt.Text = "-?-";
            HighWarPro_txt.Text = "-?-";
            LowWarPro_txt.Text = "-?-";

        }

        /// <summary>
        /// Mirrors activation. With "Param+Status" it stops timer1, disables tabPage4 and tabPage5,
        /// turns label39 and label41 red, and resets the status readings through If_Inactive.
        /// </summary>
        private void bunifuButton1_Click(object sender, EventArgs e)
        {
            int dd;
            String Text_Language;


            if (De == true)
            {
                Text_Language = "Param+Status";
            }
            else
            {
                Text_Language = "Param+Status";
            }

            dd = 0;
            
            if (dd > 0)
            {
                Deact_error = dd;
                Deact_err = true;
                Active_err = false;
                active_succ = false;
                already_active = false;
                Deact_succ = false;
                label16.Visible = true;
                if (De == true)
                {
                    label16.Text = "Could not de-activate your License (" + dd.ToString() + ")" + "\n" + Lic_error_De(dd);
                }
                else
                {
                    label16.Text = "Could not de-activate your License (" + dd.ToString() + ")" + "\n" + Lic_error_En(dd);
                }
            }
            else
            {
                Deact_succ = true;
                Deact_err = false;
                Active_err = false;
                active_succ = false;
                already_active = false;

                btnActivate.Visible = true;
                btnDeactivate.Visible = false;
                
                label16.Visible = true;

                if (Text_Language == "Status")
                {
                    label39.ForeColor = Color.Red;
                    timer1.Enabled = false;    
                    If_Inactive();
                    if (En)
                    {
                        label39.Text = "Inactive";
                    }
                    else
                    {
                        label39.Text = "Inaktiv";
                    }
                        
                    lab39_IsInact = true;
                    tabPage5.Enabled = false;

                }
                else if (Text_Language == "Param")
                {
                    label41.ForeColor = Color.Red;
                    
                    if (En)
                    {
                        label41.Text = "Inactive";
                    }
                    else
                    {
                        label41.Text = "Inaktiv";
                    }
                        
                    lab41_IsInact = true;
                    tabPage4.Enabled = false;
                }
                else if (Text_Language == "Param+Status")
                {
                    // timer1 is stopped first, and only then does If_Inactive write the "-?-"
                    // placeholders.
                    timer1.Enabled = false;

                    label41.ForeColor = Color.Red;
                    label39.ForeColor = Color.Red;
                    if (En)
                    {
                        label39.Text = "Inactive";
                    }
                    else
                    {
                        label39.Text = "Inaktiv";
                    }
                        
                    lab39_IsInact = true;
                    tabPage5.Enabled = false;
                    If_Inactive();

                    if (En)
                    {
                        label41.Text = "Inactive";
                    }
                    else
                    {
                        label41.Text = "Inaktiv";
                    }
                        
                    lab41_IsInact = true;
                    tabPage4.Enabled = false;
                }
            }
            
        }

        /// <summary>
        /// These four buttons switch bunifuPages1 to tabPage1, tabPage3, tabPage4 and tabPage5 in
        /// turn.
        /// </summary>
        private void bunifuButton1_Click_1(object sender, EventArgs e)
        {
            bunifuPages1.SelectedTab = tabPage1;
        }

        private void bunifuButton2_Click_1(object sender, EventArgs e)
        {
            bunifuPages1.SelectedTab = tabPage3;
        }

        private void bunifuButton3_Click(object sender, EventArgs e)
        {
            bunifuPages1.SelectedTab = tabPage4;
        }

        private void bunifuButton4_Click(object sender, EventArgs e)
        {
            bunifuPages1.SelectedTab = tabPage5;
        }

        /// <summary>
        /// The hover grey 217, 218, 219 is shared with bunifuButton2, so both handlers change
        /// together.
        /// </summary>
        private void bunifuButton1_MouseHover(object sender, EventArgs e)
        {
            bunifuButton1.IdleFillColor = Color.FromArgb(217, 218, 219);
            bunifuButton1.IdleBorderColor = Color.FromArgb(217, 218, 219);
            bunifuButton1.IdleIconLeftImage = Properties.Resources.try8;
            bunifuButton1.ForeColor = Color.Black;
        }

        private void bunifuButton2_MouseHover(object sender, EventArgs e)
        {
            bunifuButton2.IdleFillColor = Color.FromArgb(217, 218, 219);
            bunifuButton2.IdleBorderColor = Color.FromArgb(217, 218, 219);
            bunifuButton2.IdleIconLeftImage = Properties.Resources.upgrade_red;
            bunifuButton2.ForeColor = Color.Black;
        }

    }
}
