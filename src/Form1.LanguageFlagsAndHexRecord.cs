using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO.Ports;
using System.Management;
using System.Threading;
using System.Windows.Forms;
using System.Timers;
using Timer = System.Timers.Timer;
using ValteRo.Language;
using Bunifu.UI.WinForms;


namespace ValteRo
{
    public partial class Form1 : Form
    {
        public static bool En = true;
        public static bool De = false;
        /// <summary>
        /// Header fields of one Intel HEX record. reclen is a single byte, so a record carries 0 to
        /// 255 data bytes. loadofs is the 16-bit load offset. In that format the checksum byte
        /// makes all record bytes sum to 0 modulo 256: for example, bytes summing to 0x3C need a
        /// checksum of 0xC4.
        /// </summary>
        private struct ihexrec
        {
            public byte reclen;
            public ushort loadofs;
            public byte rectyp;
            public byte cksum;
        }
    }
}
