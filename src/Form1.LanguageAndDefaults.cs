/*
 * Switches the form's captions and its cached message strings between English and German resource
 * tables, and handles the parameterization buttons that write settings to the device on
 * serialPort1. English() and German() each open a ResourceManager for one language, rewrite the
 * fixed captions, pick state-dependent texts from flags such as lab41_IsInact, already_active and
 * Heater_ON, and refill the Msg, MsgE and MsgW fields. The write handlers below show those fields,
 * so a language switch also changes the texts they show afterwards. Each write handler refuses
 * with MsgW01 while backgroundWorker1 is busy, stops timer1, performs its write, and turns timer1
 * back on only if errorcount stayed zero and label39 reads exactly "Active". The two
 * command-register handlers at the end send one Modbus frame, wait, and then call Read_Param to
 * refresh the page.
 */
using System;
using System.IO.Ports;
using System.Management;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace ValteRo
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Applies English texts from ValteRo.Language.LangResEN to every caption and reloads the
        /// Msg, MsgE and MsgW fields. German() must set the same controls and keys, or a switch
        /// back and forth leaves stale texts.
        /// </summary>
        private void English()
        {
            // BDM_lan gets "En" here and "DE" in German(), with different letter case, so any
            // comparison against BDM_lan must use these exact strings. En and De are set as a
            // pair, and after this call En is true and De is false.
            BDM_lan = "En";
            En = true;
            De = false;

            // Every GetString call below takes this culture, so lookups use en-US resources and
            // fall back to the neutral resources of the base name. A key that is not found returns
            // null instead of throwing.
            CultureInfo ci = new CultureInfo("en-US");
            // Assembly.Load resolves the assembly by its simple name and returns the loaded one if
            // it is already in memory. If it cannot be found, Load throws before any caption has
            // changed.
            var execute_asm = Assembly.Load("ValteRo");
            // A new ResourceManager is created on every call, so no resource state carries over
            // from one switch to the next.
            ResourceManager rm = new ResourceManager("ValteRo.Language.LangResEN", execute_asm);

            label1.Text = rm.GetString("App_Name", ci);
            // The leading spaces are part of the caption. German() pads the first two buttons with
            // a different number of spaces, so a layout change has to be made in both methods.
            bunifuButton1.Text = "   " + rm.GetString("Butt_Connect", ci);
            bunifuButton2.Text = "       " + rm.GetString("Butt_FirmUpgrade", ci);
            bunifuButton3.Text = "     " + rm.GetString("Butt_Parameterization", ci);
            bunifuButton4.Text = rm.GetString("Butt_Status", ci);



            label35.Text                            = rm.GetString("Head_Soft_Info", ci);
            // The version is appended after one space, so a resource text "App" and a BDM_version
            // of "2.1" give "App 2.1".
            label36.Text                            = rm.GetString("SubHead_App_Name", ci) + " " + BDM_version;
            label37.Text                            = rm.GetString("Lic_Firm_Upg", ci);
            label38.Text                            = rm.GetString("Lic_Param", ci);
            label24.Text                            = rm.GetString("Lic_Dev_Status", ci);
            label40.Text                            = rm.GetString("Status_Firm_Upg", ci);

            // These two counter captions come before the status labels here and after the buttons
            // in German(). Each line is an independent assignment, so the order has no effect.
            bunifuCustomLabel5.Text                 = rm.GetString("SubHead_DM_OverTempCount", ci);
            bunifuCustomLabel24.Text                = rm.GetString("SubHead_DM_WDTResetCount", ci);

            // Here label41 and label39 are updated through Invoke, which runs the delegate
            // synchronously on the thread that owns the control. German() sets them directly.
            // Invoke throws InvalidOperationException if the control's window handle has not been
            // created yet.
            if (lab41_IsInact)
            {
                label41.Invoke(new Action(() => { label41.Text = rm.GetString("Status_Param2", ci); }));
            }
            else
            {
                label41.Invoke(new Action(() => { label41.Text = rm.GetString("Status_Param", ci); }));
            }

            // label39's text is what the write handlers compare with "Active" and "Inactive". The
            // resource values of Status_Dev_Status and Status_Dev_Status2 therefore decide whether
            // timer1 is restarted after a write.
            if (lab39_IsInact)
            {
                label39.Invoke(new Action(() => { label39.Text = rm.GetString("Status_Dev_Status2", ci); }));
            }
            else
            {
                label39.Invoke(new Action(() => { label39.Text = rm.GetString("Status_Dev_Status", ci); }));
            }

            btnActivate.Text                            = rm.GetString("Butt_Active", ci);
            btnDeactivate.Text                          = rm.GetString("Butt_Deactive", ci);

            label28.Text                            = rm.GetString("News", ci);
            label30.Text                            = rm.GetString("Head_Conn_Dev", ci);
            label5.Text                             = rm.GetString("SubHead_Add", ci);
            label6.Text                             = rm.GetString("SubHead_Port", ci);
            Conne_btn.Text                          = rm.GetString("Butt_Conn", ci);
            DisConne_btn.Text                       = rm.GetString("Butt_Disconn", ci);
            label7.Text                             = rm.GetString("SubHead_Dev", ci);
            label52.Text                            = rm.GetString("SubHead_FW", ci);

            // The licence chain handles one case, in order of priority. already_active only makes
            // label16 visible and keeps its text. Active_err shows the translated activation
            // error. Otherwise, when active_succ is false, a deactivation error or success is
            // shown. When active_succ is true and no earlier flag matches, label16 is left
            // untouched.
            if (already_active)
            {
                label16.Visible                     = true;
            }
            else if (Active_err)
            {
                label16.Text = Lic_error_En(active_error);
            }
            else if (!active_succ)
            {
                if (Deact_err)
                {
                    // This prefix is a fixed English literal, not a resource lookup, and German()
                    // uses the same literal. The text of Deact_error is placed inside the
                    // parentheses, and the translated explanation follows on the next line.
                    string l_msg_De                     = "Could not de-activate your License (" + Deact_error + ")";
                    label16.Text = l_msg_De + "\n" + Lic_error_En(Deact_error);
                }
                else if (Deact_succ)
                {
                    // Lic_Status3 and Lic_Status4 are separated by a blank line, and act_code
                    // follows Lic_Status4 with no separator, so any spacing has to be inside the
                    // resource text.
                    string l_msg_D                      = rm.GetString("Lic_Status3", ci) + "\n\n" + rm.GetString("Lic_Status4", ci) + act_code;
                    label16.Text = l_msg_D;
                }
            }

            // The four checks on DeviceInfo_conn are independent ifs, so the last true flag wins.
            // For example, with new_valid_NoCOM and new_comm_NoFirm both true, the text ends as
            // DeviceInfo_connection1.
            if (new_valid_NoCOM)
            {
                DeviceInfo_conn.Text                    = rm.GetString("DeviceInfo_connection", ci);
            }
            if (new_comm_NoCOM)
            {
                DeviceInfo_conn.Text                    = rm.GetString("DeviceInfo_connection", ci);
            }

            if (new_valid_NoFirm)
            {
                DeviceInfo_conn.Text                    = rm.GetString("DeviceInfo_connection1", ci);
            }
            if (new_comm_NoFirm)
            {
                DeviceInfo_conn.Text                    = rm.GetString("DeviceInfo_connection1", ci);
            }
            // Soft_info and updted_DeviceInfo reuse the DeviceInfo_connection1 key. Each one
            // changes only while its flag is set. Otherwise it keeps its current text, which may
            // be in the other language.
            if (HWVer_NoAvail)
            {
                Soft_info.Text                          = rm.GetString("DeviceInfo_connection1", ci);
            }
            if (Upgrade_HWRev)
            {
                updted_DeviceInfo.Text                  = rm.GetString("DeviceInfo_connection1", ci);
            }

            // Captions of the firmware upgrade page, set without conditions.
            label32.Text                            = rm.GetString("SubHead_FWU", ci);
            Browsee_btn.Text                        = rm.GetString("Butt_Browse", ci);
            Updatee_btn.Text                        = rm.GetString("Butt_Update", ci);
            label11.Text                            = rm.GetString("SubHead_UpDev", ci);
            label53.Text                            = rm.GetString("SubHead_UpFW", ci);

            // Captions of the parameterization page, set without conditions.
            label10.Text                            = rm.GetString("Head_Param", ci);
            ReadParam_btn.Text                      = rm.GetString("Butt_ReadParam", ci);
            WriteParam_btn.Text                     = rm.GetString("Butt_WriteParam", ci);
            label43.Text                            = rm.GetString("SubHead_SetpntTemp", ci);
            label31.Text                            = rm.GetString("SubHead_Hysterisis", ci);
            label27.Text                            = rm.GetString("SubHead_HiWarIntTemp", ci);
            label25.Text                            = rm.GetString("SubHead_LoWarIntTemp", ci);
            label22.Text                            = rm.GetString("SubHead_HiWarProcTemp", ci);
            label20.Text                            = rm.GetString("SubHead_LoWarProcTemp", ci);
            Set_settemp.Text                        = rm.GetString("Butt_Set_SetTemp", ci);
            Set_Hys.Text                            = rm.GetString("Butt_Set_Hys", ci);
            Set_HiWarint.Text                       = rm.GetString("Butt_Set_HiWarInt", ci);
            Set_LoWarint.Text                       = rm.GetString("Butt_Set_LoWarInt", ci);
            Set_HiWarproc.Text                      = rm.GetString("Butt_Set_HiWarProc", ci);
            Set_Lowarproc.Text                      = rm.GetString("Butt_Set_LoWarProc", ci);
            Savefile_btn.Text                       = rm.GetString("Butt_SaveFile", ci);
            LoadFile_btn.Text                       = rm.GetString("Butt_LoadFile", ci);
            // The command-register buttons handled by Factory_Defalut_Click and
            // Save_Param_to_default_Click get their captions here. Their handlers show MsgW01 and
            // MsgE10 from the fields loaded below.
            bunifuButton13.Text                     = rm.GetString("Butt_FacDefault", ci);
            bunifuButton14.Text                     = rm.GetString("Butt_SavParamDefault", ci);
            bunifuButton6.Text                      = rm.GetString("Butt_ResetProcessAndDeviceTemp", ci);
            bunifuButton11.Text                     = rm.GetString("Butt_ResetCounter", ci);
            bunifuButton15.Text                     = rm.GetString("Butt_LoadDefault", ci);

            label18.Text                            = rm.GetString("Butt_Status", ci);

            // Captions of the status page group boxes and their row labels.
            groupBox1.Text                          = rm.GetString("SubHead_ProcTemp", ci);
            groupBox3.Text                          = rm.GetString("SubHead_ModeOpr", ci);
            bunifuCustomLabel20.Text                = rm.GetString("SubHead_MO_SetTemp", ci);
            bunifuCustomLabel19.Text                = rm.GetString("SubHead_MO_Hys", ci);
            bunifuCustomLabel18.Text                = rm.GetString("SubHead_MO_Heater", ci);
            groupBox5.Text                          = rm.GetString("SubHead_DevMem", ci);
            bunifuCustomLabel13.Text                = rm.GetString("SubHead_DM_MinPrTemp", ci);
            bunifuCustomLabel12.Text                = rm.GetString("SubHead_DM_MaxPrTemp", ci);
            bunifuCustomLabel11.Text                = rm.GetString("SubHead_DM_MinInTemp", ci);
            bunifuCustomLabel10.Text                = rm.GetString("SubHead_DM_MaxInTemp", ci);
            groupBox7.Text                          = rm.GetString("SubHead_DevTemp", ci);
            bunifuCustomLabel35.Text                = rm.GetString("SubHead_DT_OvrTmpCoun", ci);
            groupBox4.Text                          = rm.GetString("SubHead_DevLifTime", ci);
            groupBox6.Text                          = rm.GetString("SubHead_Sensor", ci);
            bunifuCustomLabel27.Text                = rm.GetString("SubHead_Sen_CabRes", ci);
            bunifuCustomLabel26.Text                = rm.GetString("SubHead_Sen_ErrDiffCount", ci);
            bunifuCustomLabel25.Text                = rm.GetString("SubHead_Sen_SenStatus", ci);
            // Before Connect_was_Pressed is set, the heater label shows the literal "-?-" in both
            // languages, whatever the value of Heater_ON.
            if (Connect_was_Pressed)
            {
                if (Heater_ON)
                {
                    bunifuCustomLabel21.Text        = rm.GetString("Heater_Status_ON", ci);
                }
                else
                {
                    bunifuCustomLabel21.Text        = rm.GetString("Heater_Status_OFF", ci);
                }
            }
            else
            {
                bunifuCustomLabel21.Text            = "-?-";
            }

            // Sensor_Stat_Warn takes priority over Sensor_Stat_WarnErr. If neither flag is set,
            // bunifuCustomLabel31 keeps its previous text.
            if (Sensor_Stat_Warn)
            {
                bunifuCustomLabel31.Text            = rm.GetString("Sensor_Stat_Warn", ci);
            }
            else if (Sensor_Stat_WarnErr)
            {
                bunifuCustomLabel31.Text            = rm.GetString("Sensor_Stat_WarnErr", ci);
            }

            // SEL, SEC and SED each update their label only while the flag is true. A false flag
            // leaves that label's earlier text in place.
            if (SEL)
            {
                bunifuCustomLabel30.Text            = rm.GetString("SEL", ci);
            }
            if (SEC)
            {
                bunifuCustomLabel29.Text            = rm.GetString("SEC", ci);
            }
            if (SED)
            {
                bunifuCustomLabel28.Text            = rm.GetString("SED", ci);
            }

            // This comes after the licence chain, so a set validate3_err replaces whatever the
            // chain wrote to label16.
            if (validate3_err)
            {
                label16.Text                        = Lic_error_En(validate_error);
            }

            // These fields are the only source of the message box texts used by the handlers
            // below. They stay as they are until the next language switch.
            Msg01                                       = rm.GetString("Msg01", ci);
            Msg02                                       = rm.GetString("Msg02", ci);
            Msg03                                       = rm.GetString("Msg03", ci);
            Msg04                                       = rm.GetString("Msg04", ci);
            Msg05                                       = rm.GetString("Msg05", ci);
            Msg06                                       = rm.GetString("Msg06", ci);
            Msg07                                       = rm.GetString("Msg07", ci);
            Msg08                                       = rm.GetString("Msg08", ci);
            Msg09                                       = rm.GetString("Msg09", ci);
            Msg10                                       = rm.GetString("Msg10", ci);
            Msg11                                       = rm.GetString("Msg11", ci);
            Msg12                                       = rm.GetString("Msg12", ci);

            // Error texts. The keys loaded here and in German() must match one for one, or a field
            // keeps the text of the previous language.
            MsgE01                                      = rm.GetString("MsgE01", ci);
            MsgE02                                      = rm.GetString("MsgE02", ci);
            MsgE03                                      = rm.GetString("MsgE03", ci);
            MsgE04                                      = rm.GetString("MsgE04", ci);
            MsgE05                                      = rm.GetString("MsgE05", ci);
            MsgE06                                      = rm.GetString("MsgE06", ci);
            MsgE07                                      = rm.GetString("MsgE07", ci);
            MsgE08                                      = rm.GetString("MsgE08", ci);
            MsgE09                                      = rm.GetString("MsgE09", ci);
            MsgE10                                      = rm.GetString("MsgE10", ci);
            MsgE11                                      = rm.GetString("MsgE11", ci);
            MsgE12                                      = rm.GetString("MsgE12", ci);
            MsgE13                                      = rm.GetString("MsgE13", ci);
            MsgE15                                      = rm.GetString("MsgE15", ci);
            MsgE16                                      = rm.GetString("MsgE16", ci);
            MsgE17                                      = rm.GetString("MsgE17", ci);

            // Warning texts. MsgW01 is the refusal that every write handler shows while
            // backgroundWorker1 is busy.
            MsgW01                                      = rm.GetString("MsgW01", ci);
            MsgW02                                      = rm.GetString("MsgW02", ci);
            MsgW03                                      = rm.GetString("MsgW03", ci);
            MsgW04                                      = rm.GetString("MsgW04", ci);
            MsgW05                                      = rm.GetString("MsgW05", ci);
            MsgW06                                      = rm.GetString("MsgW06", ci);
            MsgW07                                      = rm.GetString("MsgW07", ci);
            MsgW08                                      = rm.GetString("MsgW08", ci);
            MsgW09                                      = rm.GetString("MsgW09", ci);
            MsgW10                                      = rm.GetString("MsgW10", ci);
            MsgW11                                      = rm.GetString("MsgW11", ci);
            MsgW12                                      = rm.GetString("MsgW12", ci);
        }

        /// <summary>
        /// Runs on the UI thread as a click handler, which German() needs because it sets label41
        /// and label39 without Invoke.
        /// </summary>
        private void DELang_Click(object sender, EventArgs e)
        {
            German();
        }

        /// <summary>
        /// German counterpart of English(), reading ValteRo.Language.LangResDE with de-DE. label41
        /// and label39 are set directly here, so this must run on the UI thread.
        /// </summary>
        private void German()
        {
            // "DE" is upper case here, while English() stores "En".
            BDM_lan = "DE";
            De = true;
            En = false;

            // The de-DE culture makes lookups use German resources, falling back to the neutral
            // resources of LangResDE.
            CultureInfo ci               = new CultureInfo("de-DE");
            var execute_asm              = Assembly.Load("ValteRo");
            // The base name differs from English() only in its suffix. Both resource tables must
            // define the same keys.
            ResourceManager rm           = new ResourceManager("ValteRo.Language.LangResDE", execute_asm);

            label1.Text                  = rm.GetString("App_Name", ci);
            // The padding differs from English() for the first two buttons only. The third button
            // uses five spaces in both methods.
            bunifuButton1.Text           = "         " + rm.GetString("Butt_Connect", ci);
            bunifuButton2.Text           = "                  " + rm.GetString("Butt_FirmUpgrade", ci);
            bunifuButton3.Text           = "     " + rm.GetString("Butt_Parameterization", ci);
            bunifuButton4.Text           = rm.GetString("Butt_Status", ci);



            label35.Text                            = rm.GetString("Head_Soft_Info", ci);
            label36.Text                            = rm.GetString("SubHead_App_Name", ci) + " " + BDM_version;
            label37.Text                            = rm.GetString("Lic_Firm_Upg", ci);
            label38.Text                            = rm.GetString("Lic_Param", ci);
            label24.Text                            = rm.GetString("Lic_Dev_Status", ci);
            label40.Text                            = rm.GetString("Status_Firm_Upg", ci);

            // These are direct assignments, unlike the Invoke calls in English(), so calling
            // German() from a worker thread would touch these controls off their owning thread.
            if (lab41_IsInact)
            {
                label41.Text                        = rm.GetString("Status_Param2", ci);
            }
            else
            {
                label41.Text                        = rm.GetString("Status_Param", ci);
            }

            if (lab39_IsInact)
            {
                label39.Text = rm.GetString("Status_Dev_Status2", ci);
            }
            else
            {
                label39.Text = rm.GetString("Status_Dev_Status", ci);
            }

            btnActivate.Text                    = rm.GetString("Butt_Active", ci);
            btnDeactivate.Text                  = rm.GetString("Butt_Deactive", ci);

            label28.Text                        = rm.GetString("News", ci);
            label30.Text                        = rm.GetString("Head_Conn_Dev", ci);
            label5.Text                         = rm.GetString("SubHead_Add", ci);
            label6.Text                         = rm.GetString("SubHead_Port", ci);
            Conne_btn.Text                      = rm.GetString("Butt_Conn", ci);
            DisConne_btn.Text                   = rm.GetString("Butt_Disconn", ci);
            label7.Text                         = rm.GetString("SubHead_Dev", ci);
            label52.Text                        = rm.GetString("SubHead_FW", ci);

            // The same priority order as in English(), but the error texts come from Lic_error_De.
            if (already_active)
            {
                label16.Visible                 = true;
            }
            else if (Active_err)
            {
                label16.Text = Lic_error_De(active_error);
            }
            else if (!active_succ)
            {
                if (Deact_err)
                {
                    // The prefix stays in English even in this method. Only the explanation on the
                    // second line is translated.
                    string l_msg_De                     = "Could not de-activate your License (" + Deact_error + ")";
                    label16.Text = l_msg_De + "\n" + Lic_error_De(Deact_error);
                }
                else if (Deact_succ)
                {
                    string l_msg_D                      = rm.GetString("Lic_Status3", ci) + "\n\n" + rm.GetString("Lic_Status4", ci) + act_code;
                    label16.Text = l_msg_D;
                }
            }

            // As in English(), the last true flag of these four decides DeviceInfo_conn.
            if (new_valid_NoCOM)
            {
                DeviceInfo_conn.Text                    = rm.GetString("DeviceInfo_connection", ci);
            }
            if (new_comm_NoCOM)
            {
                DeviceInfo_conn.Text                    = rm.GetString("DeviceInfo_connection", ci);
            }

            if (new_valid_NoFirm)
            {
                DeviceInfo_conn.Text                    = rm.GetString("DeviceInfo_connection1", ci);
            }
            if (new_comm_NoFirm)
            {
                DeviceInfo_conn.Text                    = rm.GetString("DeviceInfo_connection1", ci);
            }
            if (HWVer_NoAvail)
            {
                Soft_info.Text                          = rm.GetString("DeviceInfo_connection1", ci);
            }
            if (Upgrade_HWRev)
            {
                updted_DeviceInfo.Text                  = rm.GetString("DeviceInfo_connection1", ci);
            }

            label32.Text                        = rm.GetString("SubHead_FWU", ci);
            Browsee_btn.Text                    = rm.GetString("Butt_Browse", ci);
            Updatee_btn.Text                    = rm.GetString("Butt_Update", ci);
            label11.Text                        = rm.GetString("SubHead_UpDev", ci);
            label53.Text                        = rm.GetString("SubHead_UpFW", ci);
            label10.Text                        = rm.GetString("Head_Param", ci);
            ReadParam_btn.Text                  = rm.GetString("Butt_ReadParam", ci);
            WriteParam_btn.Text                 = rm.GetString("Butt_WriteParam", ci);
            label43.Text                        = rm.GetString("SubHead_SetpntTemp", ci);
            label31.Text                        = rm.GetString("SubHead_Hysterisis", ci);
            label27.Text                        = rm.GetString("SubHead_HiWarIntTemp", ci);
            label25.Text                        = rm.GetString("SubHead_LoWarIntTemp", ci);
            label22.Text                        = rm.GetString("SubHead_HiWarProcTemp", ci);
            label20.Text                        = rm.GetString("SubHead_LoWarProcTemp", ci);
            Set_settemp.Text                    = rm.GetString("Butt_Set_SetTemp", ci);
            Set_Hys.Text                        = rm.GetString("Butt_Set_Hys", ci);
            Set_HiWarint.Text                   = rm.GetString("Butt_Set_HiWarInt", ci);
            Set_LoWarint.Text                   = rm.GetString("Butt_Set_LoWarInt", ci);
            Set_HiWarproc.Text                  = rm.GetString("Butt_Set_HiWarProc", ci);
            Set_Lowarproc.Text                  = rm.GetString("Butt_Set_LoWarProc", ci);
            Savefile_btn.Text                   = rm.GetString("Butt_SaveFile", ci);
            LoadFile_btn.Text                   = rm.GetString("Butt_LoadFile", ci);
            bunifuButton13.Text                 = rm.GetString("Butt_FacDefault", ci);
            bunifuButton14.Text                 = rm.GetString("Butt_SavParamDefault", ci);
            bunifuButton6.Text                  = rm.GetString("Butt_ResetProcessAndDeviceTemp", ci);
            bunifuButton11.Text                 = rm.GetString("Butt_ResetCounter", ci);
            bunifuButton15.Text                 = rm.GetString("Butt_LoadDefault", ci);

            // The same counter captions that English() sets near the top. Their position here has
            // no effect.
            bunifuCustomLabel5.Text             = rm.GetString("SubHead_DM_OverTempCount", ci);
            bunifuCustomLabel24.Text            = rm.GetString("SubHead_DM_WDTResetCount", ci);

            label18.Text                        = rm.GetString("Butt_Status", ci);

            groupBox1.Text                      = rm.GetString("SubHead_ProcTemp", ci);
            groupBox3.Text                      = rm.GetString("SubHead_ModeOpr", ci);
            bunifuCustomLabel20.Text            = rm.GetString("SubHead_MO_SetTemp", ci);
            bunifuCustomLabel19.Text            = rm.GetString("SubHead_MO_Hys", ci);
            bunifuCustomLabel18.Text            = rm.GetString("SubHead_MO_Heater", ci);
            groupBox5.Text                      = rm.GetString("SubHead_DevMem", ci);
            bunifuCustomLabel13.Text            = rm.GetString("SubHead_DM_MinPrTemp", ci);
            bunifuCustomLabel12.Text            = rm.GetString("SubHead_DM_MaxPrTemp", ci);
            bunifuCustomLabel11.Text            = rm.GetString("SubHead_DM_MinInTemp", ci);
            bunifuCustomLabel10.Text            = rm.GetString("SubHead_DM_MaxInTemp", ci);
            groupBox7.Text                      = rm.GetString("SubHead_DevTemp", ci);
            bunifuCustomLabel35.Text            = rm.GetString("SubHead_DT_OvrTmpCoun", ci);
            groupBox4.Text                      = rm.GetString("SubHead_DevLifTime", ci);
            groupBox6.Text                      = rm.GetString("SubHead_Sensor", ci);
            bunifuCustomLabel27.Text            = rm.GetString("SubHead_Sen_CabRes", ci);
            bunifuCustomLabel26.Text            = rm.GetString("SubHead_Sen_ErrDiffCount", ci);
            bunifuCustomLabel25.Text            = rm.GetString("SubHead_Sen_SenStatus", ci);
            // "-?-" is shown until Connect_was_Pressed is set, regardless of the language.
            if (Connect_was_Pressed)
            {
                if (Heater_ON)
                {
                    bunifuCustomLabel21.Text    = rm.GetString("Heater_Status_ON", ci);
                }
                else
                {
                    bunifuCustomLabel21.Text    = rm.GetString("Heater_Status_OFF", ci);
                }
            }
            else
            {
                bunifuCustomLabel21.Text        = "-?-";
            }

            // Same priority as in English(): the warning text wins over the warning-error text.
            if (Sensor_Stat_Warn)
            {
                bunifuCustomLabel31.Text        = rm.GetString("Sensor_Stat_Warn", ci);
            }
            else if (Sensor_Stat_WarnErr)
            {
                bunifuCustomLabel31.Text        = rm.GetString("Sensor_Stat_WarnErr", ci);
            }
            if (SEL)
            {
                bunifuCustomLabel30.Text        = rm.GetString("SEL", ci);
            }
            if (SEC)
            {
                bunifuCustomLabel29.Text        = rm.GetString("SEC", ci);
            }
            if (SED)
            {
                bunifuCustomLabel28.Text        = rm.GetString("SED", ci);
            }

            // Replaces the licence chain's text in label16 when validate3_err is set.
            if (validate3_err)
            {
                label16.Text                    = Lic_error_De(validate_error);
            }

            // These fields are refilled from the German table, so later message boxes appear in
            // German.
            Msg01                                   = rm.GetString("Msg01", ci);
            Msg02                                   = rm.GetString("Msg02", ci);
            Msg03                                   = rm.GetString("Msg03", ci);
            Msg04                                   = rm.GetString("Msg04", ci);
            Msg05                                   = rm.GetString("Msg05", ci);
            Msg06                                   = rm.GetString("Msg06", ci);
            Msg07                                   = rm.GetString("Msg07", ci);
            Msg08                                   = rm.GetString("Msg08", ci);
            Msg09                                   = rm.GetString("Msg09", ci);
            Msg10                                   = rm.GetString("Msg10", ci);
            Msg11                                   = rm.GetString("Msg11", ci);
            Msg12                                   = rm.GetString("Msg12", ci);

            MsgE01                                  = rm.GetString("MsgE01", ci);
            MsgE02                                  = rm.GetString("MsgE02", ci);
            MsgE03                                  = rm.GetString("MsgE03", ci);
            MsgE04                                  = rm.GetString("MsgE04", ci);
            MsgE05                                  = rm.GetString("MsgE05", ci);
            MsgE06                                  = rm.GetString("MsgE06", ci);
            MsgE07                                  = rm.GetString("MsgE07", ci);
            MsgE08                                  = rm.GetString("MsgE08", ci);
            MsgE09                                  = rm.GetString("MsgE09", ci);
            MsgE10                                  = rm.GetString("MsgE10", ci);
            MsgE11                                  = rm.GetString("MsgE11", ci);
            MsgE12                                  = rm.GetString("MsgE12", ci);
            MsgE13                                  = rm.GetString("MsgE13", ci);
            MsgE15                                  = rm.GetString("MsgE15", ci);
            MsgE16                                  = rm.GetString("MsgE16", ci);
            MsgE17                                  = rm.GetString("MsgE17", ci);

            MsgW01                                  = rm.GetString("MsgW01", ci);
            MsgW02                                  = rm.GetString("MsgW02", ci);
            MsgW03                                  = rm.GetString("MsgW03", ci);
            MsgW04                                  = rm.GetString("MsgW04", ci);
            MsgW05                                  = rm.GetString("MsgW05", ci);
            MsgW06                                  = rm.GetString("MsgW06", ci);
            MsgW07                                  = rm.GetString("MsgW07", ci);
            MsgW08                                  = rm.GetString("MsgW08", ci);
            MsgW09                                  = rm.GetString("MsgW09", ci);
            MsgW10                                  = rm.GetString("MsgW10", ci);
            MsgW11                                  = rm.GetString("MsgW11", ci);
            MsgW12                                  = rm.GetString("MsgW12", ci);
         }

        #region Panel1

        /// <summary>
        /// Paint handler with no body; painting is left to the panel's default drawing.
        /// </summary>
        private void panel1_Paint(object sender, PaintEventArgs e)
        {

        }
        #endregion

        #region Parameterization page
        // set Max Process Temperature
        private void Set_Max_Process_Temperature(object sender, EventArgs e)
        {
            // errorcount is read again after Set_MaxProcessTemperature returns. Zeroing it first
            // means only a change made during this call can lead to Msg11.
            errorcount = 0;
           
            // While backgroundWorker1 runs, only MsgW01 is shown. Nothing is written, and timer1
            // keeps its current state.
            if (backgroundWorker1.IsBusy)
            {
                MessageBox.Show(MsgW01);
            }
            else
            {
                //Disable the timer
                timer1.Enabled = false;

                // Runs synchronously on the UI thread, so the form does not respond until the
                // write finishes.
                Set_MaxProcessTemperature();

                if (errorcount == 0)
                {
                    // label39 is compared with the literal strings, so timer1 is turned back on
                    // only when the caption is exactly "Active". Any other caption, "Inactive"
                    // included, leaves it stopped.
                    if (label39.Text == "Active")
                    {
                        timer1.Enabled = true;

                        // Blocks the UI thread for 70 ms after timer1 is switched on, before the
                        // message box. Only this handler and the over-temperature counter handler
                        // pause like this.
                        Thread.Sleep(70);

                    }
                    else if (label39.Text == "Inactive")
                    {
                        timer1.Enabled = false;

                        Thread.Sleep(70);
                    }
                    else
                    {
                        timer1.Enabled = false;
                    }

                    // Msg10 is shown whenever errorcount stayed zero. On the Msg11 path timer1 was
                    // never turned back on, so periodic updates stay stopped after a failed write.
                    System.Windows.Forms.MessageBox.Show(Msg10);
                }
                else
                {

                    System.Windows.Forms.MessageBox.Show(Msg11);
                }

            }
        }

        // set Min Process Temperature
        private void Set_Min_Process_Temperature(object sender, EventArgs e)
        {
            // Same sequence as the max process handler: reset errorcount, refuse while busy, stop
            // timer1, write, then check.
            errorcount = 0;
            
            if (backgroundWorker1.IsBusy)
            {
                MessageBox.Show(MsgW01);
            }
            else
            {
                 //Disable the timer
                timer1.Enabled = false;

                // errorcount must still be zero after this call for timer1 to be restarted and
                // Msg10 to be shown.
                Set_MinProcessTemperature();

                if (errorcount == 0)
                {
                    // No 70 ms pause here. Otherwise the timer rule is the same: only exactly
                    // "Active" restarts it.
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

                    System.Windows.Forms.MessageBox.Show(Msg10);
                }
                else
                {
                    // After a failure timer1 stays disabled until another action enables it.
                    System.Windows.Forms.MessageBox.Show(Msg11);
                }

            }
        }

        // set Max Internal Temperature
        private void Set_Max_Internal_Temperature(object sender, EventArgs e)
        {
            // Zeroed so that a failure from an earlier write cannot make this one report Msg11.
            errorcount = 0;
            
            if (backgroundWorker1.IsBusy)
            {
                MessageBox.Show(MsgW01);
            }
            else
            {
                 //Disable the timer
                timer1.Enabled = false;

                // Its result is judged only through errorcount. Nothing is returned.
                Set_MaxInternalTemperature();

                if (errorcount == 0)
                {
                    // Same label39 rule: only the caption "Active" turns timer1 back on.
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

                    System.Windows.Forms.MessageBox.Show(Msg10);
                }
                else
                {

                    // Failure path: Msg11 is shown and timer1 stays off.
                    System.Windows.Forms.MessageBox.Show(Msg11);
                }

            }
        }

        // set Min Internal Temperature
        private void Set_Min_Internal_Temperature(object sender, EventArgs e)
        {
            // Reset before the busy check, so a refused click also leaves errorcount at zero.
            errorcount = 0;
            
            if (backgroundWorker1.IsBusy)
            {
                MessageBox.Show(MsgW01);
            }
            else
            {
                 //Disable the timer
                timer1.Enabled = false;

                // Writes the minimum internal temperature. Success is read from errorcount
                // afterwards.
                Set_MinInternalTemperature();

                if (errorcount == 0)
                {
                    // Only the exact caption "Active" restarts timer1.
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

                    System.Windows.Forms.MessageBox.Show(Msg10);
                }
                else
                {

                    // timer1 stays disabled after a failed write.
                    System.Windows.Forms.MessageBox.Show(Msg11);
                }
            }
        }

        // set No Of Heater ON Events To Over Temperature Counter
        private void Set_Over_Temperature_Counter(object sender, EventArgs e)
        {
            // Same reset-then-check pattern as the other set handlers.
            errorcount = 0;
            
            if (backgroundWorker1.IsBusy)
            {
                MessageBox.Show(MsgW01);
            }
            else
            {
                //Disable the timer
                timer1.Enabled = false;

                // Writes the over-temperature counter setting. Success is read from errorcount
                // afterwards.
                Set_OverTemperatureCounter();

                if (errorcount == 0)
                {
                    if (label39.Text == "Active")
                    {
                        timer1.Enabled = true;

                        // The second handler with a 70 ms pause after timer1 is switched back on.
                        Thread.Sleep(70);

                    }
                    else if (label39.Text == "Inactive")
                    {
                        timer1.Enabled = false;

                        Thread.Sleep(70);
                    }
                    else
                    {
                        timer1.Enabled = false;
                    }

                    System.Windows.Forms.MessageBox.Show(Msg10);
                }
                else
                {

                    // A failure leaves timer1 stopped.
                    System.Windows.Forms.MessageBox.Show(Msg11);
                }
            }
        }

        // set Sensor Error Diff Counter
        private void Set_Sensor_Error_Diff_Counter(object sender, EventArgs e)
        {
            // Reset before the write so that only this call's errors count.
            errorcount = 0;

            if (backgroundWorker1.IsBusy)
            {
                MessageBox.Show(MsgW01);
            }
            else
            {
                //Disable the timer
                timer1.Enabled = false;

                // The last of the six set handlers. All six share the busy check, the timer rule
                // and the Msg10/Msg11 outcome.
                Set_SensorErrorDiffCounter();

                if (errorcount == 0)
                {
                    // Only the exact caption "Active" restarts timer1.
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

                    System.Windows.Forms.MessageBox.Show(Msg10);
                }
                else
                {

                    // On failure timer1 stays off, as in the other set handlers.
                    System.Windows.Forms.MessageBox.Show(Msg11);
                }
            }
        }
        #endregion


        /// <summary>
        /// Sends the factory-default command to the device's command register, then reloads the
        /// parameters from the device.
        /// </summary>
        private void Factory_Defalut_Click(object sender, EventArgs e)
        {
            // While backgroundWorker1 is busy, nothing is sent and Read_Param is not called.
            if (backgroundWorker1.IsBusy)
            {
                MessageBox.Show(MsgW01);
            }
            else
            {
                //Disable the timer
                timer1.Enabled = false;

                // The 3000 ms read timeout stays set on serialPort1 after this method returns. It
                // therefore also applies to later reads, including those made by Read_Param.
                serialPort1.ReadTimeout = 3000;

                // Discarding both buffers drops any bytes still queued or unread from an earlier
                // exchange, so the next read starts with data received after this point.
                serialPort1.DiscardOutBuffer();

                serialPort1.DiscardInBuffer();

                // The frame uses function FC06 with register AO_CommandRegister and the value
                // Factory_Default. The same register with Set_Default_Param is used by
                // Save_Param_to_default_Click.
                byte[] Fact_Param = Build_MODBUS_Frame(FC06, AO_CommandRegister, Factory_Default);

                // Cleared so that only this write decides the outcome. An exception in this block
                // shows MsgE10, and timer1 stays stopped, because the re-enable branch inside is
                // skipped.
                errorcount = 0;
                // The try block covers only the write and the timer decision. Read_Param below
                // runs outside it.
                try
                {
                    // Only the first 8 bytes of the frame are sent. A Modbus RTU single-register
                    // write is 1 address + 1 function + 2 register + 2 value + 2 CRC = 8 bytes.
                    // The frame built above must be at least that long, or Write throws and the
                    // catch below shows MsgE10.
                    serialPort1.Write(Fact_Param, 0, 8);

                    //Wait till confirmation comes 
                    Thread.Sleep(500);

                    // errorcount was cleared before this write, so a count left over from an
                    // earlier operation does not send this click to MsgE10.
                    if (errorcount == 0)
                    {
                        // Only the exact caption "Active" turns timer1 back on after the command.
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
                        // errorcount is cleared again before the message box, so the next
                        // operation starts from zero.
                        errorcount = 0;
                        System.Windows.Forms.MessageBox.Show(MsgE10);
                    }
                }
                catch (Exception)
                {
                    // This also catches a Write that fails, for example because the port is not
                    // open. timer1 then stays stopped.
                    System.Windows.Forms.MessageBox.Show(MsgE10);
                }

                // Read_Param runs whether the command succeeded or failed. It is outside the try
                // block, so an exception it throws is not caught here.
                Read_Param();
            }
        }

        /// <summary>
        /// Sends the save-as-default command to the same command register, then reloads the
        /// parameters.
        /// </summary>
        private void Save_Param_to_default_Click(object sender, EventArgs e)
        {
            // While backgroundWorker1 is busy, only MsgW01 is shown and Read_Param is skipped.
            if (backgroundWorker1.IsBusy)
            {
                MessageBox.Show(MsgW01);
            }
            else
            {
                //Disable the timer
                timer1.Enabled = false;

                // As in Factory_Defalut_Click, this timeout also applies to later reads on the
                // port.
                serialPort1.ReadTimeout = 3000;

                // Dropping queued output and unread input keeps bytes from earlier exchanges out
                // of the reply that follows this command.
                serialPort1.DiscardOutBuffer();

                serialPort1.DiscardInBuffer();

                // Same frame layout as the factory-default command; only the value written,
                // Set_Default_Param, differs.
                byte[] Def_Param = Build_MODBUS_Frame(FC06, AO_CommandRegister, Set_Default_Param);

                // Cleared as in Factory_Defalut_Click. An exception here shows MsgE10, and timer1
                // then stays stopped.
                errorcount = 0;
                try
                {
                    // The first 8 bytes are sent, matching the single-register write frame
                    // described in Factory_Defalut_Click.
                    serialPort1.Write(Def_Param, 0, 8);

                    //Wait till confirmation comes 
                    Thread.Sleep(500);

                    // As above, errorcount was cleared before this write.
                    if (errorcount == 0)
                    {
                        // timer1 is restarted only for the exact caption "Active".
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
                        // Cleared before showing MsgE10, so the next operation starts from zero.
                        errorcount = 0;
                        System.Windows.Forms.MessageBox.Show(MsgE10);
                    }
                }
                catch (Exception)
                {
                    // Any exception during the write or the timer decision ends here, and timer1
                    // stays disabled.
                    System.Windows.Forms.MessageBox.Show(MsgE10);
                }

                // Refreshes the parameter page from the device in every non-busy case. Exceptions
                // it throws propagate out of this handler.
                Read_Param();
            }
        }
    }
}
