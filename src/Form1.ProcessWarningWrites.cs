/*
 * Writes the high and low process-temperature warning setpoints to a device over serialPort1 and
 * reads each one back to check it. Each write method validates the form's inputs and turns the
 * text box value into a 16-bit signed integer. It formats that value as two space-separated hex
 * bytes and sends a frame built with FC06, then a frame built with FC03 and One for the same
 * address. Finally it compares the data bytes of the two replies. Problems are not returned; they
 * increment the shared errorcount field.
 */
namespace ValteRo {
    using System;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;
    using System.Reflection;
    using Bunifu.UI.WinForms.BunifuButton;

    public partial class Form1 : Form {
        /// <summary>
        /// Sends the high warning setpoint. On a serial exception it also closes the port and
        /// resets the connection labels, which the low-setpoint method does not do.
        /// </summary>
        private void S_High_Warning_Process_Temp() {
            if (serialPort1.IsOpen) {
                string Value;
                byte[] message = new byte[8];
                ushort[] response_buffer = new ushort[10];
                ushort[] response_buffer_EE = new ushort[10];
                int j = 0;

                // An empty, enabled textBox1 stops the write with Msg01 but, unlike the other
                // input failures, leaves errorcount unchanged.
                if (string.IsNullOrEmpty(textBox1.Text) && textBox1.Enabled) {
                    MessageBox.Show(Msg01);
                } else {
                    // In two-wire mode a one-character deviceID is padded to two characters, for
                    // example "5" becomes "05".
                    if (OW_flag == onewire_flag.flag_2_wire && deviceID.Length == 1) {
                        deviceID = "0" + deviceID;
                    }

                    if (string.IsNullOrEmpty(HighWarPro_txt.Text) && HighWarPro_txt.Enabled) {
                        errorcount++;
                        MessageBox.Show(Msg05);
                    } else {
                        // Text box reads go through Invoke so they run on the UI thread. Text
                        // that is no whole number within a long counts as out of range.
                        HighWarPro_txt.Invoke((Action)delegate {
                            checkval = long.TryParse(HighWarPro_txt.Text, out long value) ? value : long.MaxValue;
                        });

                        // Accepts -32767 through 32767, so -32768 is rejected even though it fits
                        // in a short; unparsable text was mapped to long.MaxValue and lands in the
                        // else branch.
                        if (checkval < 32768 && checkval > -32768) {
                            HighWarPro_txt.Invoke((Action)delegate {
                                setpoint = Convert.ToInt16(HighWarPro_txt.Text);
                            });

                            // Hex of a short has at most four digits, and negative values come out
                            // as four-digit two's complement (-1 gives "FFFF"). Shorter results
                            // are left-padded; for example 300 gives "12C", which becomes "012C".
                            string hexValue = setpoint.ToString("X");
                            if (hexValue.Length == 3) {
                                hexValue = "0" + hexValue;
                            } else if (hexValue.Length == 2) {
                                hexValue = "00" + hexValue;
                            } else if (hexValue.Length == 1) {
                                hexValue = "000" + hexValue;
                            }

                            // Splits the four digits into high and low byte, so "012C" yields
                            // Value " 01 2C".
                            string HighWarPro1 = hexValue.Substring(0, 2);
                            string HighWarPro2 = hexValue.Substring(2);
                            HighWarPro2 = " " + HighWarPro2;
                            Value = " " + HighWarPro1 + HighWarPro2;
                            message = Build_MODBUS_Frame(FC06, AO_setHiWarningProcessTemp, Value);

                            try {
                                // BeginInvoke queues the timer stop on the UI thread without
                                // waiting, and nothing in this method re-enables timer1.
                                BeginInvoke((MethodInvoker)delegate {
                                    timer1.Enabled = false;
                                });

                                serialPort1.DiscardOutBuffer();
                                serialPort1.DiscardInBuffer();
                                // With a 3000 ms timeout, any ReadByte that gets no data throws
                                // and lands in the catch below instead of blocking indefinitely.
                                serialPort1.ReadTimeout = 3000;
                                serialPort1.Write(message, 0, 8);

                                // In one-wire mode, incoming bytes are skipped up to and including
                                // the first one equal to the sent frame's last byte, so the reads
                                // that follow start after the echoed frame.
                                if (OW_flag == onewire_flag.flag_1_wire) {
                                    while ((ushort)serialPort1.ReadByte() != message[7]) {
                                    }
                                }

                                // The write reply is read as 8 bytes; in a Modbus RTU
                                // write-single-register echo, indexes 4 and 5 hold the value's
                                // high and low bytes.
                                for (j = 0; j < 8; j++) {
                                    response_buffer[j] = (ushort)serialPort1.ReadByte();
                                }

                                serialPort1.DiscardOutBuffer();
                                serialPort1.DiscardInBuffer();
                                // Clears leftovers and pauses 100 ms before the read-back request.
                                Thread.Sleep(100);

                                message = Build_MODBUS_Frame(FC03, AO_setHiWarningProcessTemp, One);
                                serialPort1.Write(message, 0, 8);

                                if (OW_flag == onewire_flag.flag_1_wire) {
                                    while ((ushort)serialPort1.ReadByte() != message[7]) {
                                    }
                                }

                                // The read reply for one register is 7 bytes: address, function,
                                // byte count, two data bytes and two CRC bytes, so the data sits
                                // at indexes 3 and 4.
                                for (j = 0; j < 7; j++) {
                                    response_buffer_EE[j] = (ushort)serialPort1.ReadByte();
                                }

                                // A mismatch between the echoed value and the read-back value
                                // counts as a failed write.
                                if (response_buffer[4] != response_buffer_EE[3] || response_buffer[5] != response_buffer_EE[4]) {
                                    errorcount++;
                                }
                            } catch {
                                errorcount++;
                                serialPort1.Close();

                                // Resets the device and software info labels to white with "?" so
                                // the form no longer shows data from the closed connection.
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
                        } else {
                            errorcount++;
                            MessageBox.Show(MsgW04);
                        }
                    }
                }
            } else {
                // A closed port counts as an error with no message shown.
                errorcount++;
            }
        }

        /// <summary>
        /// Follows the same validate, write and read-back sequence as the high setpoint, but for
        /// the low warning address and LowWarPro_txt.
        /// </summary>
        private void S_Low_Warning_Process_Temp() {
            if (serialPort1.IsOpen) {
                string Value;
                byte[] message = new byte[8];
                ushort[] response_buffer = new ushort[10];
                ushort[] response_buffer_EE = new ushort[10];
                int j = 0;

                if (string.IsNullOrEmpty(textBox1.Text) && textBox1.Enabled) {
                    MessageBox.Show(Msg01);
                } else {
                    if (OW_flag == onewire_flag.flag_2_wire && deviceID.Length == 1) {
                        deviceID = "0" + deviceID;
                    }

                    if (string.IsNullOrEmpty(LowWarPro_txt.Text) && LowWarPro_txt.Enabled) {
                        errorcount++;
                        MessageBox.Show(Msg05);
                    } else {
                        LowWarPro_txt.Invoke((Action)delegate {
                            checkval = long.TryParse(LowWarPro_txt.Text, out long value) ? value : long.MaxValue;
                        });

                        if (checkval < 32768 && checkval > -32768) {
                            LowWarPro_txt.Invoke((Action)delegate {
                                setpoint = Convert.ToInt16(LowWarPro_txt.Text);
                            });

                            string hexValue = setpoint.ToString("X");
                            if (hexValue.Length == 3) {
                                hexValue = "0" + hexValue;
                            } else if (hexValue.Length == 2) {
                                hexValue = "00" + hexValue;
                            } else if (hexValue.Length == 1) {
                                hexValue = "000" + hexValue;
                            }

                            string LowWarPro1 = hexValue.Substring(0, 2);
                            string LowWarPro2 = hexValue.Substring(2);
                            LowWarPro2 = " " + LowWarPro2;
                            Value = " " + LowWarPro1 + LowWarPro2;
                            // Uses the same hex formatting as the high setpoint; for example -100
                            // gives "FF9C" and Value " FF 9C".
                            message = Build_MODBUS_Frame(FC06, AO_setLoWarningProcessTemp, Value);

                            try {
                                BeginInvoke((MethodInvoker)delegate {
                                    timer1.Enabled = false;
                                });

                                serialPort1.DiscardOutBuffer();
                                serialPort1.DiscardInBuffer();
                                serialPort1.ReadTimeout = 3000;
                                serialPort1.Write(message, 0, 8);

                                // Skips the echo of the sent frame in one-wire mode, as in the
                                // high-setpoint write.
                                if (OW_flag == onewire_flag.flag_1_wire) {
                                    while ((ushort)serialPort1.ReadByte() != message[7]) {
                                    }
                                }

                                for (j = 0; j < 8; j++) {
                                    response_buffer[j] = (ushort)serialPort1.ReadByte();
                                }

                                serialPort1.DiscardOutBuffer();
                                serialPort1.DiscardInBuffer();
                                Thread.Sleep(100);

                                message = Build_MODBUS_Frame(FC03, AO_setLoWarningProcessTemp, One);
                                serialPort1.Write(message, 0, 8);

                                if (OW_flag == onewire_flag.flag_1_wire) {
                                    while ((ushort)serialPort1.ReadByte() != message[7]) {
                                    }
                                }

                                for (j = 0; j < 7; j++) {
                                    response_buffer_EE[j] = (ushort)serialPort1.ReadByte();
                                }

                                // Compares the echoed value bytes of the write reply with the data
                                // bytes of the read-back reply.
                                if (response_buffer[4] != response_buffer_EE[3] || response_buffer[5] != response_buffer_EE[4]) {
                                    errorcount++;
                                }
                            } catch {
                                errorcount++;
                            }
                        } else {
                            errorcount++;
                            MessageBox.Show(MsgW04);
                        }
                    }
                }
            } else {
                errorcount++;
            }
        }

        protected override void Dispose(bool disposing) {
            // Disposes the designer-created components only on an explicit dispose, then lets the
            // base Form release its own resources.
            if (disposing && components != null) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
