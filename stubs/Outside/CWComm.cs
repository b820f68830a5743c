// Stand-in for the outside library CWGenericBase: transactions, transaction blocks, the device-side
// communication module, the channel base of a communication DTM and the XML converter base.
using System;
using System.Collections.Generic;
using System.Threading;
using CWBaseDefinitions;
using Jigfdt.Fdt100;

namespace CWGenericBase
{
    public class BaseTransactionInfo
    {
        public COMMUNICATION_ERROR CommError { get; set; } = CommunicationError.COMMUNICATIONERROR_NONE;
        public string ErrorInfo { get; set; } = "";
    }

    public class TransactionQueue : Queue<BaseTransactionInfo>
    {
    }

    public interface ITransactionCallback
    {
        void OnTransactionBlockStateChange(TransactionBlock TBlock, TBLOCK_STATE blockState);
        void OnTransactionResponse(BaseTransactionInfo TInfo);
    }

    /// <summary>Transactions that run one after the other; the callback hears each answer and the end.</summary>
    public class TransactionBlock
    {
        public TransactionBlock(TransactionQueue transactions, ITransactionCallback callback, TRANSACTION_TYPE type,
            TRANSACTION_PRIORITY priority, TBLOCK_ATTRIBUTES attributes, string invokeId, string progressLabel)
        {
            Transactions = transactions;
            Callback = callback;
        }
        public TransactionQueue Transactions { get; private set; }
        public ITransactionCallback Callback { get; private set; }
    }

    public class BaseConnectInfo
    {
        public BaseConnectInfo(IFdtCommunicationEvents callBack, string invokeId, string connectRequestDoc)
        {
            CallBack = callBack;
            InvokeId = invokeId;
        }
        public IFdtCommunicationEvents CallBack { get; private set; }
        public string InvokeId { get; private set; }
        public string CommunicationReference { get; set; } = "";
    }

    /// <summary>Checks a new connection by a block of transactions before it counts as online.</summary>
    public abstract class ConnectValidator : ITransactionCallback, IDisposable
    {
        private readonly CWBaseDTM m_Dtm;
        protected ConnectValidator(CWBaseDTM dtm) { m_Dtm = dtm; }
        protected bool IsDisposed { get; private set; }
        public void Dispose() { IsDisposed = Dispose(true); }
        protected virtual bool Dispose(bool disposing) { return true; }
        public virtual TransactionQueue GetValidationTransactions() { return new TransactionQueue(); }
        public virtual void OnTransactionBlockStateChange(TransactionBlock TBlock, TBLOCK_STATE blockState) { }
        public virtual void OnTransactionResponse(BaseTransactionInfo TInfo) { }
        protected void OnValidateFinished(bool success)
        {
            m_Dtm.CommModule.ValidationFinished(success);
        }
    }

    /// <summary>Turns requests and responses into the FDT XML of a protocol and back; protocols override.</summary>
    public class CWBaseXMLConverter
    {
        public CWBaseComm CommModule { get; set; }
        public virtual string ConnectRequest() { return ""; }
        public virtual BaseConnectInfo ConvertConnectRequest(IFdtCommunicationEvents callBack, string invokeId, string protocolId, string fieldbusFrame)
        {
            return new BaseConnectInfo(callBack, invokeId, fieldbusFrame);
        }
        public virtual string ConnectResponse(BaseConnectInfo info, bool success, string reason) { return ""; }
        public virtual bool ConvertConnectResponse(string response, out string communicationReference)
        {
            communicationReference = "";
            return false;
        }
        public virtual string TransactionRequest(BaseTransactionInfo info, string communicationReference) { return null; }
        public virtual BaseTransactionInfo ConvertTransactionRequest(CWChannel channel, string invokeId, string fieldbusFrame) { return null; }
        public virtual bool ConvertTransactionResponse(BaseTransactionInfo info) { return false; }
        public virtual bool ConvertTransactionResponse(BaseTransactionInfo info, string response) { return false; }
    }

    /// <summary>
    /// Device side of the communication: connects through the channel the frame gave, sends
    /// transactions and transaction blocks and hands each answer to its callback.
    /// </summary>
    public class CWBaseComm : ITransactionCallback, IFdtCommunicationEvents
    {
        private class Pending
        {
            public BaseTransactionInfo Info;
            public ITransactionCallback Callback;
        }
        private readonly object m_Lock = new object();
        private readonly Dictionary<string, Pending> m_Pending = new Dictionary<string, Pending>();
        private string m_ConnectInvokeId;
        private static int s_InvokeCount;

        public CWBaseDTM DTMModule { get; set; }
        public IFdtCommunication Channel { get; set; }
        public string CommunicationReference { get; private set; } = "";
        public object BusAddress { get; set; }
        public string ProtocolId { get; protected set; } = "";
        public CWBaseXMLConverter XMLConverter { get; protected set; }
        protected ConnectValidator Validator { get; set; }
        public bool IsConnected { get { return CommunicationReference != ""; } }

        protected static string NewInvokeId() { return "I" + Interlocked.Increment(ref s_InvokeCount); }

        /// <summary>Sets converter, validator and bus address for the protocol; false stops the connect.</summary>
        protected virtual bool PrepareConnect() { return XMLConverter != null; }

        public bool ConnectRequest()
        {
            if (Channel == null || IsConnected || !PrepareConnect())
            {
                return false;
            }
            XMLConverter.CommModule = this;
            m_ConnectInvokeId = NewInvokeId();
            return Channel.ConnectRequest(this, m_ConnectInvokeId, ProtocolId, XMLConverter.ConnectRequest());
        }

        public void OnConnectResponse(string invokeId, string response)
        {
            if (invokeId != m_ConnectInvokeId)
            {
                return;
            }
            var info = new BaseTransactionInfo();
            string commref;
            if (XMLConverter.ConvertConnectResponse(response, out commref))
            {
                CommunicationReference = commref;
            }
            else
            {
                info.CommError = COMMUNICATION_ERROR.CW_COMM_REMOTE_ERROR;
                info.ErrorInfo = response;
            }
            HandleIFdtCommunicationEvent_OnConnectResponse(info);
        }

        /// <summary>A good connect is validated (when a validator is given) and then finished.</summary>
        protected virtual bool HandleIFdtCommunicationEvent_OnConnectResponse(BaseTransactionInfo TInfo)
        {
            if (TInfo.CommError != CommunicationError.COMMUNICATIONERROR_NONE)
            {
                return false;
            }
            if (Validator != null)
            {
                TransactionBlockRequest(new TransactionBlock(Validator.GetValidationTransactions(), Validator,
                    TRANSACTION_TYPE.TRANSACTION_READ, TRANSACTION_PRIORITY.PRIORITY_NORMAL, TBLOCK_ATTRIBUTES.TBLOCK_NONE, NewInvokeId(), "Validate"));
            }
            else
            {
                ValidationFinished(true);
            }
            return true;
        }

        internal void ValidationFinished(bool success)
        {
            if (success && IsConnected)
            {
                OnConnectValidateFinished(true);
            }
            else
            {
                OnConnectValidateFinished(false);
            }
        }
        protected virtual void OnConnectValidateFinished(bool success) { }

        /// <summary>Ends the connection at once; answers still on their way are dropped.</summary>
        public void DisconnectRequest()
        {
            if (!IsConnected)
            {
                return;
            }
            string commref = CommunicationReference;
            CommunicationReference = "";
            lock (m_Lock)
            {
                m_Pending.Clear();
            }
            Channel?.DisconnectRequest(NewInvokeId(), commref);
            OnDisconnected();
        }
        protected virtual void OnDisconnected() { }

        public bool TransactionRequest(BaseTransactionInfo info, ITransactionCallback callback)
        {
            string xml = IsConnected && Channel != null ? XMLConverter.TransactionRequest(info, CommunicationReference) : null;
            if (xml == null)
            {
                return false;
            }
            string invokeId = NewInvokeId();
            lock (m_Lock)
            {
                m_Pending[invokeId] = new Pending { Info = info, Callback = callback };
            }
            if (!Channel.TransactionRequest(invokeId, xml))
            {
                lock (m_Lock)
                {
                    m_Pending.Remove(invokeId);
                }
                return false;
            }
            return true;
        }

        public virtual void OnTransactionResponse(string invokeId, string response)
        {
            Pending p;
            lock (m_Lock)
            {
                if (!m_Pending.TryGetValue(invokeId, out p))
                {
                    return;
                }
                m_Pending.Remove(invokeId);
            }
            if (!XMLConverter.ConvertTransactionResponse(p.Info, response))
            {
                p.Info.CommError = COMMUNICATION_ERROR.CW_COMM_REMOTE_ERROR;
                if (p.Info.ErrorInfo == "") p.Info.ErrorInfo = "Invalid response";
            }
            p.Callback?.OnTransactionResponse(p.Info);
        }

        /// <summary>Runs the block's transactions in turn; one that cannot be sent is answered with an error.</summary>
        public bool TransactionBlockRequest(TransactionBlock block)
        {
            new BlockRunner(this, block).Next();
            return true;
        }

        private class BlockRunner : ITransactionCallback
        {
            private readonly CWBaseComm m_Comm;
            private readonly TransactionBlock m_Block;
            public BlockRunner(CWBaseComm comm, TransactionBlock block) { m_Comm = comm; m_Block = block; }
            public void Next()
            {
                while (m_Block.Transactions != null && m_Block.Transactions.Count > 0)
                {
                    BaseTransactionInfo info = m_Block.Transactions.Dequeue();
                    if (m_Comm.TransactionRequest(info, this))
                    {
                        return;
                    }
                    info.CommError = COMMUNICATION_ERROR.CW_COMM_NOT_CONNECTED;
                    info.ErrorInfo = "Not connected";
                    m_Block.Callback?.OnTransactionResponse(info);
                }
                m_Block.Callback?.OnTransactionBlockStateChange(m_Block, TBLOCK_STATE.TBLOCK_STATE_FINISHED);
            }
            public void OnTransactionResponse(BaseTransactionInfo TInfo)
            {
                m_Block.Callback?.OnTransactionResponse(TInfo);
                Next();
            }
            public void OnTransactionBlockStateChange(TransactionBlock TBlock, TBLOCK_STATE blockState) { }
        }

        public virtual void OnTransactionBlockStateChange(TransactionBlock TBlock, TBLOCK_STATE blockState) { }
        public virtual void OnTransactionResponse(BaseTransactionInfo TInfo) { }

        /// <summary>Comm-DTM side: asked by the channel whether the device of a connect request answers.</summary>
        public virtual bool OnChannelConnectRequest(BaseConnectInfo info) { return true; }
        public virtual void OnChannelDisconnectRequest(string communicationReference) { }
    }

    /// <summary>
    /// Channel of a communication DTM: takes the device DTM's requests (FDT XML), keeps its
    /// connections and answers through each connection's callback.
    /// </summary>
    public class CWChannel : IFdtCommunication, IFdtChannelScan, IFdtChannelSubTopology, IDisposable
    {
        private readonly Dictionary<string, BaseConnectInfo> m_Connections = new Dictionary<string, BaseConnectInfo>();
        private static int s_RefCount;

        public CWChannel(string name, CWBaseDTM dtm, CWBaseComm comm, CWBaseBO bo, bool fdt12, params string[] supportedprotocols)
        {
            Name = name;
            DTMModule = dtm;
            CommModule = comm;
            BOModule = bo;
        }
        public string Name { get; private set; }
        public CWBaseComm CommModule { get; private set; }
        public CWBaseBO BOModule { get; private set; }
        public CWBaseDTM DTMModule { get; private set; }
        public CWTracer Tracer { get; } = new CWTracer();
        public CWBaseXMLConverter XMLConverter { get; set; }

        public void Dispose() { Dispose(true); }
        protected virtual void Dispose(bool Disposing) { }

        public IFdtCommunicationEvents GetCommCallback(string commRef)
        {
            return GetCommInfo(commRef)?.CallBack;
        }
        public BaseConnectInfo GetCommInfo(string commRef)
        {
            BaseConnectInfo info;
            lock (m_Connections)
            {
                m_Connections.TryGetValue(commRef ?? "", out info);
            }
            return info;
        }

        bool IFdtCommunication.ConnectRequest(IFdtCommunicationEvents callback, string invokeId, string protocolId, string fieldbusFrame)
        {
            BaseConnectInfo info = XMLConverter.ConvertConnectRequest(callback, invokeId, protocolId, fieldbusFrame);
            if (info == null)
            {
                return false;
            }
            new CodeWrights.JobManager.clsAsyncJob(0, "Connect", job => Handle_OnConnectResponse(CommModule.OnChannelConnectRequest(info), info)).Start();
            return true;
        }
        /// <summary>Keeps a good connection under a new reference and answers the caller.</summary>
        protected virtual bool Handle_OnConnectResponse(bool bResult, BaseConnectInfo CInfo)
        {
            if (bResult)
            {
                CInfo.CommunicationReference = Name + "." + Interlocked.Increment(ref s_RefCount);
                lock (m_Connections)
                {
                    m_Connections[CInfo.CommunicationReference] = CInfo;
                }
            }
            CInfo.CallBack.OnConnectResponse(CInfo.InvokeId, XMLConverter.ConnectResponse(CInfo, bResult, bResult ? "" : "Device not found"));
            return bResult;
        }
        bool IFdtCommunication.DisconnectRequest(string invokeId, string communicationReference)
        {
            lock (m_Connections)
            {
                if (!m_Connections.Remove(communicationReference ?? ""))
                {
                    return false;
                }
            }
            CommModule.OnChannelDisconnectRequest(communicationReference);
            return true;
        }
        bool IFdtCommunication.TransactionRequest(string invokeId, string fieldbusFrame)
        {
            return HandleIFdtCommunication_TransactionRequest(invokeId, fieldbusFrame);
        }
        protected virtual bool HandleIFdtCommunication_TransactionRequest(string invokeId, string fieldbusFrame) { return false; }
        bool IFdtChannelScan.ScanRequest(string invokeId, string request)
        {
            return HandleIFdtChannelScan_ScanRequest(invokeId, request);
        }
        protected virtual bool HandleIFdtChannelScan_ScanRequest(string invokeId, string request) { return false; }
        bool IFdtChannelSubTopology.ScanRequest(string invokeId)
        {
            return HandleIFdtChannelSubTopology_ScanRequest(invokeId);
        }
        protected virtual bool HandleIFdtChannelSubTopology_ScanRequest(string invokeId) { return false; }
    }
}
