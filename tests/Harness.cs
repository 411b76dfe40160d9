using System;
using System.Collections.Concurrent;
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
    /// Form1 shown as Program shows it. Handlers are raised through the
    /// controls' events; message boxes are closed and file dialogs answered as a user would.
    /// </summary>
    public sealed class App : IDisposable
    {
        public readonly ConcurrentQueue<string> Messages = new ConcurrentQueue<string>();

        public string FileAnswer;

        public Action<Form> Answer;

        public Form1 Form;

        private static App current;

        private static readonly Control ui = StartUi();

        private static readonly ConcurrentDictionary<Form, bool> answered = new ConcurrentDictionary<Form, bool>();

        private static readonly System.Threading.Timer watcher = new System.Threading.Timer(Watch, null, 100, 100);

        /// <summary>
        /// Mono's WinForms posts every BackgroundWorker event to the first thread that made a
        /// control, so all forms of the run live on one thread, as they do in the program.
        /// </summary>
        private static Control StartUi()
        {
            // Without a handler, Mono ends every message loop at an exception in a window's message handling,
            // such as its drawing code's failure when a worker thread changes a control being drawn; the
            // tests that follow would then wait on a thread that is gone. It is written out instead.
            Application.ThreadException += (sender, e) => Console.WriteLine(e.Exception);
            Control control = null;
            Exception error = null;
            ManualResetEvent ready = new ManualResetEvent(false);
            Thread thread = new Thread(() =>
            {
                try
                {
                    control = new Control();
                    control.CreateControl();
                }
                catch (Exception e)
                {
                    error = e;
                    ready.Set();
                    return;
                }
                ready.Set();
                Application.Run();
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
            if (error != null)
            {
                throw error;
            }
            return control;
        }

        public App()
        {
            current = this;
            ui.Invoke(new Action(() =>
            {
                Form = new Form1();
                Form.Show();
            }));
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
            return WaitUntil(() => (bool)Form.Invoke(condition), milliseconds);
        }

        public bool WaitForMessage(string text, int milliseconds = 20000)
        {
            return WaitUntil(() => Messages.Contains(text), milliseconds);
        }

        public void Connect(string address = "")
        {
            Click("bunifuButton1");
            Type("textBox1", address);
            Click("Conne_btn");
            Assert.True(WaitFor(() => !Get<System.ComponentModel.BackgroundWorker>("backgroundWorker2").IsBusy), "still connecting");
            Assert.True(Control("DeviceInfo_conn").BackColor == System.Drawing.Color.LawnGreen, string.Join(" | ", Messages));
        }

        private static void Watch(object state)
        {
            App app = current;
            if (app == null)
            {
                return;
            }
            // The newest form first: a message box shown over another must close before it.
            foreach (Form open in Application.OpenForms.Cast<Form>().Reverse().ToList())
            {
                string kind = open.GetType().Name;
                if (kind == "MessageBoxForm" && open.Visible && answered.TryAdd(open, true))
                {
                    string text = (string)open.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(open);
                    Button[] buttons = (Button[])open.GetType().GetField("buttons", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(open);
                    app.Messages.Enqueue(text);
                    open.BeginInvoke(new Action(buttons[0].PerformClick));
                }
                else if (kind == "Activation" && open.Visible && app.Answer != null)
                {
                    Action<Form> answer = app.Answer;
                    app.Answer = null;
                    open.BeginInvoke(new Action(() => answer(open)));
                }
                else if (kind == "DialogForm" && open.Visible && app.FileAnswer != null)
                {
                    string answer = app.FileAnswer;
                    app.FileAnswer = null;
                    object dialog = open.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(open);
                    open.BeginInvoke(new Action(() =>
                    {
                        FileDialogControl<ComboBox>(dialog, "fileNameComboBox").Text = answer;
                        FileDialogControl<Button>(dialog, "openSaveButton").PerformClick();
                    }));
                }
            }
        }

        private static T FileDialogControl<T>(object dialog, string field)
        {
            return (T)typeof(FileDialog).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
        }

        public void Dispose()
        {
            // A form does not close while one of its message boxes is still up.
            WaitUntil(() => !Application.OpenForms.Cast<Form>().Any(open => open.GetType().Name == "MessageBoxForm"), 10000);
            Form.BeginInvoke(new Action(() =>
            {
                Get<System.Windows.Forms.Timer>("timer1").Enabled = false;
                Form.Close();
            }));
            Assert.True(WaitUntil(() => Form.IsDisposed, 30000), "Form1 did not close");
            current = null;
        }

        public static bool WaitUntil(Func<bool> condition, int milliseconds)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.ElapsedMilliseconds > milliseconds)
                {
                    return false;
                }
                Thread.Sleep(100);
            }
            return true;
        }
    }
}
