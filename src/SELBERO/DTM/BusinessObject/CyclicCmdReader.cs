using System;
using System.Threading;
using CWBaseDefinitions;
using CWGenericBase;
using CodeWrights.JobManager;

namespace SELBERO.DTM.BusinessObject
{
    /// <summary>
    /// Reads one command every period (ms) while the DTM is online and the reader is enabled. A
    /// count-down stops it after that many reads; 0 reads on until disabled or disconnected.
    /// </summary>
    public class CyclicCmdReader : ITransactionCallback
    {
        private readonly CWBaseDTM m_Dtm;
        private readonly BaseCmd m_Cmd;
        private readonly int m_Period;
        private Timer m_Timer;
        private bool m_Enabled = true;
        private bool m_Busy;
        private int m_CountDown;
        private bool m_UserStarted;

        public CyclicCmdReader(CWBaseDTM dtm, BaseCmd cmd, int period)
        {
            m_Dtm = dtm;
            m_Cmd = cmd;
            m_Period = period;
        }

        public event EventHandler EnabledChanged;

        public bool Enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled != value)
                {
                    m_Enabled = value;
                    EventHandler handler = EnabledChanged;
                    if (handler != null)
                    {
                        handler(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>The next count reads are the last; then the reader disables itself.</summary>
        public void StartCountDownRead(int count)
        {
            m_CountDown = count;
            m_UserStarted = true;
        }

        internal void Start()
        {
            m_Busy = false;
            m_Timer = m_Timer ?? new Timer(Timer_Elapsed, null, m_Period, m_Period);
        }
        private void Timer_Elapsed(object state)
        {
            new clsAsyncJob(0, "Cyclic read", Read).Start();
        }
        internal void Stop()
        {
            if (m_Timer != null)
            {
                m_Timer.Dispose();
            }
            m_Timer = null;
            // Sampling that the user started ends with the connection.
            if (m_UserStarted)
            {
                m_UserStarted = false;
                Enabled = false;
            }
        }

        private void Read(clsAsyncJob job)
        {
            if (m_Timer == null || !m_Enabled || !m_Dtm.CommModule.IsConnected)
            {
                return;
            }
            // Busy before the request: its answer may come back before TransactionRequest returns.
            lock (m_Cmd)
            {
                if (m_Busy)
                {
                    return;
                }
                m_Busy = true;
            }
            if (!m_Dtm.CommModule.TransactionRequest(m_Cmd.MakeUploadTransaction(m_Dtm.CommModule.CommunicationReference), this))
            {
                m_Busy = false;
            }
        }

        public void OnTransactionResponse(BaseTransactionInfo TInfo)
        {
            m_Busy = false;
            if (m_Timer == null || !m_Enabled)
            {
                return;
            }
            if (TInfo.CommError == CommunicationError.COMMUNICATIONERROR_NONE)
            {
                m_Cmd.HandleResponse(TInfo);
            }
            if (m_CountDown > 0 && --m_CountDown == 0)
            {
                Enabled = false;
            }
        }
        public void OnTransactionBlockStateChange(TransactionBlock TBlock, TBLOCK_STATE blockState)
        {
        }
    }
}
