// Stand-in for the single-instance library (SingleInstanceCore), which is not available as a package.
// A named mutex tells the first instance of the program from a second one.
using System.Threading;

namespace SingleInstanceCore
{
    /// <summary>
    /// An application that runs as a single instance.
    /// </summary>
    public interface ISingleInstance
    {
        /// <summary>
        /// Called when a second instance was started with these arguments.
        /// </summary>
        void OnInstanceInvoked(string[] args);
    }

    /// <summary>
    /// Holds the named mutex of the first instance.
    /// </summary>
    public static class SingleInstance
    {
        private static Mutex mutex;

        /// <summary>
        /// True for the first instance that asks with this id, false while another one holds it.
        /// </summary>
        public static bool InitializeAsFirstInstance<T>(this T instance, string uniqueName) where T : ISingleInstance
        {
            var candidate = new Mutex(true, uniqueName, out bool createdNew);
            if (!createdNew)
            {
                candidate.Dispose();
                return false;
            }

            mutex = candidate;
            return true;
        }

        /// <summary>
        /// Releases the mutex so that a new instance can start.
        /// </summary>
        public static void Cleanup()
        {
            if (mutex != null)
            {
                mutex.ReleaseMutex();
                mutex.Dispose();
                mutex = null;
            }
        }
    }
}
