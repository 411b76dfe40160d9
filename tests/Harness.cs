using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ValteRo.Tests
{
    /// <summary>
    /// The device stand-in (stubs/device.py) in its own process; its table is read and changed
    /// through its standard input.
    /// </summary>
    public sealed class Device : IDisposable
    {
        private readonly Process process;

        public Device(string arguments)
        {
            string script = Path.Combine(Repository.Root, "stubs", "device.py");
            process = Process.Start(new ProcessStartInfo("python3", "\"" + script + "\" " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            });
            Assert.Equal("ready", process.StandardOutput.ReadLine());
        }

        public string Ask(string command)
        {
            process.StandardInput.WriteLine(command);
            return process.StandardOutput.ReadLine();
        }

        public int Hr(int register)
        {
            return int.Parse(Ask("get hr " + register));
        }

        public void Dispose()
        {
            Process.Start("kill", "-TERM " + process.Id).WaitForExit();
            process.WaitForExit();
        }
    }

    public static class Repository
    {
        public static readonly string Root = FindRoot();

        private static string FindRoot()
        {
            string dir = Path.GetDirectoryName(typeof(Repository).Assembly.Location);
            while (!Directory.Exists(Path.Combine(dir, "stubs")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            return dir;
        }
    }

    /// <summary>
    /// Form1 run as Program runs it, on a thread of its own. Handlers are raised through the
    /// controls' events; message boxes are closed and file dialogs answered as a user would.
    /// </summary>
    public sealed class App : IDisposable
    {
        public readonly ConcurrentQueue<string> Messages = new ConcurrentQueue<string>();

        public string FileAnswer;

        public Form1 Form;

        private readonly Thread thread;

        private readonly System.Threading.Timer watcher;

        public App()
        {
            ManualResetEvent shown = new ManualResetEvent(false);
            thread = new Thread(() =>
            {
                Form = new Form1();
                Form.Shown += (s, e) => shown.Set();
                Application.Run(Form);
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(shown.WaitOne(30000), "Form1 did not open");
            watcher = new System.Threading.Timer(Watch, null, 100, 100);
        }

        public T Get<T>(string field)
        {
            return (T)typeof(Form1).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(Form);
        }

        public Control Control(string name)
        {
            return Get<Control>(name);
        }

        public string Text(string name)
        {
            return (string)Form.Invoke(new Func<string>(() => Control(name).Text));
        }

        public void Ui(Action action)
        {
            Form.Invoke(action);
        }

        /// <summary>Raises the control's event as the user's action does, and waits for the handlers.</summary>
        public void Raise(string control, string method, EventArgs args = null)
        {
            Control target = Control(control);
            MethodInfo raise = typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic);
            Ui(() => raise.Invoke(target, new object[] { args ?? EventArgs.Empty }));
        }

        public void Click(string control)
        {
            Raise(control, "OnClick");
        }

        public void Type(string box, string text)
        {
            Ui(() => Control(box).Text = text);
        }

        public bool WaitFor(Func<bool> condition, int milliseconds = 20000)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (clock.ElapsedMilliseconds < milliseconds)
            {
                if ((bool)Form.Invoke(condition))
                {
                    return true;
                }
                Thread.Sleep(100);
            }
            return false;
        }

        public bool WaitForMessage(string text, int milliseconds = 20000)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (clock.ElapsedMilliseconds < milliseconds)
            {
                if (Messages.Contains(text))
                {
                    return true;
                }
                Thread.Sleep(100);
            }
            return false;
        }

        public void Connect(string address = "")
        {
            Type("textBox1", address);
            Click("Conne_btn");
            Assert.True(WaitFor(() => Control("DeviceInfo_conn").BackColor == System.Drawing.Color.LawnGreen), "not connected");
        }

        private void Watch(object state)
        {
            foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
            {
                string kind = open.GetType().Name;
                if (kind == "MessageBoxForm" && open.Visible)
                {
                    string text = (string)open.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(open);
                    Messages.Enqueue(text);
                    open.BeginInvoke(new Action(open.Close));
                }
                else if (kind.Contains("FileDialog") && open.Visible && FileAnswer != null)
                {
                    string answer = FileAnswer;
                    FileAnswer = null;
                    open.BeginInvoke(new Action(() => AnswerFileDialog(open, answer)));
                }
            }
        }

        private static void AnswerFileDialog(Form dialog, string path)
        {
            List<Control> all = new List<Control>();
            Stack<Control> pending = new Stack<Control>(new[] { (Control)dialog });
            while (pending.Count > 0)
            {
                Control next = pending.Pop();
                all.Add(next);
                foreach (Control child in next.Controls)
                {
                    pending.Push(child);
                }
            }
            all.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
            all.OfType<Button>().First(b => b.Text == "Open" || b.Text == "Save" || b.Text == "OK").PerformClick();
        }

        public void Dispose()
        {
            watcher.Dispose();
            if (thread.IsAlive)
            {
                Ui(() => Form.Close());
            }
            thread.Join(30000);
        }
    }
}
