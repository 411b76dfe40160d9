using System.Windows.Forms;

namespace ValteRo
{
    /// <summary>
    /// Static helpers for the licence gate. Both checks return an int code.
    /// </summary>
    static class TPUtility
    {
        private static string unShuffledMD5 = "2ADA5016FE0853FEDEA4838B387A4C18";
        /// <summary>
        /// Returns 0 only when DNA.DLL hashes to the expected value. Otherwise it returns 4 after
        /// showing a modal error box.
        /// </summary>
        public static int DNA_MD5_Check()
        {
            // The DLL is looked up next to the executable, not in the current working directory.
            string dnaMD5 = softworkz.DNA.MD5File(Application.StartupPath + @"\DNA.DLL");
            // An empty hash result is handled as a missing file. It shares return code 4 with the
            // mismatch below, so callers cannot tell the two apart.
            if (dnaMD5 == "") {
                MessageBox.Show("DNA.DLL file was not found.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return (4);
            }
            // String != is an ordinal, case-sensitive comparison. The expected hash must therefore
            // use the same letter case as the MD5File result.
            if (dnaMD5 != unShuffledMD5) {
                MessageBox.Show("DNA.DLL file does not exist.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return (4);
            }
            return (0);
        }
        /// <summary>
        /// Passed unchanged as the first argument of every DNA_Activate call made here.
        /// </summary>
        public static string ProductKey = "<DNA_PRODUCT_KEY>";

        /// <summary>
        /// Returns 98 if the activation dialog is closed without OK. Otherwise it returns whatever
        /// DNA_Activate returns.
        /// </summary>
        public static int DNA_Rapid()
        {
            // These are assigned only on the OK path. The else branch returns, so the compiler
            // accepts their use at the end.
            string licen_code, licen_pass, licen_email;
            Activation fm_act = new Activation();
            // The dialog is shown before the using block. Its field texts must be copied out
            // inside the block, because the form is disposed when the block ends.
            fm_act.ShowDialog();
            using (fm_act)
            {
                if (fm_act.DialogResult == DialogResult.OK)
                {
                    licen_code = fm_act.Licen_Code.Text;
                    licen_pass = fm_act.Licen_Pass.Text;
                    licen_email = fm_act.Licen_Email.Text;
                }
                else
                    return (98);
            }

            // Called after the dialog is disposed, so it uses only the copied strings.
            return (softworkz.DNA.DNA_Activate(ProductKey, licen_code, licen_pass, licen_email));
        }

        /// <summary>
        /// Anchored at both ends, so the whole code must match, with a length of 1 to 50
        /// characters.
        /// </summary>
        public static string regex_code_string = @"^([a-zA-Z0-9-+_]{1,50})$";
        /// <summary>
        /// The whole value must be 8 to 16 characters. It needs an uppercase letter, a lowercase
        /// letter, and a digit or a non-word character. The first character may not be '.' or a
        /// newline.
        /// </summary>
        public static string regex_password_string = @"(?=^.{8,16}$)((?=.*\d)|(?=.*\W+))(?![.\n])(?=.*[A-Z])(?=.*[a-z]).*$";
        public static string regex_email_string = @"\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*";
    }
}
