namespace ValnoLia.Shell
{
    using System.Windows;

    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// OnStartup: starts the event logging before the main window logs its Started event
        /// </summary>
        /// <param name="e">e</param>
        protected override void OnStartup(StartupEventArgs e)
        {
            LoggerHandler.Logger.InitLogger();
            base.OnStartup(e);
        }
    }
}
