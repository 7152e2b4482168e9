/*
 * Defines an attached MenuHandler property so a MenuHandler can be set on an element from XAML.
 * Whenever the value changes on a ChromiumWebBrowser, the change callback copies it to the
 * browser's own MenuHandler. On any other element the value is only stored.
 */
namespace ValnoLia.Shell
{
    using ValnoLia.Shell.Services;
    using CefSharp.Wpf;
    using System.Windows;

    /// <summary>
    /// WebBrowserHelper
    /// </summary>
    public static class WebBrowserHelper
    {
        /// <summary>
        /// MenuHandlerProperty
        /// </summary>
        public static readonly DependencyProperty MenuHandlerProperty = DependencyProperty.RegisterAttached(
          "MenuHandler",
          typeof(MenuHandler),
          typeof(WebBrowserHelper),
          new PropertyMetadata(OnMenuHandlerChanged));

        /// <summary>
        /// GetMenuHandler
        /// </summary>
        /// <param name="dependencyObject">dependencyObject</param>
        /// <returns>object</returns>
        public static MenuHandler GetMenuHandler(DependencyObject dependencyObject)
        {
            return (MenuHandler)dependencyObject.GetValue(MenuHandlerProperty);
        }

        /// <summary>
        /// SetMenuHandler
        /// </summary>
        /// <param name="dependencyObject">dependencyObject</param>
        /// <param name="menuHandler">menuHandler</param>
        public static void SetMenuHandler(DependencyObject dependencyObject, MenuHandler menuHandler)
        {
            dependencyObject.SetValue(MenuHandlerProperty, menuHandler);
        }

        /// <summary>
        /// OnMenuHandlerChanged
        /// </summary>
        /// <param name="d">d</param>
        /// <param name="e">e</param>
        private static void OnMenuHandlerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Values set on elements that aren't a ChromiumWebBrowser are ignored by this
            // callback.
            if (!(d is ChromiumWebBrowser webBrowser))
            {
                return;
            }

            // Clearing the attached property yields null here, which removes the browser's menu
            // handler.
            webBrowser.MenuHandler = e.NewValue as MenuHandler;
        }
    }
}
