/*
 * Represents the connection state in which the service is temporarily down. Every Get, Post or Put
 * throws DataConnectionDownTempEx. Meanwhile a timer, started by Init, polls for connection info
 * at a growing interval. Once a poll succeeds, it stores the info in the context and switches the
 * context to the up state.
 */
using System;
using AgentOutlookAddIn.DataConnection.Exceptions;

namespace AgentOutlookAddIn.DataConnection
{
    class DataConnectionStateDownTemp : DataConnectionState
    {
        //1 sec initial timer interval, double value each time to reach 5 min at the end
        private const Int32 MIN_TIMER_INTERVAL = 1000;//HAED-CODED
        private const Int32 MAX_TIMER_INTERVAL = 300000;//HAED-CODED
       
        private DataConnectionContext context;
        /// <summary>
        /// Starts at the one-second minimum, but nothing fires until Init runs.
        /// </summary>
        public System.Timers.Timer timerCheckConnectivity = new System.Timers.Timer(MIN_TIMER_INTERVAL);

        public DataConnectionStateDownTemp(DataConnectionContext _context)
        {
            this.context = _context;
        }

        public void Init()
        {
            timerCheckConnectivity.Elapsed += new System.Timers.ElapsedEventHandler(timerCheckConnectivity_OnTick);
            timerCheckConnectivity.AutoReset = true;
            timerCheckConnectivity.Start();
        }
        private void timerCheckConnectivity_OnTick(object source, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // Stops the timer first, so that AutoReset cannot start another tick while
                // GetConnectionInfo is still running.
                timerCheckConnectivity.Stop();
                context.TheConnectionInfo = context.TheConnectionInfoApi.GetConnectionInfo();
                // After this call the context holds a new state, and this timer stays stopped.
                context.SetState(new DataConnectionStateUp(context));
            }
            catch (ConnectionInfoException)
            {
                // Doubling continues only while the interval is below the limit, so successive
                // failures wait 1000, 2000, 4000 ms and so on.
                if (timerCheckConnectivity.Interval < MAX_TIMER_INTERVAL)
                {
                    timerCheckConnectivity.Interval *= 2;
                }
                // Restarts polling only for ConnectionInfoException; any other exception leaves
                // the timer stopped.
                timerCheckConnectivity.Start();
            }
        }

        public String Get(String uri)
        {
            throw new DataConnectionDownTempEx("Service is temporarily down");
        }
        public String Post(String uri, String content)
        {
            throw new DataConnectionDownTempEx("Service is temporarily down");
        }
        public String Put(String uri, String content)
        {
            throw new DataConnectionDownTempEx("Service is temporarily down");
        }
    }
}
