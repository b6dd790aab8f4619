namespace ResourceLibrary.LocalResources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class DLDefinedFieldsRes {
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal DLDefinedFieldsRes() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ResourceLibrary.LocalResources.DLDefinedFieldsRes", typeof(DLDefinedFieldsRes).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string DLDefinedField000 {
            get {
                return ResourceManager.GetString("DLDefinedField000", resourceCulture);
            }
        }
        
        public static string DLDefinedField001 {
            get {
                return ResourceManager.GetString("DLDefinedField001", resourceCulture);
            }
        }
        
        public static string DLDefinedField002 {
            get {
                return ResourceManager.GetString("DLDefinedField002", resourceCulture);
            }
        }
        
        public static string DLDefinedField003 {
            get {
                return ResourceManager.GetString("DLDefinedField003", resourceCulture);
            }
        }
        
        public static string DLDefinedField004 {
            get {
                return ResourceManager.GetString("DLDefinedField004", resourceCulture);
            }
        }
        
        public static string DLDefinedField005 {
            get {
                return ResourceManager.GetString("DLDefinedField005", resourceCulture);
            }
        }
        
        public static string DLDefinedField006 {
            get {
                return ResourceManager.GetString("DLDefinedField006", resourceCulture);
            }
        }
        
        public static string DLDefinedField007 {
            get {
                return ResourceManager.GetString("DLDefinedField007", resourceCulture);
            }
        }
        
        public static string DLDefinedField030 {
            get {
                return ResourceManager.GetString("DLDefinedField030", resourceCulture);
            }
        }
        
        public static string DLDefinedField031 {
            get {
                return ResourceManager.GetString("DLDefinedField031", resourceCulture);
            }
        }
        
        public static string DLDefinedField032 {
            get {
                return ResourceManager.GetString("DLDefinedField032", resourceCulture);
            }
        }
        
        public static string DLDefinedField033 {
            get {
                return ResourceManager.GetString("DLDefinedField033", resourceCulture);
            }
        }
        
        public static string DLDefinedField034 {
            get {
                return ResourceManager.GetString("DLDefinedField034", resourceCulture);
            }
        }
        
        public static string DLDefinedField035 {
            get {
                return ResourceManager.GetString("DLDefinedField035", resourceCulture);
            }
        }
        
        public static string DLDefinedField036 {
            get {
                return ResourceManager.GetString("DLDefinedField036", resourceCulture);
            }
        }
        
        public static string DLDefinedField037 {
            get {
                return ResourceManager.GetString("DLDefinedField037", resourceCulture);
            }
        }
        
        public static string DLDefinedField038 {
            get {
                return ResourceManager.GetString("DLDefinedField038", resourceCulture);
            }
        }
        
        public static string DLDefinedField039 {
            get {
                return ResourceManager.GetString("DLDefinedField039", resourceCulture);
            }
        }
        
        public static string DLDefinedField040 {
            get {
                return ResourceManager.GetString("DLDefinedField040", resourceCulture);
            }
        }
        
        public static string DLDefinedField041 {
            get {
                return ResourceManager.GetString("DLDefinedField041", resourceCulture);
            }
        }
        
        public static string DLDefinedField042 {
            get {
                return ResourceManager.GetString("DLDefinedField042", resourceCulture);
            }
        }
        
        public static string DLDefinedField060 {
            get {
                return ResourceManager.GetString("DLDefinedField060", resourceCulture);
            }
        }
        
        public static string DLDefinedField061 {
            get {
                return ResourceManager.GetString("DLDefinedField061", resourceCulture);
            }
        }
        
        public static string DLDefinedField062 {
            get {
                return ResourceManager.GetString("DLDefinedField062", resourceCulture);
            }
        }
        
        public static string DLDefinedField063 {
            get {
                return ResourceManager.GetString("DLDefinedField063", resourceCulture);
            }
        }
        
        public static string DLDefinedField064 {
            get {
                return ResourceManager.GetString("DLDefinedField064", resourceCulture);
            }
        }
        
        public static string DLDefinedField065 {
            get {
                return ResourceManager.GetString("DLDefinedField065", resourceCulture);
            }
        }
        
        public static string DLDefinedField066 {
            get {
                return ResourceManager.GetString("DLDefinedField066", resourceCulture);
            }
        }
        
        public static string DLDefinedField067 {
            get {
                return ResourceManager.GetString("DLDefinedField067", resourceCulture);
            }
        }
        
        public static string DLDefinedField068 {
            get {
                return ResourceManager.GetString("DLDefinedField068", resourceCulture);
            }
        }
        
        public static string DLDefinedField069 {
            get {
                return ResourceManager.GetString("DLDefinedField069", resourceCulture);
            }
        }
        
        public static string DLDefinedField070 {
            get {
                return ResourceManager.GetString("DLDefinedField070", resourceCulture);
            }
        }
        
        public static string DLDefinedField071 {
            get {
                return ResourceManager.GetString("DLDefinedField071", resourceCulture);
            }
        }
        
        public static string DLDefinedField072 {
            get {
                return ResourceManager.GetString("DLDefinedField072", resourceCulture);
            }
        }
        
        public static string DLDefinedField073 {
            get {
                return ResourceManager.GetString("DLDefinedField073", resourceCulture);
            }
        }
        
        public static string DLDefinedField074 {
            get {
                return ResourceManager.GetString("DLDefinedField074", resourceCulture);
            }
        }
        
        public static string DLDefinedField075 {
            get {
                return ResourceManager.GetString("DLDefinedField075", resourceCulture);
            }
        }
        
        public static string DLDefinedField076 {
            get {
                return ResourceManager.GetString("DLDefinedField076", resourceCulture);
            }
        }
        
        public static string DLDefinedField077 {
            get {
                return ResourceManager.GetString("DLDefinedField077", resourceCulture);
            }
        }
        
        public static string DLDefinedField078 {
            get {
                return ResourceManager.GetString("DLDefinedField078", resourceCulture);
            }
        }
        
        public static string DLDefinedField079 {
            get {
                return ResourceManager.GetString("DLDefinedField079", resourceCulture);
            }
        }
        
        public static string DLDefinedField080 {
            get {
                return ResourceManager.GetString("DLDefinedField080", resourceCulture);
            }
        }
        
        public static string DLDefinedField081 {
            get {
                return ResourceManager.GetString("DLDefinedField081", resourceCulture);
            }
        }
        
        public static string DLDefinedField082 {
            get {
                return ResourceManager.GetString("DLDefinedField082", resourceCulture);
            }
        }
        
        public static string DLDefinedField083 {
            get {
                return ResourceManager.GetString("DLDefinedField083", resourceCulture);
            }
        }
        
        public static string DLDefinedField084 {
            get {
                return ResourceManager.GetString("DLDefinedField084", resourceCulture);
            }
        }
        
        public static string DLDefinedField085 {
            get {
                return ResourceManager.GetString("DLDefinedField085", resourceCulture);
            }
        }
        
        public static string DLDefinedField086 {
            get {
                return ResourceManager.GetString("DLDefinedField086", resourceCulture);
            }
        }
        
        public static string DLDefinedField087 {
            get {
                return ResourceManager.GetString("DLDefinedField087", resourceCulture);
            }
        }
        
        public static string DLDefinedField088 {
            get {
                return ResourceManager.GetString("DLDefinedField088", resourceCulture);
            }
        }
        
        public static string DLDefinedField089 {
            get {
                return ResourceManager.GetString("DLDefinedField089", resourceCulture);
            }
        }
        
        public static string DLDefinedField090 {
            get {
                return ResourceManager.GetString("DLDefinedField090", resourceCulture);
            }
        }
        
        public static string DLDefinedField091 {
            get {
                return ResourceManager.GetString("DLDefinedField091", resourceCulture);
            }
        }
        
        public static string DLDefinedField092 {
            get {
                return ResourceManager.GetString("DLDefinedField092", resourceCulture);
            }
        }
        
        public static string DLDefinedField093 {
            get {
                return ResourceManager.GetString("DLDefinedField093", resourceCulture);
            }
        }
        
        public static string DLDefinedField094 {
            get {
                return ResourceManager.GetString("DLDefinedField094", resourceCulture);
            }
        }
        
        public static string DLDefinedField095 {
            get {
                return ResourceManager.GetString("DLDefinedField095", resourceCulture);
            }
        }
        
        public static string DLDefinedField096 {
            get {
                return ResourceManager.GetString("DLDefinedField096", resourceCulture);
            }
        }
        
        public static string DLDefinedField097 {
            get {
                return ResourceManager.GetString("DLDefinedField097", resourceCulture);
            }
        }
        
        public static string DLDefinedField098 {
            get {
                return ResourceManager.GetString("DLDefinedField098", resourceCulture);
            }
        }
        
        public static string DLDefinedField099 {
            get {
                return ResourceManager.GetString("DLDefinedField099", resourceCulture);
            }
        }
        
        public static string DLDefinedField100 {
            get {
                return ResourceManager.GetString("DLDefinedField100", resourceCulture);
            }
        }
        
        public static string DLDefinedField101 {
            get {
                return ResourceManager.GetString("DLDefinedField101", resourceCulture);
            }
        }
        
        public static string DLDefinedField102 {
            get {
                return ResourceManager.GetString("DLDefinedField102", resourceCulture);
            }
        }
        
        public static string DLDefinedField103 {
            get {
                return ResourceManager.GetString("DLDefinedField103", resourceCulture);
            }
        }
        
        public static string DLDefinedField104 {
            get {
                return ResourceManager.GetString("DLDefinedField104", resourceCulture);
            }
        }
        
        public static string DLDefinedField105 {
            get {
                return ResourceManager.GetString("DLDefinedField105", resourceCulture);
            }
        }
        
        public static string DLDefinedField106 {
            get {
                return ResourceManager.GetString("DLDefinedField106", resourceCulture);
            }
        }
        
        public static string DLDefinedField107 {
            get {
                return ResourceManager.GetString("DLDefinedField107", resourceCulture);
            }
        }
        
        public static string DLDefinedField108 {
            get {
                return ResourceManager.GetString("DLDefinedField108", resourceCulture);
            }
        }
        
        public static string DLDefinedField109 {
            get {
                return ResourceManager.GetString("DLDefinedField109", resourceCulture);
            }
        }
        
        public static string DLDefinedField110 {
            get {
                return ResourceManager.GetString("DLDefinedField110", resourceCulture);
            }
        }
        
        public static string DLDefinedField111 {
            get {
                return ResourceManager.GetString("DLDefinedField111", resourceCulture);
            }
        }
        
        public static string DLDefinedField112 {
            get {
                return ResourceManager.GetString("DLDefinedField112", resourceCulture);
            }
        }
        
        public static string DLDefinedField113 {
            get {
                return ResourceManager.GetString("DLDefinedField113", resourceCulture);
            }
        }
        
        public static string DLDefinedField114 {
            get {
                return ResourceManager.GetString("DLDefinedField114", resourceCulture);
            }
        }
        
        public static string DLDefinedField115 {
            get {
                return ResourceManager.GetString("DLDefinedField115", resourceCulture);
            }
        }
        
        public static string DLDefinedField116 {
            get {
                return ResourceManager.GetString("DLDefinedField116", resourceCulture);
            }
        }
        
        public static string DLDefinedField117 {
            get {
                return ResourceManager.GetString("DLDefinedField117", resourceCulture);
            }
        }
        
        public static string DLDefinedField118 {
            get {
                return ResourceManager.GetString("DLDefinedField118", resourceCulture);
            }
        }
        
        public static string DLDefinedField119 {
            get {
                return ResourceManager.GetString("DLDefinedField119", resourceCulture);
            }
        }
        
        public static string DLDefinedField120 {
            get {
                return ResourceManager.GetString("DLDefinedField120", resourceCulture);
            }
        }
        
        public static string DLDefinedField121 {
            get {
                return ResourceManager.GetString("DLDefinedField121", resourceCulture);
            }
        }
        
        public static string DLDefinedField122 {
            get {
                return ResourceManager.GetString("DLDefinedField122", resourceCulture);
            }
        }
        
        public static string DLDefinedField123 {
            get {
                return ResourceManager.GetString("DLDefinedField123", resourceCulture);
            }
        }
        
        public static string DLDefinedField150 {
            get {
                return ResourceManager.GetString("DLDefinedField150", resourceCulture);
            }
        }
        
        public static string DLDefinedField151 {
            get {
                return ResourceManager.GetString("DLDefinedField151", resourceCulture);
            }
        }
        
        public static string DLDefinedField152 {
            get {
                return ResourceManager.GetString("DLDefinedField152", resourceCulture);
            }
        }
        
        public static string DLDefinedField153 {
            get {
                return ResourceManager.GetString("DLDefinedField153", resourceCulture);
            }
        }
        
        public static string DLDefinedField154 {
            get {
                return ResourceManager.GetString("DLDefinedField154", resourceCulture);
            }
        }
        
        public static string DLDefinedField155 {
            get {
                return ResourceManager.GetString("DLDefinedField155", resourceCulture);
            }
        }
        
        public static string DLDefinedField156 {
            get {
                return ResourceManager.GetString("DLDefinedField156", resourceCulture);
            }
        }
        
        public static string DLDefinedField157 {
            get {
                return ResourceManager.GetString("DLDefinedField157", resourceCulture);
            }
        }
        
        public static string DLDefinedField158 {
            get {
                return ResourceManager.GetString("DLDefinedField158", resourceCulture);
            }
        }
        
        public static string DLDefinedField159 {
            get {
                return ResourceManager.GetString("DLDefinedField159", resourceCulture);
            }
        }
        
        public static string DLDefinedField160 {
            get {
                return ResourceManager.GetString("DLDefinedField160", resourceCulture);
            }
        }
        
        public static string DLDefinedField161 {
            get {
                return ResourceManager.GetString("DLDefinedField161", resourceCulture);
            }
        }
        
        public static string DLDefinedField162 {
            get {
                return ResourceManager.GetString("DLDefinedField162", resourceCulture);
            }
        }
        
        public static string DLDefinedField163 {
            get {
                return ResourceManager.GetString("DLDefinedField163", resourceCulture);
            }
        }
        
        public static string DLDefinedField164 {
            get {
                return ResourceManager.GetString("DLDefinedField164", resourceCulture);
            }
        }
        
        public static string DLDefinedField165 {
            get {
                return ResourceManager.GetString("DLDefinedField165", resourceCulture);
            }
        }
        
        public static string DLDefinedField166 {
            get {
                return ResourceManager.GetString("DLDefinedField166", resourceCulture);
            }
        }
        
        public static string DLDefinedField167 {
            get {
                return ResourceManager.GetString("DLDefinedField167", resourceCulture);
            }
        }
        
        public static string DLDefinedField168 {
            get {
                return ResourceManager.GetString("DLDefinedField168", resourceCulture);
            }
        }
        
        public static string DLDefinedField169 {
            get {
                return ResourceManager.GetString("DLDefinedField169", resourceCulture);
            }
        }
        
        public static string DLDefinedField170 {
            get {
                return ResourceManager.GetString("DLDefinedField170", resourceCulture);
            }
        }
        
        public static string DLDefinedField171 {
            get {
                return ResourceManager.GetString("DLDefinedField171", resourceCulture);
            }
        }
        
        public static string DLDefinedField172 {
            get {
                return ResourceManager.GetString("DLDefinedField172", resourceCulture);
            }
        }
        
        public static string DLDefinedField173 {
            get {
                return ResourceManager.GetString("DLDefinedField173", resourceCulture);
            }
        }
        
        public static string DLDefinedField174 {
            get {
                return ResourceManager.GetString("DLDefinedField174", resourceCulture);
            }
        }
        
        public static string DLDefinedField175 {
            get {
                return ResourceManager.GetString("DLDefinedField175", resourceCulture);
            }
        }
        
        public static string DLDefinedField176 {
            get {
                return ResourceManager.GetString("DLDefinedField176", resourceCulture);
            }
        }
        
        public static string DLDefinedField177 {
            get {
                return ResourceManager.GetString("DLDefinedField177", resourceCulture);
            }
        }
        
        public static string DLDefinedField178 {
            get {
                return ResourceManager.GetString("DLDefinedField178", resourceCulture);
            }
        }
    }
}
