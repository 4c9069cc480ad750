namespace SCardSniffer2.Properties {
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("SCardSniffer2.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static System.Drawing.Bitmap start {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("start"); }
        }
        
        internal static System.Drawing.Bitmap clear {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("clear"); }
        }
        
        internal static System.Drawing.Bitmap pause {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("pause"); }
        }
        
        internal static System.Drawing.Bitmap stop {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("stop"); }
        }
        
        internal static System.Drawing.Bitmap loading_buffering {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("loading_buffering"); }
        }
    }
}
