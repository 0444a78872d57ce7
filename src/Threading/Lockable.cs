using System.Threading;

namespace Common.Threading
{
    /// <summary>
    /// A re-entrant lock for the object: a thread may call Lock again while it holds it, and must
    /// call Unlock as often as it called Lock.
    /// </summary>
    public class Lockable
    {
        private readonly object lockObject = new object();

        /// <summary>
        /// Always true: Lock waits for the lock when another thread holds it.
        /// </summary>
        public bool CanLock
        {
            get { return true; }
        }

        public void Lock()
        {
            Monitor.Enter(lockObject);
        }

        public void Unlock()
        {
            Monitor.Exit(lockObject);
        }
    }
}
