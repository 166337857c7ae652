/*
 * Runs a hidden form whose tray icon menu starts, stops and opens two local web apps, a client and
 * an admin. Each app is found by process name, started from its folder under BasePath, and opened
 * in the browser at localhost on its own port. A one-second timer polls running processes to
 * enable the Start or Stop and Open items and to show a red or green icon. The window appears only
 * after a double-click on the tray icon, and a user close merely hides it; Exit kills both apps
 * and ends the message loop.
 */
using SelmeTix.Common;
using SelmeTix.WinAgent.Helpers;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using static SelmeTix.WinAgent.Helpers.LicenseHelper;

namespace SelmeTix.WinAgent
{
    public partial class SelmeTixManager : Form
    {
        /// <summary>
        /// Port builds the browser URL, ProcessName drives detection and killing, and Folder is
        /// joined to BasePath to find the executable.
        /// </summary>
        private SelmeTixApplication ClientApp = new SelmeTixApplication()
        {
            ProcessName = "SelmeTix.WebClient",
            Port = 5491,
            Folder = "client"
        };

        private SelmeTixApplication AdminApp = new SelmeTixApplication()
        {
            ProcessName = "SelmeTix.WebAdmin",
            Port = 5492,
            Folder = "admin"
        };

        /// <summary>
        /// Parent of the executable's directory, so each app folder is a sibling of the agent's own
        /// folder.
        /// </summary>
        private string BasePath = "";

        public SelmeTixManager()
        {
            // Must be set before InitializeTrayIcon, which reads each app's configuration relative
            // to it.
            BasePath = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.FullName;
            InitializeComponent();
            InitializeTrayIcon();
        }

        private void InitializeTrayIcon()
        {
            // The icon is read from a Resources folder next to the assembly on disk, so a missing
            // file makes the constructor throw.
            NotifyIcon trayIcon = new NotifyIcon()
            {
                Visible = true,
                Text = "SelmeTix " + SystemInfo.SystemVersion,
                Icon = new Icon(Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), "Resources/logo.ico"))
            };

            // Added here, not through NotifyIcon(components), which Mono does not add to the container:
            // disposing the form disposes the icon.
            components.Add(trayIcon);
            trayIcon.DoubleClick += new EventHandler(this.OnIconClick);

            trayIcon.ContextMenuStrip = contextMenuTrayIcon;
            // Inserting at 0 and 1 puts a version label and a separator above the designer's
            // items, which shift down by two.
            trayIcon.ContextMenuStrip.Items.Insert(0, new ToolStripLabel("SelmeTix " + SystemInfo.SystemVersion));
            trayIcon.ContextMenuStrip.Items.Insert(1, new ToolStripSeparator());

            // Each status is read once here, and nothing shown later refreshes these labels, so
            // they keep their startup value.
            var clientStatus = LicenseHelper.GetAppStatus(LicenseHelper.ReadConfiguration(BasePath, ClientApp));
            menuClient.DropDownItems.Insert(0, new ToolStripLabel("SelmeTix " + SystemInfo.SystemVersion));
            menuClient.DropDownItems.Insert(1, new ToolStripLabel(clientStatus.Status) { ForeColor = clientStatus.ForeColor });
            menuClient.DropDownItems.Insert(2, new ToolStripSeparator());

            var adminStatus = LicenseHelper.GetAppStatus(LicenseHelper.ReadConfiguration(BasePath, AdminApp));
            menuAdmin.DropDownItems.Insert(0, new ToolStripLabel("SelmeTix " + SystemInfo.SystemVersion));
            menuAdmin.DropDownItems.Insert(1, new ToolStripLabel(adminStatus.Status) { ForeColor = adminStatus.ForeColor });
            menuAdmin.DropDownItems.Insert(2, new ToolStripSeparator());
        }

        /// <summary>
        /// Skips the launch when any process of that name already runs, so repeated Start clicks
        /// never spawn a second copy; the working directory is the app folder, and the file run is
        /// name.exe inside it.
        /// </summary>
        private void StartProcess(string path, string name)
        {
            if (!ProcessExists(name))
            {
                Process process = new Process();
                process.StartInfo = new ProcessStartInfo();
                process.StartInfo.WorkingDirectory = path;
                process.StartInfo.FileName = Path.Combine(path, name + ".exe");
                process.StartInfo.CreateNoWindow = true;
                process.Start();
            }
        }

        /// <summary>
        /// Matches processes on the local machine by name without the .exe suffix, whoever started
        /// them.
        /// </summary>
        private bool ProcessExists(string name)
        {
            return Process.GetProcessesByName(name).Length > 0;
        }
        /// <summary>
        /// Sleeps 500 ms per pass and gives up after eight sleeps, about four seconds, since the
        /// break comes once iteration reaches 7. It only waits for the process to appear, not for
        /// the app to accept connections.
        /// </summary>
        private void WaitWhenProcessStart(SelmeTixApplication app)
        { 
            int iteration = 0;
            while (!ProcessExists(app.ProcessName))
            {
                Thread.Sleep(500);
                if (iteration++ > 6 )
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Passes http explicitly, overriding the https default of GetStartUrl.
        /// </summary>
        private void OpenUrl(SelmeTixApplication app)
        {
            OpenUrl(GetStartUrl(app.Port, "http"));
        }

        /// <summary>
        /// Process.Start with a bare URL can throw when the shell is not used, so the catch retries
        /// per platform.
        /// </summary>
        private void OpenUrl(string url)
        {
            try
            {
                Process.Start(url);
            }
            catch
            {
                // hack because of this: https://github.com/dotnet/corefx/issues/10361
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    url = url.Replace("&", "^&");
                    Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
                }
                else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                {
                    Process.Start("xdg-open", url);
                }
                else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                {
                    Process.Start("open", url);
                }
                else
                {
                    // On an unrecognised platform the original exception reaches the click handler
                    // that called this.
                    throw;
                }
            }
        }


        // для показа только из TrayIcon

        bool allowshowdisplay = false;
        /// <summary>
        /// Until OnIconClick sets allowshowdisplay, every show request becomes false, so
        /// Application.Run and other calls keep the form hidden; afterwards value passes through
        /// unchanged.
        /// </summary>
        protected override void SetVisibleCore(bool value)
        {
            base.SetVisibleCore(allowshowdisplay ? value : allowshowdisplay);
        }

        private void OnIconClick(object sender, EventArgs e)
        {
            allowshowdisplay = true;
            Show();
        }

        /// <summary>
        /// Only a user close is cancelled and turned into Hide, keeping the form and its tray icon
        /// alive; other close reasons, such as Application.Exit, proceed.
        /// </summary>
        private void SelmeTixManager_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }

        private void timerCheckStatus_Tick(object sender, EventArgs e)
        {
            timerCheckStatusShow();
        }

        /// <summary>
        /// Start is enabled exactly when the process is absent, Stop and Open are its opposite, and
        /// the icon is red when the app is not running.
        /// </summary>
        private void timerCheckStatusShow()
        {
            menuClientStart.Enabled = !ProcessExists(ClientApp.ProcessName);
            menuClientStop.Enabled = !menuClientStart.Enabled;
            menuClientOpen.Enabled = !menuClientStart.Enabled;
            menuClient.Image = menuClientStart.Enabled ? Properties.Resources.circle_red : Properties.Resources.circle_green;

            menuAdminStart.Enabled = !ProcessExists(AdminApp.ProcessName);
            menuAdminStop.Enabled = !menuAdminStart.Enabled;
            menuAdminOpen.Enabled = !menuAdminStart.Enabled;
            menuAdmin.Image = menuAdminStart.Enabled ? Properties.Resources.circle_red : Properties.Resources.circle_green;
        }

        /// <summary>
        /// Only the first process with the name is killed, so other copies keep running; Kill can
        /// throw if that process has already exited or cannot be accessed.
        /// </summary>
        private void KillProcess(SelmeTixApplication app)
        {
            Process[] processes = Process.GetProcessesByName(app.ProcessName);
            if (processes.Length > 0)
            {
                processes[0].Kill();
            }
        }

        /// <summary>
        /// Yields the protocol, localhost and the port followed by a trailing slash.
        /// </summary>
        private static string GetStartUrl(int port, string protocol = "https")
        {
            return $"{protocol}://localhost:{port}/";
        }

        private static string GetUpdateUrl()
        {
            return "https://updates.example/product";
        }

        /// <summary>
        /// Both apps are killed first so they do not outlive the agent; Application.Exit then makes
        /// Application.Run in Main return.
        /// </summary>
        private void menuExit_Click(object sender, EventArgs e)
        {
            KillProcess(ClientApp);
            KillProcess(AdminApp);
            Application.Exit();
        }

        /// <summary>
        /// Start, wait, then open the browser, all on the UI thread, so the menu stays unresponsive
        /// for up to the four-second wait. If the client already runs, the browser opens at once.
        /// </summary>
        private void menuClientStart_Click(object sender, EventArgs e)
        {
            StartProcess(Path.Combine(BasePath, ClientApp.Folder), ClientApp.ProcessName);
            WaitWhenProcessStart(ClientApp);
            OpenUrl(ClientApp);
        }

        private void menuClientStop_Click(object sender, EventArgs e)
        {
            KillProcess(ClientApp);
        }

        private void menuClientOpen_Click(object sender, EventArgs e)
        {
            OpenUrl(ClientApp);
        }

        /// <summary>
        /// Same sequence as the client Start, with the admin folder, process name and port.
        /// </summary>
        private void menuAdminStart_Click(object sender, EventArgs e)
        {
            StartProcess(Path.Combine(BasePath, AdminApp.Folder), AdminApp.ProcessName);
            WaitWhenProcessStart(AdminApp);
            OpenUrl(AdminApp);
        }

        private void menuAdminStop_Click(object sender, EventArgs e)
        {
            KillProcess(AdminApp);
        }

        private void menuAdminOpen_Click(object sender, EventArgs e)
        {
            OpenUrl(AdminApp);
        }

        /// <summary>
        /// Only opens the update page in the browser; nothing is downloaded here.
        /// </summary>
        private void menuCheckForUpdates_Click(object sender, EventArgs e)
        {
            OpenUrl(GetUpdateUrl());
        }

        /// <summary>
        /// Goes through the same platform fallbacks as the app URLs.
        /// </summary>
        private void menuDocumentation_Click(object sender, EventArgs e)
        {
            OpenUrl("https://docs.example/wiki/spaces/KB/overview");
        }

    }

}
