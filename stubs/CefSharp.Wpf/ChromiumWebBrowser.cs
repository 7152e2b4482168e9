// Stand-in for CefSharp 79's WPF browser control: it keeps its address, handlers and bound
// objects, and renders nothing.
using System;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace CefSharp.Wpf
{
    public class CefSettings : AbstractCefSettings
    {
    }

    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;

        public string Address { get; set; }

        public IBrowserSettings BrowserSettings { get; set; }

        public JavascriptObjectRepository JavascriptObjectRepository { get; } = new JavascriptObjectRepository();

        public IRequestHandler RequestHandler { get; set; }

        public IDisplayHandler DisplayHandler { get; set; }

        public ILifeSpanHandler LifeSpanHandler { get; set; }

        public IContextMenuHandler MenuHandler { get; set; }

        public IDownloadHandler DownloadHandler { get; set; }

        /// <summary>
        /// Only records the address. Unlike CefSharp, no page loads and FrameLoadEnd is never
        /// raised.
        /// </summary>
        public void Load(string url)
        {
            this.Address = url;
        }

        public void Reload()
        {
        }

        public void ShowDevTools()
        {
        }

        public IFrame GetMainFrame()
        {
            return new Frame();
        }

        public ICookieManager GetCookieManager()
        {
            return new CookieManager();
        }

        /// <summary>
        /// Returns a completed task without running the script, where CefSharp evaluates it in the
        /// page.
        /// </summary>
        public Task EvaluateScriptAsync(string script)
        {
            return Task.CompletedTask;
        }

        private class Frame : IFrame
        {
            public void ExecuteJavaScriptAsync(string code, string scriptUrl = "about:blank", int startLine = 1)
            {
            }
        }

        private class CookieManager : ICookieManager
        {
            public bool DeleteCookies(string url = null, string name = null)
            {
                return true;
            }
        }
    }
}
