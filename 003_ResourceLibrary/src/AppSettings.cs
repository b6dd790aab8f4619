/*
 * Exposes the program's per-user settings through one shared instance, Default, built on
 * ApplicationSettingsBase. Every property except ImageTemporalFilenameEnd reads and writes the
 * base class's string-keyed store under its own name. The key string must match the property name,
 * and the stored value's runtime type must match the cast in the getter. When no value has been
 * stored, the DefaultSettingValue text is converted to the property's type on first read.
 * ImageTemporalFilenameEnd and the other static fields live outside that store.
 */
using System;
using System.Configuration;

namespace ResourceLibrary
{
    public sealed class AppSettings : ApplicationSettingsBase
    {

        /// <summary>
        /// Built once when the type initializes and passed through SettingsBase.Synchronized so
        /// access to its values is synchronized across threads; the cast back works because the
        /// same instance is returned.
        /// </summary>
        static public AppSettings Default { get;} = ((AppSettings)(SettingsBase.Synchronized(new AppSettings())));

        /// <summary>
        /// Static, so every instance shares them and they are not part of the saved settings; they
        /// start at 0 on each run.
        /// </summary>
        public static double valueTop = 0;
        public static double valueLeft = 0;

        /// <summary>
        /// Backing field for ImageTemporalFilenameEnd; it starts at 0 in each process, not at the
        /// attribute's 1.
        /// </summary>
        public static int defaultTemporalCounterImageFileNameEnd = 0;

        /// <summary>
        /// User-scoped, so a changed value can be saved per user; with nothing stored the getter
        /// yields the default text Help.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Help")]
        public string HelpMenu
        {
            get
            {
                // The string key selects the setting, so a misspelled key compiles and only fails
                // when the indexer finds no property of that name.
                return ((string)(this["HelpMenu"]));
            }
            set
            {
                this["HelpMenu"] = value;
            }

        }
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("About")]
        public string HelpAboutMenu
        {
            get
            {
                return ((string)(this["HelpAboutMenu"]));
            }
            set
            {
                this["HelpAboutMenu"] = value;
            }
        }

        /// <summary>
        /// DebuggerNonUserCode makes the debugger step over these accessors.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastFlashFileDir
        {
            get
            {
                return ((string)(this["LastFlashFileDir"]));
            }
            set
            {
                this["LastFlashFileDir"] = value;
            }
        }
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AutomaticImageDownload
        {
            get
            {
                // Unboxes the stored object; the default text False becomes a bool when the
                // property loads, so the cast holds unless a non-bool is assigned through the
                // indexer.
                return ((bool)(this["AutomaticImageDownload"]));
            }
            set
            {
                this["AutomaticImageDownload"] = value;
            }
        }
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DeleteImageOnDownload
        {
            get
            {
                return ((bool)(this["DeleteImageOnDownload"]));
            }
            set
            {
                this["DeleteImageOnDownload"] = value;
            }
        }
        /// <summary>
        /// This getter and setter bypass the store and use the static field instead. As a result
        /// the default of 1 is never applied, the value starts at 0, every instance shares it, and
        /// Save does not persist it.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public int ImageTemporalFilenameEnd
        {
            get
            {
                return defaultTemporalCounterImageFileNameEnd;
            }
            set
            {
                defaultTemporalCounterImageFileNameEnd = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1")]
        public double ImagePropertiesLeft
        {
            get
            {
                // The default text -1 converts to the double -1.0 on first read; the same holds
                // for ImagePropertiesTop.
                return ((double)(this["ImagePropertiesLeft"]));
            }
            set
            {
                this["ImagePropertiesLeft"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1")]
        public double ImagePropertiesTop
        {
            get
            {
                return ((double)(this["ImagePropertiesTop"]));
            }
            set
            {
                this["ImagePropertiesTop"] = value;
            }
        }

        /// <summary>
        /// Holds an assembly display name as plain text; nothing here loads or checks it.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Mono.Cecil, Version=0.11.2.0, Culture=neutral, PublicKeyToken=50cebf1cceb9d05e")]
        public string MonoVersion
        {
            get
            {
                return ((string)(this["MonoVersion"]));
            }
            set
            {
                this["MonoVersion"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string UploadFileDirectory
        {
            get
            {
                return ((string)(this["UploadFileDirectory"]));
            }
            set
            {
                this["UploadFileDirectory"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string UploadImageDirectory
        {
            get
            {
                return ((string)(this["UploadImageDirectory"]));
            }
            set
            {
                this["UploadImageDirectory"] = value;
            }
        }

        /// <summary>
        /// Defaults to True, unlike the other flags here, which default to False.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool UploadShowAllFiles
        {
            get
            {
                return ((bool)(this["UploadShowAllFiles"]));
            }
            set
            {
                this["UploadShowAllFiles"] = value;
            }
        }


        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AUTest
        {
            get
            {
                return ((bool)(this["AUTest"]));
            }
            set
            {
                this["AUTest"] = value;
            }
        }

        /// <summary>
        /// The backslashes are escaped in the C# literal, so the default value is a path with
        /// single backslashes.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("C:\\Program Files (x86)\\CortexTools3\\Updates")]
        public string LocalUpdatesPath
        {
            get
            {
                return ((string)(this["LocalUpdatesPath"]));
            }
            set
            {
                this["LocalUpdatesPath"] = value;
            }
        }
    }
}
