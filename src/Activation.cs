using System;
using System.Drawing;
using System.Resources;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ValteRo.Language;

namespace ValteRo
{
    /// <summary>
    /// The licence dialog of TPUtility.DNA_Rapid: code, password and e-mail, with OK only when all
    /// three match TPUtility's patterns.
    /// </summary>
    internal class Activation : Form
    {
        public TextBox Licen_Code = new TextBox();

        public TextBox Licen_Pass = new TextBox();

        public TextBox Licen_Email = new TextBox();

        private Button btnOK = new Button();

        private Button btnCancel = new Button();

        public Activation()
        {
            ResourceManager texts = Form1.De ? LangResDE.ResourceManager : LangResEN.ResourceManager;
            Text = texts.GetString("ActivForm_Head");
            ClientSize = new Size(460, 250);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            Controls.Add(new Label { Text = texts.GetString("ActivForm_SubHead"), Location = new Point(12, 9), Size = new Size(436, 60) });
            AddRow(texts.GetString("ActivForm_LicenCode"), Licen_Code, 80);
            AddRow(texts.GetString("ActivForm_LicenPass"), Licen_Pass, 115);
            AddRow(texts.GetString("ActivForm_LicenEmail"), Licen_Email, 150);
            Licen_Pass.UseSystemPasswordChar = true;
            btnOK.Text = texts.GetString("ActivForm_Btn_Act");
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Enabled = false;
            btnOK.SetBounds(254, 205, 90, 28);
            btnCancel.Text = texts.GetString("ActivForm_Btn_Can");
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.SetBounds(358, 205, 90, 28);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }

        private void AddRow(string caption, TextBox box, int top)
        {
            Controls.Add(new Label { Text = caption, Location = new Point(12, top + 3), Size = new Size(140, 20) });
            box.SetBounds(160, top, 288, 24);
            box.TextChanged += Fields_Changed;
            Controls.Add(box);
        }

        private void Fields_Changed(object sender, EventArgs e)
        {
            btnOK.Enabled = Regex.IsMatch(Licen_Code.Text, TPUtility.regex_code_string)
                && Regex.IsMatch(Licen_Pass.Text, TPUtility.regex_password_string)
                && Regex.IsMatch(Licen_Email.Text, TPUtility.regex_email_string);
        }
    }
}
