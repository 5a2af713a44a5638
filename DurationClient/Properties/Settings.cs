/*
 * Exposes one shared Settings instance, created on first use under a lock.
 */
namespace DurationClient.Properties {
    
    public class Settings : System.Configuration.ApplicationSettingsBase {
        
        private static object m_SyncObject = new object();
        
        private static Settings m_Value;
        
        public static Settings Value {
            get {
                // The unlocked check avoids taking the lock once the instance exists; the recheck
                // inside stops two racing threads from both creating one, and finally releases the
                // lock if the constructor throws.
                if ((m_Value == null)) {
                    System.Threading.Monitor.Enter(m_SyncObject);
                    try {
                        if ((m_Value == null)) {
                            m_Value = new Settings();
                        }
                    }
                    finally {
                        System.Threading.Monitor.Exit(m_SyncObject);
                    }
                }
                return m_Value;
            }
        }
    }
}
