/*
 * Base communication class for CAN devices that sets transactions to run on disconnect with direct
 * connect, and can track emergency (EMCY) messages. With EMCY support on, a successful connect
 * validation clears the list and sends a subscribe transaction. String responses holding an
 * EMCYWrite element are parsed into CanEMCYInfo entries and raise EMCYListChanged, and the base
 * handler never sees them. PrepareToReleaseCommunication sends an unsubscribe, and its completion
 * clears the list and calls the DTM's DoPrepareToReleaseCommunication. m_LockObject guards the
 * list between transaction callbacks and readers.
 */
using System;
using System.Collections.Generic;
using FenviRa;
using CWGenericBase;
using SELBERO.DTM.General;
using System.Xml;
using System.Runtime.InteropServices;
using SELBERO.DTM.Communication;
using SELBERO.PROTOCOL.CAN.Dtm;

namespace SELBERO.PROTOCOL.CAN.Communication
{
    [ComVisible(false)]
    public abstract class CanDeviceComm
        : DeviceComm
    {
        #region Constructor and Destructor
        public CanDeviceComm()
            : base()
        {
            this.Configuration.PerformTransactionsOnDisconnect = true;
            this.Configuration.DirectConnect = true;
        }

        public CanDeviceComm(params string[] supportedprotocolids)
            : base(supportedprotocolids)
        {
            this.Configuration.PerformTransactionsOnDisconnect = true;
            this.Configuration.DirectConnect = true;
        }

        /// <summary>
        /// Only this constructor can turn EMCY support on; the others leave it false.
        /// </summary>
        public CanDeviceComm(bool supportcanemcy, params string[] supportedprotocolids)
            : base(supportedprotocolids)
        {
            m_SupportCanEMCY = supportcanemcy;
            this.Configuration.PerformTransactionsOnDisconnect = true;
            this.Configuration.DirectConnect = true;
        }
        #endregion

        #region Private Member
        private bool m_SupportCanEMCY = false;
        private object m_LockObject = new object();
        private List<CanEMCYInfo> m_CanEMCYList = new List<CanEMCYInfo>();
        #endregion

        /// <summary>
        /// Returns false without sending anything when EMCY support is off; otherwise returns the
        /// result of the unsubscribe request.
        /// </summary>
        internal bool PrepareToReleaseCommunication()
        {
            bool bResult = false;
            if (m_SupportCanEMCY)
            {
                bResult = TransactionRequest(CanUnsubscribeTransactionInfo.MakeTransaction(this.CommunicationReference), this);
            }
            return bResult;
        }

        #region CanEMCYList
        public event EventHandler EMCYListChanged;
        protected void OnEMCYListChanged()
        {
            if (EMCYListChanged != null)
            {
                EMCYListChanged(this, new EventArgs());
            }
        }

        public IList<CanEMCYInfo> CanEMCYList
        {
            get
            {
                // Returns a copy taken under the lock, so callers can enumerate while responses
                // keep adding entries.
                List<CanEMCYInfo> snapshot = null;
                lock (m_LockObject)
                {
                    snapshot = new List<CanEMCYInfo>(m_CanEMCYList);
                }

                return snapshot;
            }
        }

        public void ResetEMCYList()
        {
            lock (m_LockObject)
            {
                m_CanEMCYList.Clear();
            }
            // The event is raised after the lock is released.
            OnEMCYListChanged();
        }
        #endregion

        #region Override Method
        protected override void OnConnectValidateFinished(bool success)
        {
            base.OnConnectValidateFinished(success);

            CanSubscribeTransactionInfo TInfo = null;
            // The subscribe transaction is built under the lock but sent after release, so the
            // request is never issued while the lock is held.
            lock (m_LockObject)
            {
                if (success && m_SupportCanEMCY)
                {
                    m_CanEMCYList.Clear();
                    TInfo = CanSubscribeTransactionInfo.MakeTransaction(CommunicationReference);
                }
            }

            if (TInfo != null)
            {
                TransactionRequest(TInfo, this);
            }
        }

        public override void OnTransactionResponse(string invokeId, string response)
        {
            bool bHandle = false;
            // A cheap substring test picks out EMCY messages before any XML parsing.
            if (m_SupportCanEMCY && response.IndexOf("<EMCYWrite") >= 0)
            {
                try
                {
                    XmlFdtDocument docXml = new XmlFdtDocument();
                    docXml.LoadXml(response);
                    XmlElement element = docXml.SelectSingleNode("//x:FDT/x:EMCYWrite") as XmlElement;
                    if (element != null)
                    {
                        uint errorcode = ToolFunctions.ToUInt(ToolFunctions.GetXmlAttribute(element, "emergencyErrorCode", ""));
                        // The casts below truncate: an error code of 0x12345 is stored as 0x2345,
                        // and the register keeps only its low 8 bits.
                        uint register = ToolFunctions.ToUInt(ToolFunctions.GetXmlAttribute(element, "errorRegister", ""));
                        byte[] errorbytes = ToolFunctions.ConvertStringToByteArray(ToolFunctions.GetXmlAttribute(element, "manufacturerSpecificErrorCode", ""));

                        lock (m_LockObject)
                        {
                            m_CanEMCYList.Add(new CanEMCYInfo((ushort)errorcode, (byte)register, errorbytes));
                        }
                    }

                    // Raised even when no EMCYWrite element was found. Parse errors are swallowed,
                    // and the response still counts as handled.
                    OnEMCYListChanged();
                }
                catch (System.Exception)
                {
                }

                bHandle = true;
            }

            if (!bHandle)
            {
                base.OnTransactionResponse(invokeId, response);
            }
        }

        public override void OnTransactionResponse(BaseTransactionInfo TInfo)
        {
            // The cast requires DTMModule to be a CanDeviceDTM.
            if (TInfo is CanUnsubscribeTransactionInfo)
            {
                ResetEMCYList();

                ((CanDeviceDTM)DTMModule).DoPrepareToReleaseCommunication();
            }

            base.OnTransactionResponse(TInfo);
        }
        #endregion
    }

    /// <summary>
    /// Immutable record of one emergency message; the extra-bytes array is kept as passed in.
    /// </summary>
    public class CanEMCYInfo
    {
        public CanEMCYInfo(ushort errorcode, byte errorregister, byte[] additionalerrorbytes)
        {
            ErrorCode = errorcode;
            ErrorRegister = errorregister;
            AdditionalErrorBytes = additionalerrorbytes;
        }

        public ushort ErrorCode { get; private set; }
        public byte ErrorRegister { get; private set; }
        public byte[] AdditionalErrorBytes { get; private set; }
    }
}
