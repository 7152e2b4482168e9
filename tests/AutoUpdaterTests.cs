/*
 * Runs AutoUpdaterShell.Start against a local HTTP listener serving an appcast whose version is
 * either one build ahead of the entry assembly or equal to it. It then checks whether the
 * installer named in the appcast's url landed in the temp folder. Start swallows every error, so a
 * failed fetch or download shows up only as a missing file.
 */
namespace ValnoLia.Shell.Tests
{
    using System;
    using System.IO;
    using System.Net;
    using System.Reflection;
    using System.Text;
    using System.Threading.Tasks;
    using ValnoLia.AutoUpdater;
    using Xunit;

    public class AutoUpdaterTests
    {
        [Theory]
        [InlineData(1, true)]
        [InlineData(0, false)]
        public async Task InstallerIsDownloadedOnlyForAHigherVersion(int buildsAhead, bool downloaded)
        {
            var running = Assembly.GetEntryAssembly().GetName().Version;
            var offered = new Version(running.Major, running.Minor, running.Build + buildsAhead, running.Revision);
            // Start names the download after the last segment of the url's path, so this is where
            // the installer lands.
            var installer = Path.Combine(Path.GetTempPath(), "ValnoLia.Shell.Setup.msi");
            // Removing a file left by an earlier run keeps the no-download case from passing on an
            // old file.
            File.Delete(installer);

            var listener = new HttpListener();
            // The appcast and installer urls both omit the port, so they go to port 80, which this
            // prefix must cover.
            listener.Prefixes.Add("http://127.0.0.1:80/update/");
            listener.Start();
            // every request gets the appcast; what the installer holds does not matter here
            _ = Task.Run(() =>
            {
                // Every request, the installer download included, gets the same appcast body. The
                // loop ends once the listener is closed.
                while (listener.IsListening)
                {
                    var response = listener.GetContext().Response;
                    var body = Encoding.UTF8.GetBytes(
                        $"<rss><channel><item><version>{offered}</version><url>http://127.0.0.1/update/ValnoLia.Shell.Setup.msi</url></item></channel></rss>");
                    response.OutputStream.Write(body, 0, body.Length);
                    response.Close();
                }
            });
            // Awaiting the task that Start returns waits for the whole check, download included,
            // before the file is looked for.
            try
            {
                // as MainWindow.RunAutoUpdateCheck calls it
                await AutoUpdaterShell.Start("http://127.0.0.1/update/production/update-shell.xml", null);
            }
            finally
            {
                // Closing in finally releases port 80 for later runs.
                listener.Close();
            }

            Assert.Equal(downloaded, File.Exists(installer));
        }
    }
}
