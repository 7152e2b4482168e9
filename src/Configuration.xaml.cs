namespace ValnoLia.Shell
{
    using ValnoLia.Shell.Constants;
    using ValnoLia.Shell.Services;
    using System.Reflection;
    using System.Windows;

    /// <summary>
    /// Configuration.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class Configuration : Window
    {
        private MainWindow _mainWindow;

        /// <summary>
        /// Initializes a new instance of the <see cref="Configuration"/> class.
        /// Configuration
        /// </summary>
        public Configuration()
        {
            this.InitializeComponent();
            // The version shown belongs to the entry assembly, which is the running executable.
            var assembly = Assembly.GetEntryAssembly();

            // get version of shell it self
            this.LabelVersion.Content = $"{assembly.GetName().Version}";

            // A blank stored value leaves the text box with whatever text the XAML gives it.
            var url = DataInteractionService.GetValue(DataInteractionConstants.UrlToLoad);
            if (!string.IsNullOrWhiteSpace(url))
            {
                this.UrlToLoad.Text = url;
            }
        }

        /// <summary>
        /// Cancel_Click
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// SaveAndApply_Click
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void SaveAndApply_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is saved for blank input. The browser is redirected only after the save
            // succeeds and a main window has been attached. The dialog closes in every case.
            if (!string.IsNullOrWhiteSpace(this.UrlToLoad.Text) &&
                DataInteractionService.SaveValue(DataInteractionConstants.UrlToLoad, this.UrlToLoad.Text) &&
                this._mainWindow != null)
            {
                this._mainWindow.GeneralChromiumWebBrowser.Address = this.UrlToLoad.Text;
                this._mainWindow.ReloadLink(this.UrlToLoad.Text);
            }

            this.Close();
        }

        /// <summary>
        /// SetMainWindow
        /// </summary>
        /// <param name="mainWindow">mainWindow</param>
        internal void SetMainWindow(MainWindow mainWindow)
        {
            this._mainWindow = mainWindow;
        }
    }
}
