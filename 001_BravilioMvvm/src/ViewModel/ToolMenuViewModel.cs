namespace Bravilio.Mvvm.ViewModel
{
    using System;
    using System.Collections.Generic;
    using Bravilio.Mvvm.Domain;
    using Microsoft.Win32;
    using ResourceLibrary.Brand.Properties;

    /// <summary>
    /// An entry of the tool menu.
    /// </summary>
    public class ToolMenuItem
    {
        /// <summary>
        /// What a tool menu entry does: show one of the views, or a help action.
        /// </summary>
        public enum MenuAction
        {
            ViewReader,
            ViewMultiReader,
            ViewAdvanced,
            ViewExplorer,
            ViewImage,
            HelpFWUpdate
        }
    }

    /// <summary>
    /// The views the main window shows; the multi-reader view is the reader view with several
    /// readers at once.
    /// </summary>
    [Flags]
    public enum Views
    {
        None = 0,
        ViewReader = 1,
        ViewMultiReader = 2,
        ViewAdvanced = 4,
        ViewExplorer = 8,
        ViewImage = 16
    }

    /// <summary>
    /// The checkable tool menu options whose state is kept from one run to the next.
    /// </summary>
    public enum MenuRestoreStngs
    {
        OptAutoHIDVendorMenu
    }

    /// <summary>
    /// State of the tool menu: the view shown, the options and enabled entries, and the history of
    /// terminal commands. The view and the options are saved in the registry and restored at start.
    /// </summary>
    public class ToolMenuViewModel : ViewModelBase<ToolMenuViewModel>
    {
        private const string SettingSubKey = "ToolMenu";
        private const string ViewsValueName = "ViewsVisible";

        private readonly Dictionary<MenuRestoreStngs, bool> checkedItems = new Dictionary<MenuRestoreStngs, bool>();
        private Views viewsVisible = Views.ViewReader;

        /// <summary>
        /// The terminal commands sent last, newest first.
        /// </summary>
        internal MostRecentlyUsed _mruTerminalCommand = new MostRecentlyUsed(MRUType.MRUTerminalCommands);

        public ToolMenuViewModel(CodeDeviceViewModel codeDeviceViewModel, IDLGService dlgService)
        {
            this.RestoreViewStngs();
        }

        /// <summary>
        /// Gets the views shown now.
        /// </summary>
        public Views ViewsVisible
        {
            get
            {
                return this.viewsVisible;
            }

            private set
            {
                if (value != this.viewsVisible)
                {
                    this.viewsVisible = value;
                    this.OnPropertyChanged("ViewsVisible");
                }
            }
        }

        /// <summary>
        /// Follows a change of view: the multi-reader view is the reader view with its flag added.
        /// </summary>
        public void ViewBasedMenuChanges(ToolMenuItem.MenuAction menuAction)
        {
            switch (menuAction)
            {
                case ToolMenuItem.MenuAction.ViewReader:
                    this.ViewsVisible = Views.ViewReader;
                    break;
                case ToolMenuItem.MenuAction.ViewMultiReader:
                    this.ViewsVisible = Views.ViewReader | Views.ViewMultiReader;
                    break;
                case ToolMenuItem.MenuAction.ViewAdvanced:
                    this.ViewsVisible = Views.ViewAdvanced;
                    break;
                case ToolMenuItem.MenuAction.ViewExplorer:
                    this.ViewsVisible = Views.ViewExplorer;
                    break;
                case ToolMenuItem.MenuAction.ViewImage:
                    this.ViewsVisible = Views.ViewImage;
                    break;
            }
        }

        /// <summary>
        /// Enables or disables a menu entry. The tool menu shows no entry that can be disabled, so it
        /// changes nothing.
        /// </summary>
        public void EnableDisableMenuItem(ToolMenuItem.MenuAction menuAction, bool enable)
        {
        }

        /// <summary>
        /// Whether an option is checked; an option never set is not.
        /// </summary>
        public bool IsMenuItemChecked(MenuRestoreStngs option)
        {
            return this.checkedItems.TryGetValue(option, out bool isChecked) && isChecked;
        }

        /// <summary>
        /// Saves the view shown and the options, so the next start restores them.
        /// </summary>
        public void SaveTabViewStngs()
        {
            try
            {
                RegistryKey key = Registry.CurrentUser.CreateSubKey(Resources.BaseRegistryPath + "\\" + SettingSubKey);
                key.SetValue(ViewsValueName, (int)this.ViewsVisible, RegistryValueKind.DWord);
                foreach (MenuRestoreStngs option in Enum.GetValues(typeof(MenuRestoreStngs)))
                {
                    key.SetValue(option.ToString(), this.IsMenuItemChecked(option) ? 1 : 0, RegistryValueKind.DWord);
                }

                key.Close();
            }
            catch (Exception)
            {
                // Without a registry the settings last for this run only.
            }
        }

        /// <summary>
        /// Keeps the view and the options: saves them when they differ from the saved ones.
        /// </summary>
        public void CheckAndRetainViewStngs()
        {
            var savedOptions = new Dictionary<MenuRestoreStngs, bool>();
            bool differs = ReadViewStngs(savedOptions) != this.ViewsVisible;
            foreach (MenuRestoreStngs option in Enum.GetValues(typeof(MenuRestoreStngs)))
            {
                differs |= (savedOptions.TryGetValue(option, out bool saved) && saved) != this.IsMenuItemChecked(option);
            }

            if (differs)
            {
                this.SaveTabViewStngs();
            }
        }

        private void RestoreViewStngs()
        {
            this.viewsVisible = ReadViewStngs(this.checkedItems);
        }

        /// <summary>
        /// Reads the saved options into the dictionary and returns the saved view; without saved
        /// settings the options stay as they are and the view is the reader view.
        /// </summary>
        private static Views ReadViewStngs(Dictionary<MenuRestoreStngs, bool> options)
        {
            try
            {
                RegistryKey key = Registry.CurrentUser.OpenSubKey(Resources.BaseRegistryPath + "\\" + SettingSubKey);
                if (key == null)
                {
                    return Views.ViewReader;
                }

                var views = (Views)(int)key.GetValue(ViewsValueName, (int)Views.ViewReader);
                foreach (MenuRestoreStngs option in Enum.GetValues(typeof(MenuRestoreStngs)))
                {
                    options[option] = (int)key.GetValue(option.ToString(), 0) != 0;
                }

                key.Close();
                return views;
            }
            catch (Exception)
            {
                // Without a registry the defaults stay.
                return Views.ViewReader;
            }
        }
    }
}
