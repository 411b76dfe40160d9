using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using ValteRo.Properties;
using Bunifu.Framework.UI;
using Bunifu.UI.WinForms;

namespace ValteRo
{
	public partial class Form1 : Form
	{
		/// <summary>
		/// Each status mask is a distinct bit of one 16-bit status word. RelayOn is bit 0 and
		/// Err_04 (32768) is bit 15. A flag is set when (word &amp; mask) != 0.
		/// </summary>
		private ushort RelayOn = 1;

		private ushort UnitFahrenheitNotCelsius = 2;

		private ushort LIMITER = 4;

		/// <summary>
		/// LimiterOverTemp = 8 is bit 3, the same index that DI_LimiterOverTemp addresses as " 00
		/// 03". Keep each mask and its DI_ address on the same bit.
		/// </summary>
		private ushort LimiterOverTemp = 8;

		private ushort WarningIntTemp = 16;

		private ushort WarningProcessTemp = 32;

		private ushort WarningWDTReset = 64;

		private ushort War_02 = 128;

		private ushort SensorErrorLimit = 256;

		private ushort SensorErrorCableResToHi = 512;

		private ushort SensorErrorDiff = 1024;

		private ushort Err3 = 2048;

		private ushort RelayLifeTime80percent = 4096;

		private ushort RelayLifeTimeOver = 8192;

		private ushort UnitOverTemperature = 16384;

		private ushort Err_04 = 32768;

		private uint OW_flag = onewire_flag.flag_1_wire;

		private string[] CP_Name = new string[10];

		private string[] PO = new string[10];

		private System.Threading.Timer Status_timer;

		/// <summary>
		/// This is captured once, when the form is constructed. The list includes the current
		/// process, so a Length above 1 in Form1_Load means another instance is already running.
		/// </summary>
		private Process[] pname = Process.GetProcessesByName("ValteRo");

		/// <summary>
		/// Frame pieces are space-separated hex byte pairs, each with a leading space so they can
		/// be concatenated straight onto a frame string.
		/// </summary>
		private const string FC01 = " 01";

		private const string FC02 = " 02";

		private const string FC03 = " 03";

		private const string FC04 = " 04";

		private const string FC05 = " 05";

		private const string FC06 = " 06";

		/// <summary>
		/// Discrete input addresses as big-endian byte pairs. Bits 6, 7 and 11 have masks above but
		/// no address here.
		/// </summary>
		private const string DI_RelayON = " 00 00";

		private const string DI_UnitFahrenheitNotCelsius = " 00 01";

		private const string DI_LIMITER = " 00 02";

		private const string DI_LimiterOverTemp = " 00 03";

		private const string DI_WarningIntTemp = " 00 04";

		private const string DI_WarningProcessTemp = " 00 05";

		private const string DI_SensorErrorLimit = " 00 08";

		private const string DI_SensorErrorCableResToHi = " 00 09";

		private const string DI_SensorErrorDiff = " 00 0A";

		private const string DI_RelayLifeTime80percent = " 00 0C";

		private const string DI_RelayLifeTimeOver = " 00 0D";

		private const string DI_UnitOverTemperature = " 00 0E";

		/// <summary>
		/// The AI_ strings and the AI16_ numbers name the same addresses in two forms and must stay
		/// in step. For example, AI_actTemp " 00 17" is 0x17 = 23 = AI16_actTemp.
		/// </summary>
		private const string AI_DevVersionString = " 00 00";

		private const string AI_SerialNumber = " 00 10";

		private const string AI_DiscreteInputCoil = " 00 16";

		private const string AI_actTemp = " 00 17";

		private const string AI_intTemp = " 00 18";

		private const string AI_RelayLifeTime = " 00 19";

		private const string AI_CableResistance = " 00 1A";

		private const string AI_AbsMinIntTemp = " 00 1B";

		private const string AI_AbsMaxIntTemp = " 00 1C";

		private const string AI_AbsMinProcessTemp = " 00 1D";

		private const string AI_AbsMaxProcessTemp = " 00 1E";

		private const string AI_AbsUnitOverTemperatureCounter = " 00 1F";

		private const string AI_AbsWDTresetCounter = " 00 20";

		/// <summary>
		/// AI16_DevHardwareVersionString is 2 with no string twin. The software version string
		/// starts at 0 and the serial number at 16.
		/// </summary>
		private const short AI16_DevSoftwareVersionString = 0;

		private const short AI16_DevHardwareVersionString = 2;

		private const short AI16_SerialNumber = 16;

		private const short AI16_DiscreteInputCoil = 22;

		private const short AI16_actTemp = 23;

		private const short AI16_intTemp = 24;

		private const short AI16_RelayLifeTime = 25;

		private const short AI16_CableResistance = 26;

		private const short AI16_AbsMinIntTemp = 27;

		private const short AI16_AbsMaxIntTemp = 28;

		private const short AI16_AbsMinProcessTemp = 29;

		private const short AI16_AbsMaxProcessTemp = 30;

		private const short AI16_AbsUnitOverTemperatureCounter = 31;

		private const short AI16_AbsWDTresetCounter = 32;

		/// <summary>
		/// Same pairing rule as AI_/AI16_. For example, AO_MaxIntTemp " 00 0A" is 0x0A = 10 =
		/// AO16_MaxIntTemp.
		/// </summary>
		private const string AO_setTemp = " 00 00";

		private const string AO_setHysteresis = " 00 01";

		private const string AO_setLimiterTemp = " 00 02";

		private const string AO_setLimiterHysteresis = " 00 03";

		private const string AO_FreeHoldingReg = " 00 04";

		private const string AO_setHiWarningIntTemp = " 00 05";

		private const string AO_setLoWarningIntTemp = " 00 06";

		private const string AO_setHiWarningProcessTemp = " 00 07";

		private const string AO_setLoWarningProcessTemp = " 00 08";

		private const string AO_MinIntTemp = " 00 09";

		private const string AO_MaxIntTemp = " 00 0A";

		private const string AO_MinProcessTemp = " 00 0B";

		private const string AO_MaxProcessTemp = " 00 0C";

		private const string AO_SensorErrorDiffCounter = " 00 0D";

		private const string AO_UnitOverTemperatureCounter = " 00 0E";

		private const string AO_DiscreteOutputCoil = " 00 0F";

		private const string AO_CommandRegister = " 00 10";

		private const string AO_PasswordRegister = " 00 11";

		private const short AO16_setTemp = 0;

		private const short AO16_setHysteresis = 1;

		private const short AO16_setLimiterTemp = 2;

		private const short AO16_setLimiterHysteresis = 3;

		private const short AO16_FreeHoldingReg = 4;

		private const short AO16_setHiWarningIntTemp = 5;

		private const short AO16_setLoWarningIntTemp = 6;

		private const short AO16_setHiWarningProcessTemp = 7;

		private const short AO16_setLoWarningProcessTemp = 8;

		private const short AO16_MinIntTemp = 9;

		private const short AO16_MaxIntTemp = 10;

		private const short AO16_MinProcessTemp = 11;

		private const short AO16_MaxProcessTemp = 12;

		private const short AO16_SensorErrorDiffCounter = 13;

		private const short AO16_UnitOverTemperatureCounter = 14;

		private const short AO16_DiscreteOutputCoil = 15;

		private const short AO16_CommandRegister = 16;

		private const short AO16_PasswordRegister = 17;

		/// <summary>
		/// Two-byte values in the frame format. Thirty_Two " 00 20" is 0x20 = 32, which breaks the
		/// pattern of the names before it.
		/// </summary>
		private const string Zero = " 00 00";

		private const string One = " 00 01";

		private const string Two = " 00 02";

		private const string Three = " 00 03";

		private const string Four = " 00 04";

		private const string Five = " 00 05";

		private const string Six = " 00 06";

		private const string Seven = " 00 07";

		private const string Eight = " 00 08";

		private const string Nine = " 00 09";

		private const string Ten = " 00 0A";

		private const string Eleven = " 00 0B";

		private const string Twelve = " 00 0C";

		private const string Thirteen = " 00 0D";

		private const string Fourteen = " 00 0E";

		private const string Fifteen = " 00 0F";

		private const string Sixteen = " 00 10";

		private const string Seventeen = " 00 11";

		private const string Eighteen = " 00 12";

		private const string Nineteen = " 00 13";

		private const string Twenty = " 00 14";

		private const string Thirty_Two = " 00 20";

		private const string Thirty_Three = " 00 21";

		private const string Jump_Boot = " 45 12";

		private const string Factory_Default = " 6D 5C";

		private const string Set_Default_Param = " 6D 5D";

		private const string Store_Default_Param = " 6D 5E";

		private const string Reset_MinMaxProcessTemp = " 02 33";

		private const string Reset_Counter = " 02 34";

		private string Msg01;

		private string Msg02;

		private string Msg03;

		private string Msg04;

		private string Msg05;

		private string Msg06;

		private string Msg07;

		private string Msg08;

		private string Msg09;

		private string Msg10;

		private string Msg11;

		private string Msg12;

		private string MsgE01;

		private string MsgE02;

		private string MsgE03;

		private string MsgE04;

		private string MsgE05;

		private string MsgE06;

		private string MsgE07;

		private string MsgE08;

		private string MsgE09;

		private string MsgE10;

		private string MsgE11;

		private string MsgE12;

		private string MsgE13;

		private string MsgE15;

		private string MsgE16;

		private string MsgE17;

		private string MsgW01;

		private string MsgW02;

		private string MsgW03;

		private string MsgW04;

		private string MsgW05;

		private string MsgW06;

		private string MsgW07;

		private string MsgW08;

		private string MsgW09;

		private string MsgW10;

		private string MsgW11;

		private string MsgW12;

		private bool Connect_was_Pressed;

		private bool Disconnect_was_Pressed;

		private bool lab41_IsInact;

		private bool lab39_IsInact;

		private bool already_active;

		private bool Active_err;

		private bool active_succ;

		private int active_error;

		private int Deact_error;

		private bool Deact_err;

		private bool Deact_succ;

		private string act_code;

		private bool new_valid_NoCOM;

		private bool new_valid_NoFirm;

		private bool new_comm_NoCOM;

		private bool new_comm_NoFirm;

		private bool HWVer_NoAvail;

		private bool Upgrade_HWRev;

		private bool Heater_ON;

		private bool Sensor_Stat_Warn;

		private bool Sensor_Stat_WarnErr;

		private bool SEL;

		private bool SEC;

		private bool SED;

		private bool validate3_err;

		private int validate_error;

		private bool write_param;

		private bool Browse;

		private bool Connect_it;

		private long checkval;

		private short setpoint;

		private ulong Block_time_out_flag;

		private string BDM_version;

		private string url1;

		private string url2;

		private string BDM_lan;

		private int width;

		private int LifeTime;

		private ushort Result;

		private ushort FnotC;

		private ushort UOT;

		private ushort LnC;

		private ushort SELimit;

		private ushort SECableResToHi;

		private ushort SEDiff;

		private ushort RLT80per;

		private ushort RLTOver;

		private bool button1WasClicked;

		private int _ticks;

		private uint OW_validate;

		private double inc = 0.4015748;

		private uint MOD_validate;

		private string hexfilename;

		private string[] filelines = new string[1000];

		private string[] filelines1 = new string[5000];

		private string[,] arrayByte = new string[10000, 100];

		private string[,] arrayByte1 = new string[10000, 30];

		private int[,] final_hex = new int[2000, 45];

		private int[,] final_hex1 = new int[2000, 45];

		private byte[] hex_byte = new byte[200000];

		private int i;

		private int m;

		private int j;

		private int k;

		private int a;

		private int b;

		private int t;

		private string product_verion;

		private string product_verion_boot;

		private string EEPROM_version;

		private string deviceID;

		private int deviceIDhex;

		private byte hex_value;

		private uint d_shift_register;

		private int encoded_bit;

		private uint descrambled_bit;

		private uint tap_bit;

		private int descrambled;

		private int[,] descrambled_value = new int[2000, 45];

		private string final_string;

		/// <summary>
		/// Defaults are stored as ready-to-send big-endian byte pairs, not as numbers. A change
		/// must keep the " HH LL" shape.
		/// </summary>
		private string MinIntTempF = " 00 D4";

		private string MaxIntTempF = " FF B4";

		private string MinProcessTempF = " 03 A4";

		private string MaxProcessTempF = " FF B4";

		private string MinIntTemp = " 00 64";

		private string MaxIntTemp = " FF C4";

		private string MinProcessTemp = " 01 F4";

		private string MaxProcessTemp = " FF C4";

		private string SensorErrorDiffCounter = " 00 00";

		private string UnitOverTemperatureCounter = " 00 00";

		/// <summary>
		/// The upgrade writes and verifies 0x4000 bytes, so a record may reach no further.
		/// </summary>
		private uint MAX_FLASHSIZE_BYTES = 0x4000;

		private int d_tap_count = 3;

		private int[] d_taps = new int[32];

		private string[] values_PRODVAR = new string[2];

		private string[] values_PROD = new string[20];

		private byte[] single_line_data = new byte[255];

		private int jj;

		private int ii;

		private int ll;

		/// <summary>
		/// The write, read, descrambled and verify buffers share one length, so an index that is
		/// valid in one is valid in all four.
		/// </summary>
		private byte[] write_buffer = new byte[20480];

		private byte[] read_buffer = new byte[20480];

		private int[] descrambled_buffer = new int[20480];

		private int[] verify_buffer = new int[20480];

		private int errorcount;

		private ihexrec ihex;

		private bool ButtonwasClicked;

		private bool status_of_progress = false;

		private bool status_of_device = false;

		private IContainer components;

		private BunifuGradientPanel sidemenu;

		private BunifuGradientPanel Pan_Header;

		private BunifuImageButton bunifuImageButton2;

		private BunifuImageButton bunifuImageButton4;

		private BunifuImageButton bunifuImageButton3;

		private BunifuGradientPanel bunifuGradientPanel2;

		private Label label1;

		private SerialPort serialPort1;

		private OpenFileDialog openFileDialog1;

		private BackgroundWorker backgroundWorker1;

		private TabPage tabPage4;

		private Label label19;

		private Label label21;

		private Label label23;

		private Label label26;

		private Label label29;

		private Label label42;

		private Label label17;

		private Label label20;

		private Label label22;

		private Label label25;

		private Label label27;

		private Label label31;

		private Label label43;

		private Bunifu.UI.WinForms.BunifuButton.BunifuButton Set_Lowarproc;

		private Bunifu.UI.WinForms.BunifuButton.BunifuButton Set_HiWarproc;

		private Bunifu.UI.WinForms.BunifuButton.BunifuButton Set_LoWarint;

		private Bunifu.UI.WinForms.BunifuButton.BunifuButton Set_HiWarint;

		private Bunifu.UI.WinForms.BunifuButton.BunifuButton Set_Hys;

		private Bunifu.UI.WinForms.BunifuButton.BunifuButton Set_settemp;

		private Bunifu.UI.WinForms.BunifuButton.BunifuButton Savefile_btn;

		private Bunifu.UI.WinForms.BunifuButton.BunifuButton LoadFile_btn;

		private Bunifu.UI.WinForms.BunifuButton.BunifuButton ReadParam_btn;

		private Bunifu.UI.WinForms.BunifuButton.BunifuButton WriteParam_btn;

		private TabPage tabPage3;

		private BunifuCustomLabel updted_DeviceInfo;

		private BunifuCircleProgressbar bunifuCircleProgressbar2;

		private Bunifu.UI.WinForms.BunifuButton.BunifuButton Updatee_btn;

		private Bunifu.UI.WinForms.BunifuButton.BunifuButton Browsee_btn;

		private Label label11;

		private TabPage tabPage1;

		private TextBox textBox1;

		private ComboBox comboBox1;

		private Bunifu.UI.WinForms.BunifuButton.BunifuButton Conne_btn;

		private BunifuCustomLabel DeviceInfo_conn;

		private Label label7;

		private Label label6;

		private Label label5;

		private BunifuPages bunifuPages1;

		private TabPage tabPage2;

		private Bunifu.UI.WinForms.BunifuButton.BunifuButton btnDeactivate;

		private Bunifu.UI.WinForms.BunifuButton.BunifuButton btnActivate;

		private Label label24;

		private Label label37;

		private Label label38;

		private Label label39;

		private Label label40;

		private Label label41;

		private Label label36;

		private Label label35;

		private Bunifu.UI.WinForms.BunifuButton.BunifuButton bunifuButton1;

		private Bunifu.UI.WinForms.BunifuButton.BunifuButton bunifuButton2;

		private Bunifu.UI.WinForms.BunifuButton.BunifuButton bunifuButton3;

		private Bunifu.UI.WinForms.BunifuButton.BunifuButton bunifuButton4;

		private TabPage tabPage5;

		private GroupBox groupBox6;

		private BunifuCustomLabel bunifuCustomLabel33;

		private BunifuCustomLabel bunifuCustomLabel32;

		private BunifuCustomLabel bunifuCustomLabel28;

		private BunifuCustomLabel bunifuCustomLabel31;

		private BunifuCustomLabel bunifuCustomLabel29;

		private BunifuCustomLabel bunifuCustomLabel30;

		private GroupBox groupBox5;

		private BunifuCustomLabel bunifuCustomLabel10;

		private BunifuCustomLabel bunifuCustomLabel16;

		private BunifuCustomLabel bunifuCustomLabel11;

		private BunifuCustomLabel bunifuCustomLabel17;

		private BunifuCustomLabel bunifuCustomLabel12;

		private BunifuCustomLabel bunifuCustomLabel15;

		private BunifuCustomLabel bunifuCustomLabel13;

		private BunifuCustomLabel bunifuCustomLabel14;

		private GroupBox groupBox4;

		private BunifuCustomLabel bunifuCustomLabel4;

		private GroupBox groupBox3;

		private BunifuCustomLabel bunifuCustomLabel21;

		private BunifuCustomLabel bunifuCustomLabel18;

		private BunifuCustomLabel bunifuCustomLabel22;

		private BunifuCustomLabel bunifuCustomLabel23;

		private BunifuCustomLabel bunifuCustomLabel19;

		private BunifuCustomLabel bunifuCustomLabel20;

		private GroupBox groupBox1;

		private BunifuCustomLabel bunifuCustomLabel2;

		private BunifuCustomLabel bunifuCustomLabel3;

		private BunifuCustomLabel bunifuCustomLabel1;

		private BunifuImageButton bunifuImageButton6;

		private TableLayoutPanel tableLayoutPanel1;

		private GroupBox groupBox7;

		private BunifuCustomLabel bunifuCustomLabel6;

		private BunifuCustomLabel bunifuCustomLabel35;

		private BunifuCustomLabel bunifuCustomLabel9;

		private BunifuCustomLabel bunifuCustomLabel37;

		private BunifuCustomLabel bunifuCustomLabel7;

		private Label label8;

		private Label label14;

		private Label label13;

		private Label label12;

		private Label label9;

		private BunifuImageButton bunifuImageButton5;

		private Bunifu.UI.WinForms.BunifuButton.BunifuButton bunifuButton5;

		private BunifuCustomLabel bunifuCustomLabel25;

		private BunifuCustomLabel bunifuCustomLabel27;

		private BunifuCustomLabel bunifuCustomLabel26;

		private System.Windows.Forms.Timer timer1;

		private Label label15;

		private Label label16;

		private Label label28;

		private TextBox browse_txt;

		private TextBox LowWarPro_txt;

		private TextBox HighWarPro_txt;

		private TextBox lowWar_txt;

		private TextBox highWar_txt;

		private TextBox Hyste_txt;

		private TextBox Setpoint_txt;

		private BunifuDragControl bunifuDragControl1;

		private BunifuAnimatorNS.BunifuTransition PanelAnimator;

		private BunifuAnimatorNS.BunifuTransition LogoAnimator;

		private BunifuAnimatorNS.BunifuTransition PanelAnimator2;

		private Panel panel1;

		private Label label30;

		private Label label32;

		private Label label10;

		private Label label18;

		private Label label51;

		private Label label50;

		private Label label49;

		private Label label48;

		private Label label47;

		private Label label46;

		private Label label45;

		private Label label44;

		private Label label34;

		private Label label33;

		private BunifuElipse bunifuElipse1;

		private BunifuFormDock bunifuFormDock1;

		private BunifuDragControl bunifuDragControl2;

		private BunifuCustomLabel Soft_info;

		private Label label52;

		private BunifuCustomLabel updted_SoftInfo;

		private Label label53;

		private WebBrowser webBrowser1;

		private BackgroundWorker backgroundWorker2;

		private BunifuImageButton bunifuImageButton7;

		private BunifuImageButton bunifuImageButton1;

		private Bunifu.UI.WinForms.BunifuButton.BunifuButton bunifuButton6;

		private Bunifu.UI.WinForms.BunifuButton.BunifuButton bunifuButton11;

		private Bunifu.UI.WinForms.BunifuButton.BunifuButton bunifuButton14;

		private Bunifu.UI.WinForms.BunifuButton.BunifuButton bunifuButton15;

		private Bunifu.UI.WinForms.BunifuButton.BunifuButton bunifuButton13;

		private ToolTip toolTip1;

		private BunifuCustomLabel bunifuCustomLabel5;

		private BunifuCustomLabel bunifuCustomLabel8;

		private BunifuCustomLabel bunifuCustomLabel34;

		private Label label55;

		private BunifuCustomLabel bunifuCustomLabel24;

		private Label label54;

		private Label label56;

		private Bunifu.UI.WinForms.BunifuButton.BunifuButton DisConne_btn;

		public Form1()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Closing is refused while backgroundWorker1 runs. Close() does not end this method,
		/// so when the port is open it is still closed after the form.
		/// </summary>
		private void bunifuImageButton2_Click(object sender, EventArgs e)
		{
			if (this.backgroundWorker1.IsBusy)
			{
				MessageBox.Show(this.MsgW01);
				return;
			}
			if (!this.serialPort1.IsOpen)
			{
				this.Close();
				return;
			}
			this.Close();
			this.serialPort1.Close();
		}

		/// <summary>
		/// The "123" placeholder is replaced by BDM_version and the language code by BDM_lan in capitals. With
		/// "1.00.00" and DE the query becomes "version=1.00.00&amp;language=DE". When neither De
		/// nor En is set, url2 keeps its earlier value.
		/// </summary>
		private void web_page()
		{
			if (De)
			{
				this.BDM_lan = "DE";
				this.url1 = "https://www.brivenor.example/application-modules/devicemanager/news.php?version=123&language=DE";
				this.url2 = this.url1.Replace("123", this.BDM_version).Replace("DE", this.BDM_lan);
			}
			else if (En)
			{
				this.BDM_lan = "En";
				this.url1 = "https://www.brivenor.example/application-modules/devicemanager/news.php?version=123&language=EN";
				this.url2 = this.url1.Replace("123", this.BDM_version).Replace("EN", this.BDM_lan.ToUpper());
			}
			Uri uri = new Uri(this.url2);
			HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(uri);
			// If the page cannot be assigned, the browser and label28 are hidden instead of
			// showing an error.
			try
			{
				this.webBrowser1.Url = uri;
			}
			catch
			{
				this.webBrowser1.Visible = false;
				this.label28.Visible = false;
			}
		}

		private void Form1_Load(object sender, EventArgs e)
		{
			this.DisConne_btn.Visible = false;
			int found = 0;
			string[] captions = new string[10];
			// Both panels are first put in their inactive state. init_license below may then
			// re-enable them.
			this.If_Inactive();
			this.If_Inactive_Param();
			this.BDM_version = "1.00.00";
			this.BDM_lan = Settings.Default.BDMLan;
			// The saved setting is compared with "DE" and "En" exactly, so "EN" matches neither.
			// Any other value leaves De and En as they were.
			if (this.BDM_lan == "DE")
			{
				De = true;
				En = false;
			}
			else if (this.BDM_lan == "En")
			{
				De = false;
				En = true;
			}
			this.label36.Font = new System.Drawing.Font("Arial", 14f, FontStyle.Bold);
			this.label36.Text = "Brivenor Device Manager Version - " + this.BDM_version;
			this.bunifuImageButton4.Visible = false;
			this.bunifuPages1.SelectedTab = this.tabPage2;
			this.init_license();
			this.width = this.sidemenu.Width;
			this.bunifuCircleProgressbar2.LabelVisible = true;
			this.Browsee_btn.Enabled = false;
			this.Updatee_btn.Enabled = false;
			this.label42.Text = "°C";
			this.label29.Text = "°C";
			this.label26.Text = "°C";
			this.label23.Text = "°C";
			this.label21.Text = "°C";
			this.label19.Text = "°C";
			this.timer1.Enabled = false;
			// Text is localised only when the setting and the static flag agree.
			if (this.BDM_lan == "DE" && De)
			{
				this.German();
			}
			else if (this.BDM_lan == "En" && En)
			{
				this.English();
			}
			this.web_page();
			try
			{
				string[] portNames = SerialPort.GetPortNames();
				// A second instance exits here, before any port is touched.
				if (this.pname.Length > 1)
				{
					MessageBox.Show(this.Msg06);
					Environment.Exit(0);
				}
				if (portNames.Length < 1)
				{
					MessageBox.Show(this.MsgW06);
					Environment.Exit(0);
				}
				else
				{
					// WMI supplies friendly captions such as "... (COM3)", which GetPortNames does
					// not return. Each port name is paired with the first caption containing it,
					// or null when none does.
					using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity WHERE Caption like '%(COM%'"))
					{
						IEnumerable<string> ports = searcher.Get().Cast<ManagementBaseObject>().ToList().Select(p => p["Caption"].ToString());
						List<string> portCaptions = portNames.Select(n => ports.FirstOrDefault(s => s.Contains(n))).ToList();
						for (int i = 0; i < portNames.Length; i++)
						{
							// Only captions containing the vendor string are kept. captions and PO
							// hold ten entries, so an eleventh match throws, and the catch below
							// reports MsgW09.
							if (portCaptions[i] != null && portCaptions[i].Contains("Brivenor"))
							{
								captions[found] = portCaptions[i];
								found++;
							}
						}
						for (int j = 0; j < found; j++)
						{
							this.PO[j] = captions[j];
							this.comboBox1.Items.Add(this.PO[j]);
						}
					}
					// PO[0] is read before Get_COM_Port, which rewrites PO in place. The combo box
					// therefore shows the full caption while CP_Name gets the bare "COMn". When
					// nothing matched, firstCaption is null.
					string firstCaption = this.PO[0];
					// CP_Name becomes the same array object as PO, not a copy.
					this.CP_Name = this.Get_COM_Port(this.PO, found);
					this.comboBox1.Text = firstCaption;
					found = 0;
					// Polling runs only when the status licence label reads "Active". Any other
					// text leaves timer1 off.
					if (this.label39.Text == "Active")
					{
						this.timer1.Enabled = true;
					}
					else if (this.label39.Text == "Inactive")
					{
						this.timer1.Enabled = false;
					}
					else
					{
						this.timer1.Enabled = false;
					}
				}
			}
			catch
			{
				MessageBox.Show(this.MsgW09);
			}
		}

		/// <summary>
		/// This cuts each of the first size entries to the text between its first "(" and first
		/// ")", for example "Device (COM4)" to "COM4". Entries without "COM" are left as they are.
		/// The passed array is modified and returned.
		/// </summary>
		private string[] Get_COM_Port(string[] PO, int size)
		{
			for (int i = 0; i < size; i++)
			{
				if (PO[i].Contains("COM"))
				{
					int start = PO[i].IndexOf("(") + 1;
					int end = PO[i].IndexOf(")");
					PO[i] = PO[i].Substring(start, end - start);
				}
			}
			return PO;
		}

		/// <summary>
		/// The licence is fixed to "Param+Status", so only the last branch runs. Both tabs are
		/// enabled and both labels read "Active". The "Status" and "Param" branches show the
		/// single-licence layouts.
		/// </summary>
		private void init_license()
		{
			this.label40.ForeColor = Color.Green;
			this.label16.Visible = false;
			// label16 is hidden and then shown, so it ends visible.
			this.already_active = true;
			this.label16.Visible = true;
			this.btnDeactivate.Visible = true;
			this.btnActivate.Visible = false;
			string text = "Param+Status";
			if (text == "Status")
			{
				this.label39.ForeColor = Color.Green;
				this.label39.Text = "Active";
				this.lab39_IsInact = false;
				this.tabPage5.Enabled = true;
				this.label41.ForeColor = Color.Red;
				this.label41.Text = "Inactive";
				this.lab41_IsInact = true;
				this.tabPage4.Enabled = false;
				this.If_Inactive_Param();
				return;
			}
			if (text == "Param")
			{
				this.label41.ForeColor = Color.Green;
				this.label41.Text = "Active";
				this.lab41_IsInact = false;
				this.tabPage4.Enabled = true;
				this.label39.ForeColor = Color.Red;
				this.label39.Text = "Inactive";
				this.lab39_IsInact = true;
				this.tabPage5.Enabled = false;
				this.If_Inactive();
				return;
			}
			if (text == "Param+Status")
			{
				this.label41.ForeColor = Color.Green;
				this.label39.ForeColor = Color.Green;
				this.label39.Text = "Active";
				this.lab39_IsInact = false;
				this.tabPage5.Enabled = true;
				this.label41.Text = "Active";
				this.lab41_IsInact = false;
				this.tabPage4.Enabled = true;
			}
		}

		/// <summary>
		/// On cancel, hexfilename and filelines keep their previous values, which are null on the
		/// first use. The update button is still enabled and read() still runs.
		/// </summary>
		private void Browsee_btn_Click(object sender, EventArgs e)
		{
			Thread.Sleep(100);
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Title = "Open Text File";
			openFileDialog.Filter = "HEX file|*.hex";
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				this.hexfilename = openFileDialog.FileName;
				// This replaces the 1000-element array with one sized to the file's line count, so
				// later loops must use filelines.Length.
				this.filelines = File.ReadAllLines(this.hexfilename);
			}
			this.browse_txt.Text = this.hexfilename;
			this.Updatee_btn.Enabled = true;
			this.read();
		}
	}
}
