using System.Threading;

namespace BelsaRel.Tools
{
    /// <summary>
    /// Provides support for managing a client process, which should leave a named mutex when alive
    /// </summary>
    public class ClientProcess
    {
        #region Properties

        /// <summary>
        /// Name of the mutex used to determine whether the client process is alive
        /// </summary>
        public string MutexName { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Does the client process appear to be alive (i.e. mutex present)?
        /// </summary>
        /// <returns></returns>
        public bool IsAlive()
        {
            // Assume alive if the mutex name is missing
            if (MutexName == null)
                return true;

            // Assume not alive if mutex is missing
            try
            {
                using (Mutex mutex = Mutex.OpenExisting(MutexName))
                {
                    if (mutex != null)
                        mutex.Close();
                }
                
                return true;
            }
            catch 
            {
                return false;
            }
        }

        #endregion Methods
    }
}
