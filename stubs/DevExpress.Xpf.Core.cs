// Stand-in for the DevExpress WPF controls (DevExpress.Xpf.Core), which no registry here serves:
// only the members that src/ uses, each built on the matching WPF control.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/core", "DevExpress.Xpf.Core")]

namespace DevExpress.Xpf.Core
{
    public class ThemedWindow : Window
    {
    }

    public class SimpleButton : Button
    {
    }

    public static class DXMessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return MessageBox.Show(messageBoxText);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return MessageBox.Show(messageBoxText, caption, button, icon);
        }
    }

    /// <summary>
    /// {dx:DXImage Image=...}: the art isn't here, so every image is a plain grey 32x32 square.
    /// </summary>
    public class DXImageExtension : MarkupExtension
    {
        public string Image { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            int[] pixels = Enumerable.Repeat(unchecked((int)0xFFC0C0C0), 32 * 32).ToArray();
            return BitmapSource.Create(32, 32, 96, 96, PixelFormats.Bgra32, null, pixels, 32 * 4);
        }
    }
}
