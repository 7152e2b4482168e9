namespace ValnoLia.Shell
{
    using System;
    using System.Windows;

    /// <summary>
    /// Interaction logic for CloseWindow.xaml
    /// </summary>
    public partial class CloseWindow : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CloseWindow"/> class.
        /// </summary>
        public CloseWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Exit_Click: ends the shell without passing MainWindow.Window_Closing, which cancels every close
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            Environment.Exit(0);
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
    }
}
