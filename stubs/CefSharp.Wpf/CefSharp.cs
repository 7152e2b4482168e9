// Stand-in for CefSharp 79 (a browser engine, not served here): the types and members that the
// shell uses, in CefSharp 79's signatures. Nothing is rendered and no page runs.
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using CefSharp.Structs;

namespace CefSharp
{
    public enum CefState
    {
        Default,
        Enabled,
        Disabled,
    }

    public enum CefErrorCode
    {
        CertAuthorityInvalid = -202,
    }

    /// <summary>
    /// Has no members in this stub, unlike CefSharp's enum of the same name.
    /// </summary>
    public enum WindowOpenDisposition
    {
    }

    public enum CefMenuCommand
    {
    }

    [Flags]
    public enum CefEventFlags
    {
    }

    public static class Cef
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Only records that initialization happened and returns true. CefSharp's Cef.Initialize
        /// starts the browser engine; this stub starts nothing and reads no setting.
        /// </summary>
        public static bool Initialize(AbstractCefSettings cefSettings)
        {
            IsInitialized = true;
            return true;
        }
    }

    public static class CefSharpSettings
    {
        public static bool ConcurrentTaskExecution { get; set; }

        public static bool LegacyJavascriptBindingEnabled { get; set; }
    }

    public abstract class AbstractCefSettings
    {
        public string CachePath { get; set; }

        public string UserAgent { get; set; }
    }

    public interface IBrowserSettings
    {
    }

    public class BrowserSettings : IBrowserSettings
    {
        public CefState LocalStorage { get; set; }

        public CefState WebSecurity { get; set; }
    }

    public class BindingOptions
    {
        public static BindingOptions DefaultBinder { get; } = new BindingOptions();
    }

    public class JavascriptObjectRepository
    {
        private readonly Dictionary<string, object> objects = new Dictionary<string, object>();

        /// <summary>
        /// Only stores the object under its name, ignoring isAsync and options. No page can reach
        /// the object, whereas CefSharp exposes it to JavaScript.
        /// </summary>
        public void Register(string name, object objectToBind, bool isAsync, BindingOptions options)
        {
            this.objects[name] = objectToBind;
        }
    }

    public interface IWebBrowser
    {
        void Load(string url);
    }

    public interface IBrowser
    {
    }

    public interface IFrame
    {
        void ExecuteJavaScriptAsync(string code, string scriptUrl = "about:blank", int startLine = 1);
    }

    public interface ICookieManager
    {
        bool DeleteCookies(string url = null, string name = null);
    }

    public interface IWindowInfo
    {
    }

    public interface IPopupFeatures
    {
    }

    public interface IContextMenuParams
    {
    }

    public interface IMenuModel
    {
        bool Clear();
    }

    public interface IRunContextMenuCallback : IDisposable
    {
    }

    public interface ISslInfo
    {
        X509Certificate2 X509Certificate { get; }
    }

    public interface IRequestCallback : IDisposable
    {
        bool IsDisposed { get; }

        void Continue(bool allow);
    }

    public interface IBeforeDownloadCallback : IDisposable
    {
        bool IsDisposed { get; }

        void Continue(string downloadPath, bool showDialog);
    }

    public interface IDownloadItemCallback : IDisposable
    {
    }

    public class DownloadItem
    {
        public string SuggestedFileName { get; set; }
    }

    public class FrameLoadEndEventArgs : EventArgs
    {
    }

    public class AddressChangedEventArgs : EventArgs
    {
    }

    public class ConsoleMessageEventArgs : EventArgs
    {
    }

    public class StatusMessageEventArgs : EventArgs
    {
    }

    public class TitleChangedEventArgs : EventArgs
    {
    }

    public interface IRequestHandler
    {
        bool OnCertificateError(IWebBrowser chromiumWebBrowser, IBrowser browser, CefErrorCode errorCode, string requestUrl, ISslInfo sslInfo, IRequestCallback callback);
    }

    public interface IDisplayHandler
    {
        void OnAddressChanged(IWebBrowser chromiumWebBrowser, AddressChangedEventArgs addressChangedArgs);

        bool OnAutoResize(IWebBrowser chromiumWebBrowser, IBrowser browser, Size newSize);

        void OnTitleChanged(IWebBrowser chromiumWebBrowser, TitleChangedEventArgs titleChangedArgs);

        void OnFaviconUrlChange(IWebBrowser chromiumWebBrowser, IBrowser browser, IList<string> urls);

        void OnFullscreenModeChange(IWebBrowser chromiumWebBrowser, IBrowser browser, bool fullscreen);

        void OnLoadingProgressChange(IWebBrowser chromiumWebBrowser, IBrowser browser, double progress);

        bool OnTooltipChanged(IWebBrowser chromiumWebBrowser, ref string text);

        void OnStatusMessage(IWebBrowser chromiumWebBrowser, StatusMessageEventArgs statusMessageArgs);

        bool OnConsoleMessage(IWebBrowser chromiumWebBrowser, ConsoleMessageEventArgs consoleMessageArgs);
    }

    public interface ILifeSpanHandler
    {
        bool OnBeforePopup(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName, WindowOpenDisposition targetDisposition, bool userGesture, IPopupFeatures popupFeatures, IWindowInfo windowInfo, IBrowserSettings browserSettings, ref bool noJavascriptAccess, out IWebBrowser newBrowser);

        void OnAfterCreated(IWebBrowser chromiumWebBrowser, IBrowser browser);

        bool DoClose(IWebBrowser chromiumWebBrowser, IBrowser browser);

        void OnBeforeClose(IWebBrowser chromiumWebBrowser, IBrowser browser);
    }

    public interface IContextMenuHandler
    {
        void OnBeforeContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model);

        bool OnContextMenuCommand(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags);

        void OnContextMenuDismissed(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame);

        bool RunContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback);
    }

    public interface IDownloadHandler
    {
        void OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback);

        void OnDownloadUpdated(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback);
    }
}

namespace CefSharp.Handler
{
    public class RequestHandler : IRequestHandler
    {
        bool IRequestHandler.OnCertificateError(IWebBrowser chromiumWebBrowser, IBrowser browser, CefErrorCode errorCode, string requestUrl, ISslInfo sslInfo, IRequestCallback callback)
        {
            return this.OnCertificateError(chromiumWebBrowser, browser, errorCode, requestUrl, sslInfo, callback);
        }

        protected virtual bool OnCertificateError(IWebBrowser chromiumWebBrowser, IBrowser browser, CefErrorCode errorCode, string requestUrl, ISslInfo sslInfo, IRequestCallback callback)
        {
            return false;
        }
    }
}

namespace CefSharp.Structs
{
    /// <summary>
    /// Has no Width or Height here, unlike CefSharp's Size.
    /// </summary>
    public struct Size
    {
    }
}
