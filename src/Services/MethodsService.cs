/*
 * Supplies CefSharp handlers that fit the embedded browser for kiosk use. The display callbacks do
 * nothing, certificate errors are settled by the issuer name, context menus are emptied, and
 * popups load in the existing browser instead of a new window. Returning false from the display
 * and menu callbacks leaves CefSharp's default handling in place.
 */
using CefSharp;
using CefSharp.Handler;
using CefSharp.Structs;
using Serilog;
using System.Collections.Generic;

namespace ValnoLia.Shell.Services
{
    public class DisplayHandlerService : IDisplayHandler
    {
        public void OnAddressChanged(IWebBrowser chromiumWebBrowser, AddressChangedEventArgs addressChangedArgs)
        {
        }

        public bool OnAutoResize(IWebBrowser chromiumWebBrowser, IBrowser browser, Size newSize)
        {
            return false;
        }

        public bool OnConsoleMessage(IWebBrowser chromiumWebBrowser, ConsoleMessageEventArgs consoleMessageArgs)
        {
            // Returning false lets the console message go to the default console output.
            return false;
        }

        public void OnFaviconUrlChange(IWebBrowser chromiumWebBrowser, IBrowser browser, IList<string> urls)
        {
        }

        public void OnFullscreenModeChange(IWebBrowser chromiumWebBrowser, IBrowser browser, bool fullscreen)
        {
        }

        public void OnLoadingProgressChange(IWebBrowser chromiumWebBrowser, IBrowser browser, double progress)
        {
        }

        public void OnStatusMessage(IWebBrowser chromiumWebBrowser, StatusMessageEventArgs statusMessageArgs)
        {
        }

        public void OnTitleChanged(IWebBrowser chromiumWebBrowser, TitleChangedEventArgs titleChangedArgs)
        {
        }

        public bool OnTooltipChanged(IWebBrowser chromiumWebBrowser, ref string text)
        {
            return false;
        }
    }

    public class RequestHandlerService : RequestHandler
    {
        /// <summary>
        /// Returning true tells CEF the callback will be answered later. The answer is given on a
        /// thread-pool task.
        /// </summary>
        protected override bool OnCertificateError(IWebBrowser chromiumWebBrowser, IBrowser browser, CefErrorCode errorCode, string requestUrl, ISslInfo sslInfo, IRequestCallback callback)
        {
			System.Threading.Tasks.Task.Run(() =>
			{
				if (!callback.IsDisposed)
				{
					using (callback)
					{
						// The certificate is accepted only when its issuer string contains a fixed
						// name; every other certificate is refused. If the callback was already
						// disposed, nothing is answered.
						if (sslInfo.X509Certificate.Issuer.Contains("Solnelor"))
						{
							callback.Continue(true);
							return;
						}

						callback.Continue(false);
					}
				}
			});

			return true;
        }
    }

    public class MenuHandler : IContextMenuHandler
    {
        public void OnBeforeContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model)
        {
            // the kiosk shows no context menu
            model.Clear();
        }

        public bool OnContextMenuCommand(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags)
        {
            return false;
        }

        public void OnContextMenuDismissed(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame)
        {
        }

        /// <summary>
        /// Returning false lets default handling run on the model already emptied in
        /// OnBeforeContextMenu, so nothing is shown.
        /// </summary>
        public bool RunContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback)
        {
            return false;
        }
    }

    public class LifeSpanHandlerService : ILifeSpanHandler
    {
        public bool OnBeforePopup(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName, WindowOpenDisposition targetDisposition, bool userGesture, IPopupFeatures popupFeatures, IWindowInfo windowInfo, IBrowserSettings browserSettings, ref bool noJavascriptAccess, out IWebBrowser newBrowser)
        {
            // a popup opens in the main browser instead of a new window
            newBrowser = null;
            // The out parameter has to be assigned, and null means no browser object is supplied
            // for the popup.
            chromiumWebBrowser.Load(targetUrl);
            // Returning true cancels creating the popup window, so the Load above is the only
            // navigation that happens.
            return true;
        }

        public void OnAfterCreated(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
        }

        public bool DoClose(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
            // Returning false lets the browser close in the default way.
            return false;
        }

        public void OnBeforeClose(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
        }
    }
}
