// Stand-in for the frame's CAN channel (the communication DTM the frame brings): a small communication DTM
// built on the project's own BaseChannel, CommDTM and CommunicationComm that reaches the MWC25M sensor
// stand-in. It answers connects, SDO upload / download, NMT, PDO, EMCY subscriptions and scans.
using System;
using System.Collections.Generic;
using System.Security;
using System.Text;
using CodeWrights.JobManager;
using CWBaseDefinitions;
using CWGenericBase;
using FenviRa;
using SELBERO.DTM.Communication;
using SELBERO.DTM.Dtm;

namespace FrameStandIn
{
    /// <summary>The channel's communication module: runs each transaction on the sensor.</summary>
    public class SensorComm : CommunicationComm
    {
        private readonly List<Tuple<string, string>> m_Subscribers = new List<Tuple<string, string>>();

        public SensorComm(MWC25MSensor sensor)
        {
            Sensor = sensor;
        }
        public MWC25MSensor Sensor { get; private set; }

        /// <summary>The EMCY subscribers: communication reference and invoke id of their subscribe request.</summary>
        public IList<Tuple<string, string>> Subscribers
        {
            get { lock (m_Subscribers) { return m_Subscribers.ToArray(); } }
        }

        public override bool OnChannelConnectRequest(BaseConnectInfo info)
        {
            return Sensor.Accepts((info as CanConnectInfo)?.AddressInfo);
        }
        public override void OnChannelDisconnectRequest(string communicationReference)
        {
            lock (m_Subscribers)
            {
                m_Subscribers.RemoveAll(s => s.Item1 == communicationReference);
            }
        }

        protected override bool ExecuteTransaction(TransactionInfo info)
        {
            if (info.ConnectInfo == null)
            {
                return Fail(info, COMMUNICATION_ERROR.CW_COMM_NOT_CONNECTED, "Not connected");
            }
            string error = "";
            bool ok = true;
            if (info is CanSDOUploadTransactionInfo up)
            {
                byte[] data;
                ok = Sensor.Read(up.Index, up.SubIndex, out data, out error);
                up.SetDataResponse(data);
            }
            else if (info is CanSDODownloadTransactionInfo down)
            {
                ok = Sensor.Write(down.Index, down.SubIndex, down.DataRequest, out error);
            }
            else if (info is CanSubscribeTransactionInfo)
            {
                lock (m_Subscribers)
                {
                    m_Subscribers.Add(Tuple.Create(info.CommRef, info.InvokeID));
                }
            }
            else if (info is CanUnsubscribeTransactionInfo)
            {
                OnChannelDisconnectRequest(info.CommRef);
            }
            else if (info is CanPDOTransactionInfo pdo)
            {
                pdo.SetDataResponse(new byte[0]);
            }
            else if (!(info is CanNMTTransactionInfo))
            {
                ok = false;
                error = "Unsupported transaction " + info.GetType().Name;
            }
            return ok || Fail(info, COMMUNICATION_ERROR.CW_COMM_REMOTE_ERROR, error);
        }

        private static bool Fail(TransactionInfo info, COMMUNICATION_ERROR code, string error)
        {
            info.CommError = code;
            info.ErrorInfo = error;
            return false;
        }
    }

    /// <summary>The communication DTM that owns the channel (it has no business object).</summary>
    public class CanCommDtm : CommDTM
    {
        public CanCommDtm(SensorComm comm) : base(comm, null)
        {
        }
    }

    /// <summary>The CAN channel the frame hands to the device DTM.</summary>
    public class CanChannel : BaseChannel
    {
        public const string CSYSTEMTAG = "CANChannel";

        private CanChannel(CanCommDtm dtm)
            : base(CSYSTEMTAG, dtm, CanConsts.CPROTID_PFJ1939, CanConsts.CPROTID_PFCAN)
        {
            SupportFdt12Scan = true;
            XMLConverter = new CanJ1939XMLConverter(CSYSTEMTAG);
        }

        public static CanChannel Create(MWC25MSensor sensor)
        {
            return new CanChannel(new CanCommDtm(new SensorComm(sensor)));
        }

        public SensorComm Comm { get { return (SensorComm)CommModule; } }
        public MWC25MSensor Sensor { get { return Comm.Sensor; } }

        /// <summary>The result of a scan: FDT-like XML listing the devices found on the bus.</summary>
        public event Action<string> ScanFinished;

        protected override bool StartScan(string invokeid, string protocolid)
        {
            new clsAsyncJob(0, "Scan", job => ScanFinished?.Invoke(ScanResult(invokeid, protocolid))).Start();
            return true;
        }

        /// <summary>Asks the bus who is there: the sensor answers with its NAME, name and identity.</summary>
        private string ScanResult(string invokeid, string protocolid)
        {
            MWC25MSensor s = Sensor;
            CanJ1939AddressInfo a = s.Address;
            var sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n");
            sb.Append("<FDT xmlns=\"x-schema:FDTScanIdentSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">\n");
            sb.Append(" <ScanIdentifications fdt:busCategory=\"" + protocolid + "\" invokeId=\"" + SecurityElement.Escape(invokeid) + "\">\n");
            sb.Append("  <ScanIdentification deviceName=\"" + SecurityElement.Escape(s.GetText(0x5008, 0)) + "\" nodeId=\"" + s.NodeId +
                "\" arbitraryAddressCapable=\"" + a.ArbitraryAddressCapable + "\" industryGroup=\"" + a.IndustryGroup +
                "\" vehicleSystemInstance=\"" + a.VehicleSystemInstance + "\" vehicleSystem=\"" + a.VehicleSystem +
                "\" function=\"" + a.Function + "\" functionInstance=\"" + a.FunctionInstance + "\" eCUInstance=\"" + a.ECUInstance +
                "\" manufacturerCode=\"" + a.ManufacturerCode + "\" identityNumber=\"" + a.IdentityNumber + "\">\n");
            sb.Append("   <IdManufacturer fdt:manufacturerId=\"" + s.GetNumber(0x1018, 1) + "\"/>\n");
            sb.Append("   <IdProductCode productCode=\"" + s.GetNumber(0x1018, 2) + "\"/>\n");
            sb.Append("   <IdRevision revisionNumber=\"" + s.GetNumber(0x1018, 3) + "\"/>\n");
            sb.Append("  </ScanIdentification>\n </ScanIdentifications>\n</FDT>\n");
            return sb.ToString();
        }

        /// <summary>The sensor reports an emergency: every EMCY subscriber gets it.</summary>
        public void RaiseEmcy(ushort code, byte register, byte[] extra)
        {
            foreach (Tuple<string, string> s in Comm.Subscribers)
            {
                CanEMCYTransactionInfo info = CanEMCYTransactionInfo.MakeTransaction(s.Item1, code, register, extra ?? new byte[0]);
                info.InvokeID = s.Item2;
                OnTransactionResponse(info);
            }
        }
    }
}
