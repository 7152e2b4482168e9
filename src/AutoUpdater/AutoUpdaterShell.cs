namespace ValnoLia.AutoUpdater
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Reflection;
    using System.Threading.Tasks;
    using System.Xml.Linq;

    /// <summary>
    /// AutoUpdaterShell
    /// </summary>
    public static class AutoUpdaterShell
    {
        /// <summary>
        /// Start: in the background, reads the appcast (&lt;item&gt;&lt;version/&gt;&lt;url/&gt;&lt;/item&gt;) and, when its
        /// version is higher than the assembly's, downloads the installer into the temp folder and starts it
        /// </summary>
        /// <param name="appCastUrl">appCastUrl</param>
        /// <param name="assembly">the assembly to update; the entry assembly when null</param>
        /// <returns>the background check</returns>
        public static Task Start(string appCastUrl, Assembly assembly)
        {
            var installedVersion = (assembly ?? Assembly.GetEntryAssembly()).GetName().Version;

            return Task.Run(() =>
            {
                try
                {
                    using (var client = new WebClient())
                    {
                        var item = XDocument.Parse(client.DownloadString(appCastUrl)).Descendants("item").First();
                        if (new Version((string)item.Element("version")) <= installedVersion)
                        {
                            return;
                        }

                        var url = new Uri((string)item.Element("url"));
                        var installerPath = Path.Combine(Path.GetTempPath(), Path.GetFileName(url.LocalPath));
                        client.DownloadFile(url, installerPath);
                        Process.Start(installerPath);
                    }
                }
                catch (Exception)
                {
                    // an appcast or installer that can't be had changes nothing
                }
            });
        }
    }
}
