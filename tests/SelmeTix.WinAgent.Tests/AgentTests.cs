/*
 * Tests the tray agent: the license status label for an application folder, and starting and
 * stopping the two web sites from the tray menu. The menu tests create the agent, point its
 * private BasePath at the dist folder by reflection, and drive the private menu items and the
 * status timer method by name. A renamed member makes GetField or GetMethod return null, and the
 * test then fails with a NullReferenceException. Site readiness is polled over HTTP on ports 5491
 * for the client and 5492 for the admin site, and shutdown is checked by process name.
 */
using System.Diagnostics;
using System.Net;
using System.Reflection;
using SelmeTix.LicenseCore;
using SelmeTix.WinAgent.Helpers;

namespace SelmeTix.WinAgent.Tests
{
    public class AgentTests
    {
        [Theory]
        [InlineData(null, "NotRegistered", "Red")]
        [InlineData(30, "Trial", "DarkOrange")]
        public void LicenseLabelShowsAppFolderStatus(int? validDays, string text, string color)
        {
            // A fresh temp folder with the app's subfolder is used on each run, so a license file
            // from another run is never found.
            var basePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            var app = new SelmeTixApplication() { Folder = "client" };
            Directory.CreateDirectory(Path.Combine(basePath, app.Folder));
            if (validDays != null)
            {
                // Writes a license valid for the given number of days from today. With no file the
                // status is NotRegistered in red, and with 30 days it is Trial in dark orange.
                File.WriteAllText(Path.Combine(basePath, app.Folder, LicenseManager.LicenseFile),
                    $"{{\"ValidUntil\": \"{DateTime.Today.AddDays(validDays.Value):yyyy-MM-dd}\"}}");
            }

            // ReadConfiguration reads the app's folder under basePath, and GetAppStatus turns the
            // result into the label text and colour.
            var status = LicenseHelper.GetAppStatus(LicenseHelper.ReadConfiguration(basePath, app));

            Assert.Equal(text, status.Status);
            Assert.Equal(color, status.ForeColor.Name);
        }

        // The tests below need the published layout (publish.sh: dist/) and a display (Xvfb).
        private static readonly string Dist = Environment.GetEnvironmentVariable("SELMETIX_DIST")
            ?? Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(AgentTests).Assembly.Location), "../../../../../dist"));

        [Fact]
        public void ClientMenuStartsAndStopsClientSite()
        {
            // Started from another folder, as a login autostart entry does.
            Environment.CurrentDirectory = Path.GetTempPath();
            // The agent is created after the working directory has been changed, so it must find
            // the sites through BasePath.
            var agent = NewAgent();
            // Calls the status timer handler directly to refresh the menu. With no site running,
            // Stop is disabled.
            Invoke(agent, "timerCheckStatusShow");
            Assert.False(Item(agent, "menuClientStop").Enabled);

            Item(agent, "menuClientStart").PerformClick();
            // Waits until the client site answers on its port.
            Assert.True(WaitFor(() => Answers(5491)));
            Invoke(agent, "timerCheckStatusShow");
            Assert.False(Item(agent, "menuClientStart").Enabled);
            Assert.True(Item(agent, "menuClientStop").Enabled);

            Item(agent, "menuClientStop").PerformClick();
            // Stopping must end the client process, which is checked by process name.
            Assert.True(WaitFor(() => Process.GetProcessesByName("SelmeTix.WebClient").Length == 0));
            Invoke(agent, "timerCheckStatusShow");
            Assert.True(Item(agent, "menuClientStart").Enabled);
        }

        [Fact]
        public void ExitEndsBothSites_AndDisposingTheAgentDisposesItsTrayIcon()
        {
            var agent = NewAgent();
            // Reads the agent's private components container to reach its single NotifyIcon and
            // record when that icon is disposed.
            var components = (System.ComponentModel.IContainer)typeof(SelmeTixManager).GetField("components", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(agent);
            bool iconDisposed = false;
            components.Components.OfType<NotifyIcon>().Single().Disposed += (s, e) => iconDisposed = true;
            Invoke(agent, "timerCheckStatusShow");
            Item(agent, "menuClientStart").PerformClick();
            Item(agent, "menuAdminStart").PerformClick();
            Assert.True(WaitFor(() => Answers(5491) && Answers(5492)));

            // Exit has to stop both site processes, as the wait below checks.
            Item(agent, "menuExit").PerformClick();

            Assert.True(WaitFor(() => Process.GetProcessesByName("SelmeTix.WebClient").Length
                + Process.GetProcessesByName("SelmeTix.WebAdmin").Length == 0));
            // As Program's using does once the loop ends; on Mono an undisposed icon failed later in its finalizer.
            agent.Dispose();
            // Disposing the agent disposes its container, and the tray icon with it.
            Assert.True(iconDisposed);
        }

        private static SelmeTixManager NewAgent()
        {
            var agent = new SelmeTixManager();
            // BasePath is a private field, set by reflection to the dist layout.
            typeof(SelmeTixManager).GetField("BasePath", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(agent, Dist);
            return agent;
        }

        private static ToolStripMenuItem Item(SelmeTixManager agent, string name) =>
            (ToolStripMenuItem)typeof(SelmeTixManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(agent);

        /// <summary>
        /// Invokes a private parameterless instance method by name.
        /// </summary>
        private static void Invoke(SelmeTixManager agent, string name) =>
            typeof(SelmeTixManager).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(agent, null);

        private static bool Answers(int port)
        {
            try
            {
                // Any HTTP answer counts as listening, including a WebException that carries a
                // response such as an error status. Only a failed connection, which has no
                // response, gives false.
                WebRequest.Create($"http://localhost:{port}/").GetResponse().Dispose();
                return true;
            }
            catch (WebException e)
            {
                return e.Response != null;
            }
        }

        private static bool WaitFor(Func<bool> condition)
        {
            // Checks up to 120 times, 500 ms apart, which is about 60 seconds, then returns one
            // final check.
            for (int i = 0; i < 120 && !condition(); i++)
            {
                Thread.Sleep(500);
            }
            return condition();
        }
    }
}
