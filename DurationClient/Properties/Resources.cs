/*
 * Gives shared, lazily created access to a ResourceManager for the base name Resources in this
 * assembly, plus a settable static culture.
 */
namespace DurationClient.Properties {
    internal class Resources {
        private static global::System.Resources.ResourceManager _resMgr;
        
        private static global::System.Globalization.CultureInfo _resCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                // The manager is created on first access and cached in the static field, so later
                // calls return that same instance.
                if ((_resMgr == null)) {
                    _resMgr = new global::System.Resources.ResourceManager("Resources", typeof(Resources).Assembly);
                }
                return _resMgr;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                // Returns whatever was last assigned; nothing in this class reads it when it
                // creates the manager.
                return _resCulture;
            }
            set {
                _resCulture = value;
            }
        }
    }
}
