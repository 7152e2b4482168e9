/*
 * Sets a window's title to a fixed product name and its icon to an image decoded from an
 * application resource stream.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace ValnoLia.Shell.InteractionServices
{
    public class BrandingHelper
    {
        public static void ApplyBrand(Window w) 
        {
            w.Title = "solneLor POS";
            w.Icon = BitmapFrame.Create(Application.GetResourceStream(new Uri("solnelor.ico", UriKind.RelativeOrAbsolute)).Stream);
        }
    }
}
