/*
 * Handles browser downloads by raising an event at each stage and saving every file into one set
 * folder without showing a dialog.
 */
using CefSharp;
using Path = System.IO.Path;
using System;

namespace ValnoLia.Shell.InteractionServices
{
    public class DownloadHandler : IDownloadHandler
    {
        public event EventHandler<DownloadItem> OnBeforeDownloadFired;

        public event EventHandler<DownloadItem> OnDownloadUpdatedFired;

        public string DownloadPath { get; set; }

        public void OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback)
        {
            OnBeforeDownloadFired?.Invoke(this, downloadItem);

            // The callback is answered once and then disposed. The file path is DownloadPath
            // joined with the browser's suggested file name, so DownloadPath must be set before
            // any download starts, because Path.Combine throws on null.
            if (!callback.IsDisposed)
            {
                using (callback)
                {
                    callback.Continue(Path.Combine(DownloadPath, downloadItem.SuggestedFileName), showDialog: false);
                }
            }
        }

        public void OnDownloadUpdated(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback)
        {
            // Only raises the event; progress, completion and cancel handling are left to
            // subscribers.
            OnDownloadUpdatedFired?.Invoke(this, downloadItem);
        }
    }
}
