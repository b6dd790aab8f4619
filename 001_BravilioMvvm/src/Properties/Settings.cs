/*
 * Exposes user-scoped application settings through one shared Settings instance. Each property
 * reads and writes the base class indexer under a key equal to its own name, and the attributes
 * supply the defaults used while no user value is stored. Changes stay in memory until Save on the
 * base class is called. Every value except ImageTemporalFilenameEnd is held as a string, so
 * callers must parse flags and coordinates themselves.
 */
namespace Bravilio.Mvvm.Properties {
    using Bravilio.Mvvm.Domain;
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.10.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Created once when the type is first used and wrapped by Synchronized, so concurrent
        /// reads and writes through Default are serialized instead of racing on the settings
        /// collection.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        /// <summary>
        /// All callers share this one instance, so a value set in one place is visible everywhere
        /// in the process even before it is saved.
        /// </summary>
        public static Settings Default {
            get {
                return Settings.defaultInstance;
            }
        }
        
        /// <summary>
        /// UserScopedSetting keeps a separate stored value per Windows user; the default is an
        /// empty string, so callers should check for empty before using it as a path.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastFlashFileDir {
            get {
                // The indexer key must match the property name exactly; a misspelt key makes the
                // base class throw because no such setting property exists.
                return ((string)(this["LastFlashFileDir"]));
            }
            set {
                this["LastFlashFileDir"] = value;
            }
        }
        
        /// <summary>
        /// A flag kept as the text True or False; callers must compare or parse the string, e.g.
        /// bool.Parse of the default "False" gives false.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public string AutomaticImageDownload {
            get {
                return ((string)(this["AutomaticImageDownload"]));
            }
            set {
                this["AutomaticImageDownload"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public string DeleteImageOnDownload {
            get {
                return ((string)(this["DeleteImageOnDownload"]));
            }
            set {
                this["DeleteImageOnDownload"] = value;
            }
        }
        
        /// <summary>
        /// The default "-1" is text; a caller needing a number must parse it, e.g. int.Parse turns
        /// the default into the integer -1.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1")]
        public string ImagePropertiesLeft {
            get {
                return ((string)(this["ImagePropertiesLeft"]));
            }
            set {
                this["ImagePropertiesLeft"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1")]
        public string ImagePropertiesTop {
            get {
                return ((string)(this["ImagePropertiesTop"]));
            }
            set {
                this["ImagePropertiesTop"] = value;
            }
        }
        
        /// <summary>
        /// The default is a full assembly display name (name, version, culture, public key token)
        /// held as a plain string.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Mono.Cecil, Version=0.11.2.0, Culture=neutral, PublicKeyToken=50cebf1cceb9d05e")]
        public string MonoVersion {
            get {
                return ((string)(this["MonoVersion"]));
            }
            set {
                this["MonoVersion"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string UploadFileDirectory {
            get {
                return ((string)(this["UploadFileDirectory"]));
            }
            set {
                this["UploadFileDirectory"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string UploadImageDirectory {
            get {
                return ((string)(this["UploadImageDirectory"]));
            }
            set {
                this["UploadImageDirectory"] = value;
            }
        }
        
        /// <summary>
        /// Unlike the other flags, this one defaults to True.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public string UploadShowAllFiles {
            get {
                return ((string)(this["UploadShowAllFiles"]));
            }
            set {
                this["UploadShowAllFiles"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public string AUITest {
            get {
                return ((string)(this["AUITest"]));
            }
            set {
                this["AUITest"] = value;
            }
        }
        
        /// <summary>
        /// The default is a fixed absolute path under the 32-bit Program Files folder; the doubled
        /// backslashes are C# escapes for single separators.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("C:\\Program Files (x86)\\CortexTools3\\Updates")]
        public string LocalUpdatesPath {
            get {
                return ((string)(this["LocalUpdatesPath"]));
            }
            set {
                this["LocalUpdatesPath"] = value;
            }
        }
        
        /// <summary>
        /// The only non-string setting: the default text "0" is converted to an int by the settings
        /// infrastructure, and the getter unboxes it with an int cast.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int ImageTemporalFilenameEnd {
            get {
                return ((int)(this["ImageTemporalFilenameEnd"]));
            }
            set {
                this["ImageTemporalFilenameEnd"] = value;
            }
        }
    }
}
