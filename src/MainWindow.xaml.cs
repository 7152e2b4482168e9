/*
 * Hosts a Chromium browser in a WPF window. The constructor initializes CEF once per process, with
 * a cache folder shared with the stored settings file, then loads the saved URL, exposes a .NET
 * object to page script, and installs custom browser handlers. It also subscribes to setting
 * changes and to queue messages from RabbitService. An update check runs at startup and whenever
 * the Environment setting is saved, always on the UI thread. Menu items open Configuration, clear
 * cookies and storage, or exit, and every attempt to close the window is diverted to CloseWindow.
 */
using System.Windows;

namespace ValnoLia.Shell
{
    using ValnoLia.Shell.Constants;
    using ValnoLia.Shell.InteractionServices;
    using ValnoLia.Shell.Services;
    using CefSharp;
    using System;
    using System.ComponentModel;
    using System.Reflection;
    using System.Windows.Input;
    using System.Windows.Threading;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Same folder as DataInteractionService's settings file, so CEF's cache lives beside
        /// shell.ini.
        /// </summary>
        private readonly string _cacheFolderPath = $"{Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)}\\POS Software\\Shell";

        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindow" /> class.
        /// MainWindow
        /// </summary>
        public MainWindow()
        {
            InteractionServices.BrandingHelper.ApplyBrand(this);
            const string brandName = "Solnelor";
            CefSharp.Wpf.CefSettings settings = new CefSharp.Wpf.CefSettings();
            settings.CachePath = this._cacheFolderPath;
            settings.UserAgent = $"Mozilla/5.0 (Windows NT 6.2; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/79.0.3945.130 Safari/537.36 Brand:{brandName}";

            // CEF can be initialized only once per process, so a later MainWindow skips this, and
            // its settings object, including cache path and user agent, has no effect.
            if (!Cef.IsInitialized)
            {
                Cef.Initialize(settings);
            }

            CefSharpSettings.ConcurrentTaskExecution = true;

            this.InitializeComponent();
            // If no URL is stored, or it is blank, the Address from the XAML stays in place.
            var url = DataInteractionService.GetValue(DataInteractionConstants.UrlToLoad);
            if (!string.IsNullOrWhiteSpace(url))
            {
                this.GeneralChromiumWebBrowser.Address = url;
            }

            // Set in the constructor so the browser has these settings before the window is shown.
            this.GeneralChromiumWebBrowser.BrowserSettings = new BrowserSettings
            {
                LocalStorage = CefState.Enabled,
                WebSecurity = CefState.Enabled,
            };
            this.GeneralChromiumWebBrowser.FrameLoadEnd += this.DocumentLoadCompleted;
            // The window's context menu starts hidden; Window_PreviewKeyDown toggles it.
            this.ContextMenu.Visibility = Visibility.Hidden;
            // Legacy binding lets page script reach the registered object as external without
            // first calling CefSharp.BindObjectAsync. The true argument registers it as
            // asynchronous, so its methods return promises in script.
            CefSharpSettings.LegacyJavascriptBindingEnabled = true;
            this.GeneralChromiumWebBrowser.JavascriptObjectRepository.Register(
                "external",
                new ChromeInteraction(this),
                true,
                CefSharp.BindingOptions.DefaultBinder);

            // Logs a Started event carrying the entry assembly's version.
            LoggerHandler.Logger.LoggerEvent(new Models.B2BShellEventModel
            {
                Event = Models.EventTypeCode.Started.ToString(),
                Version = Assembly.GetEntryAssembly().GetName().Version.ToString(),
            });

            LoggerHandler.Logger.CreateHealthCheckStatus(false);

            // Only saves of the Environment key rerun the update check, because the update path
            // includes that value; saves of other keys, such as the URL from Configuration, are
            // ignored here. The event is static, so this handler stays attached for the life of
            // the process.
            DataInteractionService.OnChange += (key, value) =>
            {
                if (key == DataInteractionConstants.Environment)
                {
                    this.RunAutoUpdateCheck();
                }
            };

            // Initial check at startup, using whatever values are already stored.
            this.RunAutoUpdateCheck();

            // actionToRun is a static delegate that RabbitService invokes for each consumed
            // message; each constructed MainWindow adds one more handler to it.
            RabbitService.actionToRun += this.InjectScriptAfterComundaResponse;

            // Replaces any handlers set in XAML; SetDownloadPath depends on the DownloadHandler
            // assigned here.
            this.GeneralChromiumWebBrowser.RequestHandler = new RequestHandlerService();
            this.GeneralChromiumWebBrowser.DisplayHandler = new DisplayHandlerService();
            this.GeneralChromiumWebBrowser.LifeSpanHandler = new LifeSpanHandlerService();
            this.GeneralChromiumWebBrowser.MenuHandler = new Services.MenuHandler();
            this.GeneralChromiumWebBrowser.DownloadHandler = new DownloadHandler();
        }

        public void SetDownloadPath(string path)
        {
            // Hard cast: this throws InvalidCastException if DownloadHandler has since been
            // replaced by another type.
            var handler = (DownloadHandler)this.GeneralChromiumWebBrowser.DownloadHandler;
            handler.DownloadPath = path;
        }

        /// <summary>
        /// RunAutoUpdateCheck
        /// </summary>
        private void RunAutoUpdateCheck()
        {
            // Invoke runs synchronously on the UI thread, because OnChange fires on whatever
            // thread called SaveValue.
            Application.Current.Dispatcher.Invoke(() =>
            {
                var pathToCheck = DataInteractionService.GetValue(DataInteractionConstants.UrlToCheckUpdate);
                // With no stored update URL, no check is started.
                if (!string.IsNullOrWhiteSpace(pathToCheck))
                {
                    // For a stored base X and environment E, the path is X/E/update-shell.xml; an
                    // empty environment gives X//update-shell.xml.
                    var path = $"{pathToCheck}/{DataInteractionService.GetValue(DataInteractionConstants.Environment)}" +
                        @"/update-shell.xml";
                    ValnoLia.AutoUpdater.AutoUpdaterShell.Start(path, null);
                }
            });
        }

        /// <summary>
        /// DocumentLoadCompleted
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void DocumentLoadCompleted(object sender, FrameLoadEndEventArgs e)
        {
        }

        /// <summary>
        /// InjectScriptAfterComundaResponse
        /// </summary>
        /// <param name="arg">arg</param>
        private void InjectScriptAfterComundaResponse(Models.ComundaMessage arg)
        {
            // Adds a document-level contextmenu listener that cancels the browser's own
            // right-click menu. It runs once per queue message and is not awaited; each run adds
            // another listener, with the same effect.
            this.GeneralChromiumWebBrowser.EvaluateScriptAsync(@"(function () {
		var blockContextMenu, myElement;
                    blockContextMenu = function (evt) {
                evt.preventDefault();
            };
                    myElement = document;
                    myElement.addEventListener('contextmenu', blockContextMenu); })();");
        }

        /// <summary>
        /// Configuration_Click
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void Configuration_Click(object sender, RoutedEventArgs e)
        {
            Configuration configuration = new Configuration();
            // Show is non-modal and returns at once, so the reference is set before the user can
            // press Save; until then SaveAndApply_Click would skip the reload.
            configuration.Show();
            configuration.SetMainWindow(this);
        }

        /// <summary>
        /// ClearCache_Click
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void ClearCache_Click(object sender, RoutedEventArgs e)
        {
            // An empty URL and an empty cookie name delete every cookie.
            this.GeneralChromiumWebBrowser.GetCookieManager().DeleteCookies("", "");
            // Clears local and session storage and deletes the 'pos' IndexedDB database for the
            // page currently loaded; about:blank and 1 are only the script URL and start line used
            // in error reports.
            this.GeneralChromiumWebBrowser.GetMainFrame().ExecuteJavaScriptAsync(
                $@" localStorage.clear(); sessionStorage.clear(); indexedDB.deleteDatabase('pos'); ", "about:blank", 1);
            // The reload is issued without waiting for the cookie deletion or the script to
            // finish.
            this.GeneralChromiumWebBrowser.Reload();
        }

        /// <summary>
        /// ReloadLink
        /// </summary>
        /// <param name="url">url</param>
        public void ReloadLink(string url)
        {
            this.GeneralChromiumWebBrowser.Address = url;
            // The handler does not use its sender or arguments, so null is passed.
            this.ClearCache_Click(null, null);
            this.GeneralChromiumWebBrowser.Load(url);
        }

        /// <summary>
        /// Exit_Click
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            // Only opens CloseWindow non-modally; this window is not closed here.
            CloseWindow window = new CloseWindow();
            window.Show();
        }

        /// <summary>
        /// Window_Closing
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Every close request is cancelled, so the window cannot be closed directly, and each
            // attempt opens another CloseWindow.
            e.Cancel = true;
            CloseWindow window = new CloseWindow();
            window.Show();
        }

        /// <summary>
        /// Window_PreviewKeyDown
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Toggles the context menu when Alt, C and W are all down. While Alt is held, WPF
            // reports the key as Key.System and puts the real key in SystemKey, so the
            // alternatives test e.Key, e.SystemKey and the live keyboard state to cover different
            // press orders.
            if ((Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt)) && e.Key == Key.C && Keyboard.IsKeyDown(Key.W) ||
                (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt)) && e.Key == Key.W && Keyboard.IsKeyDown(Key.C) ||
                (Keyboard.IsKeyDown(Key.C) && (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt) && Keyboard.IsKeyDown(Key.W) ||
                 Keyboard.IsKeyDown(Key.C) && (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt)) && Keyboard.IsKeyDown(Key.W)))
            {
                this.ContextMenu.Visibility = this.ContextMenu.Visibility == Visibility.Visible ?
                    Visibility.Hidden :
                    Visibility.Visible;
                // Returning here keeps an Alt chord from also reaching the DevTools check.
                return;
            }

            // Left Ctrl, D and T together, in any of the listed orders, open DevTools; right Ctrl
            // is not checked.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) && e.Key == Key.D && Keyboard.IsKeyDown(Key.T) ||
                Keyboard.IsKeyDown(Key.LeftCtrl) && e.Key == Key.T && Keyboard.IsKeyDown(Key.D) ||
                Keyboard.IsKeyDown(Key.D) && e.Key == Key.LeftCtrl && Keyboard.IsKeyDown(Key.T))
            {
                this.GeneralChromiumWebBrowser.ShowDevTools();
            }
        }
    }
}
