namespace Bravilio.Mvvm.ViewModel
{
    /// <summary>
    /// The toolbar icons of the main window, each in its active and its default (inactive) form.
    /// The images are blank placeholders in the program's Images folder.
    /// </summary>
    public static class ImagePathContainer
    {
        public const string ReaderIconPathActive = "pack://application:,,,/Images/Reader_Active.png";
        public const string ReaderIconPathDefault = "pack://application:,,,/Images/Reader_Default.png";
        public const string ImageIconPathActive = "pack://application:,,,/Images/Image_Active.png";
        public const string ImageIconPathDefault = "pack://application:,,,/Images/Image_Default.png";
        public const string EditImageIconPathActive = "pack://application:,,,/Images/EditImage_Active.png";
        public const string EditImageIconPathDefault = "pack://application:,,,/Images/EditImage_Default.png";
        public const string ExplorerIconPathActive = "pack://application:,,,/Images/Explorer_Active.png";
        public const string ExplorerIconPathDefault = "pack://application:,,,/Images/Explorer_Default.png";
        public const string AdvancedIconPathActive = "pack://application:,,,/Images/Advanced_Active.png";
        public const string AdvancedIconPathDefault = "pack://application:,,,/Images/Advanced_Default.png";
        public const string SingleIconPathActive = "pack://application:,,,/Images/Single_Active.png";
        public const string SingleIconPathDefault = "pack://application:,,,/Images/Single_Default.png";
        public const string MultipleIconPathActive = "pack://application:,,,/Images/Multiple_Active.png";
        public const string MultipleIconPathDefault = "pack://application:,,,/Images/Multiple_Default.png";
        public const string KeyboardIconPathActive = "pack://application:,,,/Images/Keyboard_Active.png";
        public const string KeyboardIconPathDefault = "pack://application:,,,/Images/Keyboard_Default.png";
        /// <summary>
        /// Each name follows its file name with an Active or Default suffix, and each icon has both
        /// forms. Keep both members of a pair in step when renaming an image.
        /// </summary>
        public const string HIDIconPathActive = "pack://application:,,,/Images/HID_Active.png";
        public const string HIDIconPathDefault = "pack://application:,,,/Images/HID_Default.png";
    }
}
