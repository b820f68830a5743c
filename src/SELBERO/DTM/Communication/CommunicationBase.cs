using System;
using System.Linq;
using CWBaseDefinitions;
using CWGenericBase;
using CodeWrights.JobManager;
using SELBERO.DTM.BusinessObject;
using SELBERO.DTM.DataItems;
using SELBERO.DTM.Dtm;

namespace SELBERO.DTM.Communication
{
    public enum enumBaseBlockType
    {
        Connect,
        Upload,
        Download,
        WriteValue
    }

    /// <summary>A transaction as the channel side sees it: with its connection and FDT invoke id.</summary>
    public class TransactionInfo : BaseTransactionInfo
    {
        public string CommRef { get; set; } = "";
        public BaseConnectInfo ConnectInfo { get; set; }
        public string InvokeID { get; set; } = "";
        /// <summary>The FDT XML answer, made by the channel's converter.</summary>
        public string FieldbusFrameResponse { get; set; } = "";
    }

    /// <summary>A transaction to answer together with whom to answer.</summary>
    public class TransactionItem
    {
        public TransactionItem(TransactionInfo info, Action<TransactionInfo> callback)
        {
            Info = info;
            Callback = callback;
        }
        public TransactionInfo Info { get; private set; }
        public Action<TransactionInfo> Callback { get; private set; }
    }

    /// <summary>
    /// Converter base of the project: the XML frame start and end, and the report of a connect
    /// request the device refused.
    /// </summary>
    public class BaseXMLConverter : CWBaseXMLConverter
    {
        public delegate void DelegateOnConnectRequestFailed(string reason);
        public event DelegateOnConnectRequestFailed OnConnectRequestFailed;

        protected string CXML_START { get; set; } = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<FDT>\n";
        protected string CXML_END { get; set; } = "</FDT>\n";

        protected void ConnectRequestFailed(string reason)
        {
            DelegateOnConnectRequestFailed handler = OnConnectRequestFailed;
            if (handler != null)
            {
                handler(reason);
            }
        }
    }

    public class CommConfiguration
    {
        /// <summary>Transactions (such as an unsubscribe) may still run while disconnecting.</summary>
        public bool PerformTransactionsOnDisconnect { get; set; }
        /// <summary>Connect on the DTM's own request, without the frame's online dialog.</summary>
        public bool DirectConnect { get; set; }
    }

    /// <summary>
    /// Device side communication of a device DTM: picks converter and validator for the protocol,
    /// connects to the bus address and tells the business object when it is online or offline.
    /// </summary>
    public abstract class DeviceComm : CWBaseComm
    {
        protected DeviceComm() : this(new string[0])
        {
        }
        protected DeviceComm(params string[] supportedprotocolids)
        {
            SupportedProtocolIds = supportedprotocolids ?? new string[0];
        }

        public string[] SupportedProtocolIds { get; private set; }
        public CommConfiguration Configuration { get; private set; } = new CommConfiguration();
        public BaseBo BOModule
        {
            get { return ((DeviceDTM)DTMModule).BOModule; }
        }

        protected virtual void GetCommunicationHelpers(string protocolid, out CWBaseXMLConverter xmlconverter, out ConnectValidator connectvalidator)
        {
            xmlconverter = null;
            connectvalidator = null;
        }

        protected override bool PrepareConnect()
        {
            CWBaseXMLConverter converter;
            ConnectValidator validator;
            ProtocolId = SupportedProtocolIds.FirstOrDefault() ?? "";
            GetCommunicationHelpers(ProtocolId, out converter, out validator);
            XMLConverter = converter;
            Validator = validator;
            DataItem address = BOModule.GetExtensionVar(enumExtensionVariable.FlatDevice_UserdefinedBusinformation);
            BusAddress = (address != null ? address.ValueString : null) ?? "";
            return XMLConverter != null;
        }

        protected override void OnConnectValidateFinished(bool success)
        {
            if (success)
            {
                BOModule.OnCommunicationSet();
            }
        }

        protected override void OnDisconnected()
        {
            BOModule.OnCommunicationReleased();
        }
    }

    /// <summary>
    /// Communication module of a communication DTM: answers the channel's transactions
    /// asynchronously, each through an AsyncResponseJob, by the device access of the subclass.
    /// </summary>
    public abstract class CommunicationComm : CWBaseComm
    {
        public bool TransactionRequest(TransactionInfo info, Action<TransactionInfo> callback)
        {
            new AsyncResponseJob(ExecuteResponse, new TransactionItem(info, callback)).Start();
            return true;
        }

        private void ExecuteResponse(clsAsyncJob job)
        {
            TransactionItem item = ((AsyncResponseJob)job).TransactionItem;
            if (!ExecuteTransaction(item.Info) && item.Info.CommError == CommunicationError.COMMUNICATIONERROR_NONE)
            {
                item.Info.CommError = COMMUNICATION_ERROR.CW_COMM_REMOTE_ERROR;
            }
            if (item.Callback != null)
            {
                item.Callback(item.Info);
            }
        }

        /// <summary>Runs the transaction on the device and fills its answer; false when it failed.</summary>
        protected abstract bool ExecuteTransaction(TransactionInfo info);
    }
}
