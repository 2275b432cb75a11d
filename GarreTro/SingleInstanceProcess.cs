using System;
using System.Threading;

namespace GarreTro {
    /// <summary>
    /// Holds a named mutex for the life of the object: the first process to create it is the first
    /// instance; later ones find it already there.
    /// </summary>
    public class SingleInstanceProcess : IDisposable {
        public bool IsFirstInstance { get; }

        public SingleInstanceProcess(string mutexName, bool initiallyOwned) {
            m_mutex = new Mutex(initiallyOwned, mutexName, out bool createdNew);
            IsFirstInstance = createdNew;
            m_isOwned = initiallyOwned && createdNew;
        }

        /// <summary>
        /// Releases and closes the mutex, so the next process to start becomes the first instance.
        /// </summary>
        public void Dispose() {
            if (m_isOwned) m_mutex?.ReleaseMutex();
            m_isOwned = false;
            m_mutex?.Dispose();
            m_mutex = null;
        }

        private Mutex? m_mutex;
        private bool m_isOwned;
    }
}
