namespace FeaturesHandler.FileHandler {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class StringsFileHandler {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal StringsFileHandler() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceStore {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(StringLookup.alp(26222), typeof(StringsFileHandler).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string LocalizedTextOne {
            get {
                return ResourceStore.GetString(StringLookup.alp(26015), resourceCulture);
            }
        }
        
        internal static string LocalizedTextTwo {
            get {
                return ResourceStore.GetString(StringLookup.alp(26031), resourceCulture);
            }
        }
        
        internal static string LocalizedTextThree {
            get {
                return ResourceStore.GetString(StringLookup.alp(26068), resourceCulture);
            }
        }
        
        internal static string LocalizedTextFour {
            get {
                return ResourceStore.GetString(StringLookup.alp(26074), resourceCulture);
            }
        }
        
        internal static string LocalizedTextFive {
            get {
                return ResourceStore.GetString(StringLookup.alp(26088), resourceCulture);
            }
        }
    }
}
