using System;
using System.Threading;

namespace BelsaRel.Tools
{
    /// <summary>
    /// Monitors a specified client process and indicates when it has terminated
    /// </summary>
    public class ClientProcessMonitor
    {
        /// <summary>
        /// Event triggered when the client process terminates
        /// </summary>
        public event EventHandler ClientProcessTerminated;    // Event broadcaster

        int _timeInterval;


        #region Constructor

        /// <summary>
        /// Initialise and arrange for time values to be set
        /// </summary>
        public ClientProcessMonitor()
        {
            ClientProcess = new ClientProcess();
            TimeInterval = 200;
        }

        #endregion Constructor


        #region Properties

        /// <summary>
        /// Is the monitoring process active?
        /// </summary>
        public bool IsMonitoring { get; private set; }

        /// <summary>
        /// Client process to monitor
        /// </summary>
        public ClientProcess ClientProcess { get; private set; }

        /// <summary>
        /// How frequently (in milliseconds) the client process is queried
        /// </summary>
        public int TimeInterval
        {
            get => _timeInterval;
            set
            {
                _timeInterval = Math.Max(value, 0);
            }
        }

        #endregion Properties


        #region Methods

        /// <summary>
        /// Continuously check if the client process is alive or not
        /// </summary>
        public void Start()
        {
            IsMonitoring = true;
            while (IsMonitoring)
            {
                // Delay a little before checking again
                if (ClientProcess.IsAlive())
                    Thread.Sleep(TimeInterval);
                else
                    ClientProcessTerminated?.Invoke(this, new EventArgs());     // Trigger event
            }
        }

        /// <summary>
        /// Stop the monitoring loop
        /// </summary>
        public void Stop()
        {
            IsMonitoring = false;
        }

        #endregion Methods
    }
}
