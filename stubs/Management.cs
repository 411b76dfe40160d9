// Stand-in for WMI (System.Management): Mono's ManagementObjectSearcher.Get() throws, so this answers the
// program's one query (Win32_PnPEntity captions) from the serial devices Linux lists in /dev/serial/by-id/:
// one entity per link there, its Caption being "<link name> (<link target>)".
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        private const string ById = "/dev/serial/by-id";

        public ManagementObjectSearcher(string queryString)
        {
        }

        public ManagementObjectCollection Get()
        {
            List<ManagementBaseObject> found = new List<ManagementBaseObject>();
            if (Directory.Exists(ById))
            {
                foreach (string link in Directory.GetFileSystemEntries(ById))
                {
                    byte[] target = new byte[4096];
                    int length = readlink(link, target, target.Length);
                    if (length > 0)
                    {
                        string path = Path.GetFullPath(Path.Combine(ById, Encoding.UTF8.GetString(target, 0, length)));
                        found.Add(new ManagementBaseObject(Path.GetFileName(link) + " (" + path + ")"));
                    }
                }
            }
            return new ManagementObjectCollection(found);
        }

        public void Dispose()
        {
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int readlink(string path, byte[] buffer, int size);
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementBaseObject> objects;

        internal ManagementObjectCollection(List<ManagementBaseObject> objects)
        {
            this.objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }
    }

    public class ManagementBaseObject
    {
        private readonly string caption;

        internal ManagementBaseObject(string caption)
        {
            this.caption = caption;
        }

        public object this[string propertyName]
        {
            get { return propertyName == "Caption" ? caption : null; }
        }
    }
}
