/*
 * Routes FDT requests on one channel to the communication module. A transaction request is
 * converted from XML through the converter, gets the connection info for its CommRef, and is
 * queued on CommModule with OnTransactionResponse as the callback. That callback converts the
 * response and passes it to the communication callback registered for the same CommRef. Scan
 * requests end in the virtual StartScan. A sub-topology scan uses the first supported protocol and
 * only runs when SupportFdt12Scan is set. A channel scan reads the bus category from the request
 * XML and accepts it only if it is a supported protocol, ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CWGenericBase;
using SELBERO.DTM.Dtm;
using SELBERO.DTM.BusinessObject;
using CWBaseDefinitions;
using SELBERO.DTM.General;

namespace SELBERO.DTM.Communication
{
    public abstract class BaseChannel : CWChannel
    {
        /// <summary>
        /// Set once in the constructor, so every queued transaction gets the same callback; Dispose
        /// clears it.
        /// </summary>
        private Action<TransactionInfo> m_ResponseDelegate = null;
        /// <summary>
        /// Kept in constructor order. The sub-topology scan uses entry 0, so with no protocols that
        /// lookup throws inside the try and the scan returns false.
        /// </summary>
        private List<string> m_SupportedProtocols = null;

        public BaseChannel(string name, CommDTM dtm, params string[] supportedprotocols)
            :
            base(name, dtm, dtm.CommModule, dtm.BOModule, false, supportedprotocols)
        {
            m_ResponseDelegate = OnTransactionResponse;
            m_SupportedProtocols = new List<string>(supportedprotocols);
        }
        protected override void Dispose(bool Disposing)
        {
            m_ResponseDelegate = null;
            base.Dispose(Disposing);
        }
        public CommunicationComm CommModule
        {
            get
            {
                return (CommunicationComm)base.CommModule;
            }
        }
        public BaseBo BOModule
        {
            get
            {
                return (BaseBo)base.BOModule;
            }
        }
        public CommDTM DTMModule
        {
            get
            {
                return (CommDTM)base.DTMModule;
            }
        }
        /// <summary>
        /// Defaults to false, so sub-topology scan requests answer false unless a derived channel
        /// turns this on.
        /// </summary>
        protected bool SupportFdt12Scan
        {
            get;
            set;
        }
        /// <summary>
        /// Derived channels override this to run a scan; the base refuses every scan by returning
        /// false.
        /// </summary>
        protected virtual bool StartScan(string invokeid, string protocolid) { return false; }

        protected override bool Handle_OnConnectResponse(bool bResult, BaseConnectInfo CInfo)
        {
            return base.Handle_OnConnectResponse(bResult, CInfo);
        }
        protected override bool HandleIFdtCommunication_TransactionRequest(string invokeId, string fieldbusFrame)
        {
            bool returnvalue = false;
            // With any other converter the request is refused and nothing reaches CommModule.
            if (XMLConverter is BaseXMLConverter)
            {
                var result = XMLConverter.ConvertTransactionRequest(this, invokeId, fieldbusFrame) as TransactionInfo;
                returnvalue = (result != null);
                if (returnvalue)
                {
                    // The connection info is looked up from the request's CommRef before queuing,
                    // because CommModule receives only the TransactionInfo and the callback.
                    result.ConnectInfo = GetCommInfo(result.CommRef);
                    returnvalue = CommModule.TransactionRequest(result, m_ResponseDelegate);
                }
            }
            return returnvalue;
        }

        protected override bool HandleIFdtChannelSubTopology_ScanRequest(string invokeId)
        {
            bool returnvalue = false;

            try
            {
                Tracer.TraceIn();
                if (SupportFdt12Scan)
                {
                    returnvalue = StartScan(invokeId, m_SupportedProtocols[0]);
                }
                Tracer.TraceOut();
            }
            catch (Exception ex)
            {
                Tracer.Exception(TRACE_MODULE.COMMUNICATION, ex);
            }
            return returnvalue;
        }
        protected override bool HandleIFdtChannelScan_ScanRequest(string invokeId, string request)
        {
            bool returnvalue = false;

            try
            {
                Tracer.TraceIn();
                XmlFdtDocument doc = new XmlFdtDocument();
                // A null XmlResolver keeps LoadXml from fetching external DTDs or entities named
                // in the request.
                doc.XmlResolver = null;
                doc.LoadXml(request);
                var scanmode = doc.SelectSingleNode("//x:FDT/x:ScanMode") as System.Xml.XmlElement;
                if (scanmode != null)
                {
                    // A missing busCategory gives an empty string. That matches only if an empty
                    // protocol id is supported.
                    var protocolid = XmlFdtDocument.GetAttributeValue(scanmode, "fdt:busCategory", "");
                    if (m_SupportedProtocols.Contains(protocolid, StringComparer.OrdinalIgnoreCase))
                    {
                        returnvalue = StartScan(invokeId, protocolid);
                    }
                }
                Tracer.TraceOut();
            }
            catch (Exception ex)
            {
                Tracer.Exception(TRACE_MODULE.COMMUNICATION, ex);
            }
            return returnvalue;
        }
        protected virtual void OnTransactionResponse(TransactionInfo info)
        {
            // If no callback is registered for this CommRef, or the conversion fails, the response
            // is dropped without notice.
            Jigfdt.Fdt100.IFdtCommunicationEvents Handler = GetCommCallback(info.CommRef);
            if (Handler != null)
            {
                if (XMLConverter.ConvertTransactionResponse(info))
                {
                    Handler.OnTransactionResponse
                        (info.InvokeID, info.FieldbusFrameResponse);
                }
            }
        }
    }
}
