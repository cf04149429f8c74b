/*
 * Acts as the data-connection state while the service is unreachable. Every Get, Post and Put
 * throws DataConnectionDownTempEx. Meanwhile a timer keeps probing the connection-info API. After
 * Init starts the timer, each tick stops it and tries GetConnectionInfo. On success it stores the
 * result on the machine and switches to UpState, leaving the timer stopped. On
 * ConnectionInfoException it lengthens the interval and restarts the timer.
 */
using System;
using System.Timers;
using AgentOutlookAddIn.DataConnection.Exceptions;

namespace AgentOutlookAddIn.DataConnection
{
    public class DataConnectionStateDown : DataConnectionState
    {
        #region private members

        private const int MIN_TIMER_INTERVAL = 1000;
        private const int MAX_TIMER_INTERVAL = 300000; // 5 minutes

        private readonly IDataConnectionContext dataConnectionMachine;
        /// <summary>
        /// The first probe runs 1000 ms after Init. The wait between probes grows from there, up to
        /// MAX_TIMER_INTERVAL.
        /// </summary>
        private readonly Timer timerCheckConnectivity = new Timer(MIN_TIMER_INTERVAL);

        #endregion

        #region constructor

        public DataConnectionStateDown(IDataConnectionContext dataConnectionMachine)
        {
            this.dataConnectionMachine = dataConnectionMachine;
        }

        #endregion

        #region public functions

        /// <summary>
        /// Nothing is probed until Init is called. Creating the state does not start the timer.
        /// </summary>
        public void Init()
        {
            timerCheckConnectivity.Elapsed += timerCheckConnectivity_OnTick;
            timerCheckConnectivity.AutoReset = true;
            timerCheckConnectivity.Start();
        }

        #endregion

        #region private functions

        private void timerCheckConnectivity_OnTick(object source, ElapsedEventArgs e)
        {
            try
            {
                // The timer is stopped before probing, so that with AutoReset on, a slow
                // GetConnectionInfo is not hit by another tick while it is still running.
                timerCheckConnectivity.Stop();

                dataConnectionMachine.TheConnectionInfo = dataConnectionMachine.TheConnectionInfoApi.GetConnectionInfo();
                // The timer stays stopped after success. TheConnectionInfo is set before SetState,
                // so it is in place when UpState takes over.
                dataConnectionMachine.SetState(dataConnectionMachine.UpState);
            }
            catch (ConnectionInfoException)
            {
                // Doubles only while below the cap: 1000, 2000, … 256000, then one last step to
                // the cap of 300000, where it stays.
                if (timerCheckConnectivity.Interval < MAX_TIMER_INTERVAL)
                {
                    timerCheckConnectivity.Interval = Math.Min(timerCheckConnectivity.Interval * 2, MAX_TIMER_INTERVAL);
                }

                // The timer is restarted only in this branch. Any other exception thrown by the
                // probe leaves it stopped.
                timerCheckConnectivity.Start();
            }
        }

        #endregion

        #region public overriides

        /// <summary>
        /// Get, Post and Put all fail at once while the connection is down. They never reach the
        /// network.
        /// </summary>
        public String Get(string uri)
        {
            throw new DataConnectionDownTempEx("Service is temporarily down");
        }

        public String Post(string uri, string content)
        {
            throw new DataConnectionDownTempEx("Service is temporarily down");
        }

        public String Put(string uri, string content)
        {
            throw new DataConnectionDownTempEx("Service is temporarily down");
        }

        #endregion
    }
}
