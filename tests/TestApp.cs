using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.WindowsMobile.PocketOutlook;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObraRo.Tests
{
    /// <summary>
    /// The program as a user starts it: frmMain on a UI thread of its own, driven through its menus,
    /// with its dialogs and message boxes answered from the test thread.
    /// </summary>
    internal sealed class TestApp : IDisposable
    {
        public readonly frmMain Main;
        public readonly Thread UiThread;

        public TestApp()
        {
            frmMain main = null;
            ManualResetEvent shown = new ManualResetEvent(false);
            UiThread = new Thread(() =>
            {
                main = new frmMain();
                main.Shown += delegate { shown.Set(); };
                Application.Run(main);
            });
            UiThread.SetApartmentState(ApartmentState.STA);
            UiThread.IsBackground = true;
            UiThread.Start();
            Assert.True(shown.WaitOne(30000), "the main window did not open");
            Main = main;
        }

        public MenuItem Menu(string text)
        {
            return Main.Menu.MenuItems.Cast<MenuItem>()
                .SelectMany(item => new[] { item }.Concat(item.MenuItems.Cast<MenuItem>()))
                .First(item => item.Text == text);
        }

        /// <summary>
        /// Clicks a menu item without waiting, as it may open a modal dialog.
        /// </summary>
        public void Click(string text)
        {
            Main.BeginInvoke(new MethodInvoker(Menu(text).PerformClick));
        }

        public T Read<T>(Func<T> read)
        {
            return (T)Main.Invoke(read);
        }

        public string Status
        {
            get { return Read(() => Main.Controls["lblStatus"].Text); }
        }

        /// <summary>
        /// Runs one Sync from the menu, answers its message boxes in order, waits for the menus to
        /// come back and returns the texts of the boxes.
        /// </summary>
        public List<string> Sync(params string[] answers)
        {
            return Sync(null, answers);
        }

        /// <summary>
        /// The same, doing what <paramref name="during"/> says once while the run goes on.
        /// </summary>
        public List<string> Sync(Action during, params string[] answers)
        {
            Main.Invoke(new MethodInvoker(Menu("Sync").PerformClick));
            List<string> texts = new List<string>();
            Stopwatch clock = Stopwatch.StartNew();
            while (!Read(() => Menu("Sync").Enabled))
            {
                Assert.True(clock.Elapsed.TotalSeconds < 120, "the sync did not end");
                if (during != null)
                {
                    during();
                    during = null;
                }
                if (OpenForms().Any(IsMessageBox))
                {
                    texts.Add(Answer(answers[texts.Count]));
                }
                Thread.Sleep(20);
            }
            return texts;
        }

        public static List<Form> OpenForms()
        {
            while (true)
            {
                try
                {
                    return Application.OpenForms.Cast<Form>().Where(form => form.Visible).ToList();
                }
                catch (InvalidOperationException)
                {
                    // The list changed while it was read on this thread.
                }
            }
        }

        public static T WaitForm<T>(Func<Form, bool> match) where T : Form
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (clock.Elapsed.TotalSeconds < 30)
            {
                Form form = OpenForms().FirstOrDefault(match);
                if (form != null)
                {
                    return (T)form;
                }
                Thread.Sleep(20);
            }
            throw new TimeoutException("no such window opened");
        }

        public static T WaitForm<T>() where T : Form
        {
            return WaitForm<T>(form => form is T);
        }

        private static bool IsMessageBox(Form form)
        {
            return form.GetType().Name == "MessageBoxForm";
        }

        /// <summary>
        /// Clicks the named button of the next message box and returns the box's text.
        /// </summary>
        public static string Answer(string button)
        {
            Form box = WaitForm<Form>(IsMessageBox);
            string text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
            Button target = box.Controls.OfType<Button>().First(control => control.Text.Replace("&", "") == button);
            // A click that arrives while the box is still being shown is lost, so it is repeated.
            WaitClosed(box, () => box.BeginInvoke(new MethodInvoker(target.PerformClick)));
            return text;
        }

        /// <summary>
        /// Waits for a dialog whose Load handler has filled the named control.
        /// </summary>
        public static T WaitLoaded<T>(string control) where T : Form
        {
            return WaitForm<T>(form => form is T && form.Controls[control].Text.Length > 0);
        }

        /// <summary>
        /// Sets the text of a dialog's control on the dialog's thread.
        /// </summary>
        public static void Set(Form form, string control, string text)
        {
            form.Invoke(new MethodInvoker(() => form.Controls[control].Text = text));
        }

        /// <summary>
        /// Clicks a dialog's menu item without waiting, as it may open a message box.
        /// </summary>
        public static void Press(Form form, string text)
        {
            MenuItem item = form.Menu.MenuItems.Cast<MenuItem>().First(menu => menu.Text == text);
            form.BeginInvoke(new MethodInvoker(item.PerformClick));
        }

        /// <summary>
        /// Waits for the window to close, doing <paramref name="retry"/> at once and then each second.
        /// </summary>
        public static void WaitClosed(Form form, Action retry = null)
        {
            Stopwatch clock = Stopwatch.StartNew();
            for (int tick = 0; form.Visible && !form.IsDisposed; tick++)
            {
                Assert.True(clock.Elapsed.TotalSeconds < 30, "the window did not close");
                try
                {
                    if (retry != null && tick % 50 == 0)
                    {
                        retry();
                    }
                }
                catch (InvalidOperationException)
                {
                    // The window closed meanwhile.
                }
                Thread.Sleep(20);
            }
        }

        public void Dispose()
        {
            if (UiThread.IsAlive)
            {
                Main.BeginInvoke(new MethodInvoker(Main.Close));
                UiThread.Join(10000);
            }
        }
    }

    /// <summary>
    /// The calendar server stand-in from stubs/, started on a free port with the test's own data
    /// file.
    /// </summary>
    internal sealed class CalendarServer : IDisposable
    {
        public static readonly XNamespace Atom = "http://www.w3.org/2005/Atom";
        public readonly int Port;
        public readonly string DataFile = Path.GetTempFileName();
        private readonly Process _process;

        public CalendarServer(string data, int pageSize = 25)
        {
            File.WriteAllText(DataFile, data);
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            Port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();

            string exe = Path.Combine(Path.GetDirectoryName(typeof(CalendarServer).Assembly.Location), "GoogleCalendarServer.exe");
            ProcessStartInfo start = new ProcessStartInfo("mono", string.Format("\"{0}\" {1} \"{2}\" {3}", exe, Port, DataFile, pageSize));
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            ManualResetEvent listening = new ManualResetEvent(false);
            _process = Process.Start(start);
            _process.OutputDataReceived += (sender, e) => { if (e.Data != null) listening.Set(); };
            _process.BeginOutputReadLine();
            Assert.True(listening.WaitOne(30000), "the calendar server did not start");
        }

        public List<XElement> Entries
        {
            get { return XDocument.Load(DataFile).Descendants(Atom + "entry").ToList(); }
        }

        public List<string> Titles
        {
            get { return Entries.Select(entry => (string)entry.Element(Atom + "title")).OrderBy(title => title).ToList(); }
        }

        public void Dispose()
        {
            _process.Kill();
            _process.WaitForExit();
        }
    }

    /// <summary>
    /// Each test starts from no settings file and an empty device store, in the folder that
    /// XDG_CONFIG_HOME gives the run.
    /// </summary>
    public abstract class ProgramTest
    {
        public static readonly string Store = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PocketOutlook/Appointments.xml");

        protected ProgramTest()
        {
            File.Delete(GMobileSync.DataFile);
            File.Delete(Store);
        }

        internal static void Settings(Action<GMobileSync> change)
        {
            GMobileSync settings = GMobileSync.Load();
            change(settings);
            settings.Save();
        }

        /// <summary>
        /// Signs in as the data's user, through the server as the proxy.
        /// </summary>
        internal static void SignIn(CalendarServer server, string password = "demo")
        {
            Settings(settings =>
            {
                settings.Username = "demo@example.com";
                settings.Password = password;
                settings.UseProxy = true;
                settings.ProxyServer = "127.0.0.1";
                settings.ProxyPort = server.Port;
            });
        }

        internal static List<Appointment> Device
        {
            get { return new OutlookSession().Appointments.Items.Cast<Appointment>().ToList(); }
        }

        internal static string Data(string work, string family = "")
        {
            return "<accounts><account user='demo@example.com' password='demo'><calendar id='work' title='Work'>" + work +
                "</calendar><calendar id='family' title='Family'>" + family + "</calendar></account></accounts>";
        }

        /// <summary>
        /// A Google event entry starting <paramref name="days"/> from now; extra holds more gd
        /// elements.
        /// </summary>
        internal static string Event(string id, string title, double days, string extra = "")
        {
            DateTime start = DateTime.Today.AddDays(days).AddHours(9);
            return string.Format("<entry xmlns='http://www.w3.org/2005/Atom' xmlns:gd='http://schemas.google.com/g/2005'>" +
                "<id>http://www.google.com/calendar/feeds/work/private/full/{0}</id><title>{1}</title><content>About {1}</content>" +
                "<gd:when startTime='{2:yyyy-MM-ddTHH:mm:ss}' endTime='{3:yyyy-MM-ddTHH:mm:ss}'/>{4}</entry>",
                id, title, start, start.AddHours(1), extra);
        }
    }
}
