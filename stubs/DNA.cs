// Stand-in for the licence library softworkz.DNA and its licence server, which this machine cannot reach:
// MD5File really hashes the file; DNA_Activate always refuses, with code 1 (no connection to the server).
using System.IO;
using System.Security.Cryptography;

namespace softworkz
{
    public static class DNA
    {
        public static string MD5File(string path)
        {
            if (!File.Exists(path))
            {
                return "";
            }
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(File.ReadAllBytes(path));
                return System.BitConverter.ToString(hash).Replace("-", "");
            }
        }

        public static int DNA_Activate(string productKey, string code, string pass, string email)
        {
            return 1;
        }
    }
}
