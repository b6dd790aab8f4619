// Stand-in for CodeImageViewer, the image viewer program that ships with the product and is not part
// of this project. The program starts it by name with an image file's path (and the UI culture name,
// which the stand-in ignores): it shows that image in a window until the window is closed, and exits
// with 1 when the file can't be read as an image.
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace CodeImageViewer
{
    /// <summary>
    /// The viewer's start.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Shows the image file of the first argument; 0 once its window is closed, 1 when it can't be read.
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            var image = new BitmapImage();
            try
            {
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.UriSource = new Uri(Path.GetFullPath(args[0]));
                image.EndInit();
            }
            catch (Exception exception) when (exception is IndexOutOfRangeException || exception is IOException
                || exception is NotSupportedException || exception is FormatException || exception is ArgumentException
                || exception is UnauthorizedAccessException)
            {
                return 1;
            }

            var window = new Window
            {
                Title = Path.GetFileName(args[0]),
                Content = new Image { Source = image, Stretch = System.Windows.Media.Stretch.Uniform },
                Width = 800,
                Height = 600,
            };
            return new Application().Run(window);
        }
    }
}
