/*
 * Shared, thread-safe registry of ReaderDevice objects, keyed by string.
 */
using Bravilio.Mvvm.Domain;
using System.Collections.Concurrent;

namespace Bravilio.Mvvm.Model {
    internal static class FakeCodeDeviceCommObj {
        internal static ConcurrentDictionary<string, ReaderDevice> DevicesList = new ConcurrentDictionary<string, ReaderDevice>();
        /// <summary>
        /// Read once at type initialization from the still-empty dictionary, so it starts at 0.
        /// </summary>
        internal static int FakeCount = DevicesList.Count;
    }
}
