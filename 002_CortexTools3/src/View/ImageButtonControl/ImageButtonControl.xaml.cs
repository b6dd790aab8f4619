/*
 * Extends the WPF Button with two dependency properties, a caption string and an ImageSource. The
 * CLR properties only wrap GetValue and SetValue, so values set from XAML, styles, bindings or
 * code all pass through the dependency property system.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CortexTools3.View.ImageButtonControl
{
    public class ImageButtonControl : System.Windows.Controls.Button
    {
        /// <summary>
        /// Registered as ButtonContent and ButtonImageSource, matching the wrapper names. No
        /// metadata is given, so both start as null.
        /// </summary>
        public static readonly DependencyProperty ImageButtonContentProperty =
           DependencyProperty.Register("ButtonContent", typeof(string), typeof(ImageButtonControl));
        public static readonly DependencyProperty ImageButtonSourceProperty =
           DependencyProperty.Register("ButtonImageSource", typeof(ImageSource), typeof(ImageButtonControl));

        public string ButtonContent
        {
            get { return (string)GetValue(ImageButtonContentProperty); }
            set { SetValue(ImageButtonContentProperty, value); }
        }
        public ImageButtonControl()
        {
            InitializeComponent();
        }
        public ImageSource ButtonImageSource
        {
            get { return (ImageSource)GetValue(ImageButtonSourceProperty); }
            set { SetValue(ImageButtonSourceProperty, value); }
        }
        private void InitializeComponent()
        {
        }
    }
}
