/*
 * Holds one eagerly created instance of T per type argument. Because T needs a public
 * parameterless constructor, other code can still create separate instances.
 */
using System.Diagnostics;

namespace Torritix.Connections.LicensingClient.Util
{
    /// <summary>
    /// Singleton pattern
    /// </summary>
    [DebuggerStepThrough]
    public class Singleton<T> where T : new()
    {
        private static T m_instance = new T();

        /// <summary>
        /// An explicit static constructor makes the instance be created on first access of a
        /// Singleton&lt;T&gt; member.
        /// </summary>
        static Singleton()
        {            
        }

        public static T GetInstance()
        {
            return Singleton<T>.m_instance;
        }

        public static T Instance
        {
            get
            {                
                return Singleton<T>.m_instance;
            }
        }

    }
}
