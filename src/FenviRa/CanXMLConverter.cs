/*
 * Builds and parses the FDT XML for CANopen communication in both directions. Frame wraps one
 * element between the header and CXML_END, Attr writes escaped attributes, and Parse returns the
 * first element under the FDT root. On the device side, TransactionRequest turns a transaction
 * into request XML, and ConvertTransactionResponse(info, response) copies the answer's error or
 * data back into it. On the channel side, ConvertTransactionRequest builds a transaction from
 * request XML, and ConvertTransactionResponse(info) writes the answer XML into
 * FieldbusFrameResponse. Connect requests and responses are converted the same way.
 */
using System;
using System.Xml;
using CWBaseDefinitions;
using CWGenericBase;
using SELBERO.DTM.Communication;
using SELBERO.DTM.General;

namespace FenviRa
{
    /// <summary>CANopen NMT commands (their command specifiers).</summary>
    public enum enumNMTType
    {
        /// <summary>
        /// ConvertTransactionRequest casts the nmtType number straight to this enum, so a number
        /// other than these five still becomes an enumNMTType value.
        /// </summary>
        Start = 1,
        Stop = 2,
        PreOperational = 128,
        ResetNode = 129,
        ResetCommunication = 130
    }

    /// <summary>
    /// FDT XML of the CAN protocols, both ways: connect (CANopen node id; J1939 in the subclass),
    /// SDO upload / download, NMT, PDO, EMCY subscribe / unsubscribe and EMCY messages. A
    /// response with an error attribute is a failed transaction.
    /// </summary>
    public class CanXMLConverter : BaseXMLConverter
    {
        public CanXMLConverter(string systemtag)
        {
            // Frame puts this header and the opening FDT element before every element it wraps.
            CXML_START = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" +
                "<FDT xmlns=\"x-schema:FDTCANopenCommunicationSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">\n";
        }

        private string Frame(string element)
        {
            // The result is the header, the element, a newline and then CXML_END.
            return CXML_START + element + "\n" + CXML_END;
        }
        private static string Attr(string name, object value)
        {
            // The leading space lets callers append attributes straight after an element name. The
            // value goes through Convert.ToString and then SecurityElement.Escape, so a null
            // becomes an empty value and &, <, >, " and ' become entities. For example,
            // Attr("index", (ushort)4096) gives ` index="4096"`.
            return " " + name + "=\"" + System.Security.SecurityElement.Escape(Convert.ToString(value)) + "\"";
        }
        private static XmlElement Parse(string xml)
        {
            // With no XmlResolver, LoadXml resolves no external DTDs or entities.
            var doc = new XmlFdtDocument { XmlResolver = null };
            doc.LoadXml(xml);
            // Returns null when the FDT element has no child element. Malformed XML throws an
            // XmlException from LoadXml.
            return doc.SelectSingleNode("//x:FDT/*") as XmlElement;
        }

        #region Connect
        public override string ConnectRequest()
        {
            // The bus address is turned into text and then into the byte sent as nodeId.
            return Frame("<ConnectRequest" + Attr("nodeId", ToolFunctions.ToByte(CommModule.BusAddress.ToString())) + "/>");
        }
        public override BaseConnectInfo ConvertConnectRequest(Jigfdt.Fdt100.IFdtCommunicationEvents callBack, string invokeId, string protocolId, string fieldbusFrame)
        {
            XmlElement e = Parse(fieldbusFrame);
            // A frame without nodeId passes "" on to ToByte.
            return new CanConnectInfo(callBack, invokeId, fieldbusFrame, ToolFunctions.ToByte(ToolFunctions.GetXmlAttribute(e, "nodeId", "")));
        }
        public override string ConnectResponse(BaseConnectInfo info, bool success, string reason)
        {
            // On success this writes the reference and no error attribute. On failure it writes
            // communicationReference="" plus error="reason".
            return Frame("<ConnectResponse" + Attr("communicationReference", success ? info.CommunicationReference : "") + (success ? "" : Attr("error", reason)) + "/>");
        }
        /// <summary>A refused connect is reported through OnConnectRequestFailed.</summary>
        public override bool ConvertConnectResponse(string response, out string communicationReference)
        {
            communicationReference = "";
            // This default reason stays when the XML is malformed or its element is not a
            // ConnectResponse.
            string reason = "Invalid connect response";
            try
            {
                XmlElement e = Parse(response);
                if (e != null && e.LocalName == "ConnectResponse")
                {
                    communicationReference = e.GetAttribute("communicationReference");
                    // GetAttribute returns "" for a missing attribute. A ConnectResponse with
                    // neither a reference nor an error therefore fails with an empty reason.
                    reason = e.GetAttribute("error");
                }
            }
            catch (XmlException)
            {
            }
            // Success is judged only by a non-empty reference. Any error attribute is ignored once
            // a reference is present.
            if (communicationReference == "")
            {
                ConnectRequestFailed(reason);
                return false;
            }
            return true;
        }
        #endregion

        #region Device side: request to XML, XML to answer
        public override string TransactionRequest(BaseTransactionInfo info, string communicationReference)
        {
            string cr = Attr("communicationReference", communicationReference);
            CanSDOUploadTransactionInfo up = info as CanSDOUploadTransactionInfo;
            CanSDODownloadTransactionInfo down = info as CanSDODownloadTransactionInfo;
            CanNMTTransactionInfo nmt = info as CanNMTTransactionInfo;
            // The first matching type wins, and a type none of the branches knows yields null.
            if (up != null)
                return Frame("<SDOUploadRequest" + cr + Attr("index", up.Index) + Attr("subIndex", up.SubIndex) + "/>");
            if (down != null)
                return Frame("<SDODownloadRequest" + cr + Attr("index", down.Index) + Attr("subIndex", down.SubIndex) + Attr("data", ToolFunctions.ByteToHexString(down.DataRequest)) + "/>");
            if (nmt != null)
                return Frame("<NMTRequest" + cr + Attr("nmtType", (int)nmt.NMTType) + "/>");
            if (info is CanPDOTransactionInfo)
                return Frame("<PDORequest" + cr + "/>");
            if (info is CanSubscribeTransactionInfo)
                return Frame("<SubscribeRequest" + cr + "/>");
            if (info is CanUnsubscribeTransactionInfo)
                return Frame("<UnsubscribeRequest" + cr + "/>");
            return null;
        }

        public override bool ConvertTransactionResponse(BaseTransactionInfo info, string response)
        {
            // Nothing catches an XmlException here, so malformed response text propagates to the
            // caller.
            XmlElement e = Parse(response);
            if (e == null)
            {
                // False only when there is no element. True means the answer was handled,
                // including a remote error.
                return false;
            }
            if (e.HasAttribute("error"))
            {
                // An error attribute marks the transaction as a remote error with its text, and
                // any data is then ignored.
                info.CommError = COMMUNICATION_ERROR.CW_COMM_REMOTE_ERROR;
                info.ErrorInfo = e.GetAttribute("error");
                return true;
            }
            // Data is read for every answer kind but is stored only for SDO upload and PDO
            // transactions. A missing attribute yields "".
            byte[] data = ToolFunctions.ConvertStringToByteArray(e.GetAttribute("data"));
            CanSDOUploadTransactionInfo up = info as CanSDOUploadTransactionInfo;
            if (up != null)
                up.SetDataResponse(data);
            CanPDOTransactionInfo pdo = info as CanPDOTransactionInfo;
            if (pdo != null)
                pdo.SetDataResponse(data);
            return true;
        }
        #endregion

        #region Channel side: XML to request, answer to XML
        public override BaseTransactionInfo ConvertTransactionRequest(CWChannel channel, string invokeId, string fieldbusFrame)
        {
            XmlElement e = Parse(fieldbusFrame);
            if (e == null)
            {
                // An empty frame and, through the switch below, an unknown element name both yield
                // null.
                return null;
            }
            string cr = e.GetAttribute("communicationReference");
            // Index and subIndex are parsed for every request kind, although only the SDO requests
            // use them.
            ushort index = ToolFunctions.ToUShort(e.GetAttribute("index"));
            byte sub = ToolFunctions.ToByte(e.GetAttribute("subIndex"));
            TransactionInfo info = null;
            switch (e.LocalName)
            {
                case "SDOUploadRequest": info = CanSDOUploadTransactionInfo.MakeTransaction(cr, index, sub); break;
                case "SDODownloadRequest": info = CanSDODownloadTransactionInfo.MakeTransaction(cr, index, sub, ToolFunctions.ConvertStringToByteArray(e.GetAttribute("data"))); break;
                case "NMTRequest": info = CanNMTTransactionInfo.MakeTransaction(cr, (enumNMTType)ToolFunctions.ToInt(e.GetAttribute("nmtType"))); break;
                case "PDORequest": info = CanPDOTransactionInfo.MakeTransaction(cr); break;
                case "SubscribeRequest": info = CanSubscribeTransactionInfo.MakeTransaction(cr); break;
                case "UnsubscribeRequest": info = CanUnsubscribeTransactionInfo.MakeTransaction(cr); break;
            }
            if (info != null)
            {
                // The caller's invokeId is stored on the transaction that was built.
                info.InvokeID = invokeId;
            }
            return info;
        }

        /// <summary>Builds the answer XML of info into its FieldbusFrameResponse.</summary>
        public override bool ConvertTransactionResponse(BaseTransactionInfo info)
        {
            var ti = info as TransactionInfo;
            if (ti == null)
            {
                // Only a TransactionInfo carries the CommRef and FieldbusFrameResponse used below.
                return false;
            }
            string attrs = Attr("communicationReference", ti.CommRef);
            // Either a communication error or an error text produces the error attribute. The text
            // is preferred, and otherwise the enum name is used.
            if (info.CommError != CommunicationError.COMMUNICATIONERROR_NONE || info.ErrorInfo != "")
            {
                attrs += Attr("error", info.ErrorInfo != "" ? info.ErrorInfo : info.CommError.ToString());
            }
            string element;
            CanSDOUploadTransactionInfo up = info as CanSDOUploadTransactionInfo;
            CanSDODownloadTransactionInfo down = info as CanSDODownloadTransactionInfo;
            CanPDOTransactionInfo pdo = info as CanPDOTransactionInfo;
            CanEMCYTransactionInfo emcy = info as CanEMCYTransactionInfo;
            // The first match wins in the order upload, download, PDO, then EMCY.
            if (up != null)
                element = "<SDOUploadResponse" + attrs + Attr("index", up.Index) + Attr("subIndex", up.SubIndex) + Attr("data", ToolFunctions.ByteToHexString(up.DataResponse)) + "/>";
            else if (down != null)
                element = "<SDODownloadResponse" + attrs + Attr("index", down.Index) + Attr("subIndex", down.SubIndex) + "/>";
            else if (pdo != null)
                element = "<PDOResponse" + attrs + Attr("data", ToolFunctions.ByteToHexString(pdo.DataResponse)) + "/>";
            else if (emcy != null)
                element = "<EMCYWrite" + Attr("emergencyErrorCode", emcy.ErrorCode) + Attr("errorRegister", emcy.ErrorRegister) +
                    Attr("manufacturerSpecificErrorCode", ToolFunctions.ByteToHexString(emcy.AdditionalErrorBytes)) + "/>";
            else
                element = "<" + info.GetType().Name.Replace("Can", "").Replace("TransactionInfo", "") + "Response" + attrs + "/>";
            ti.FieldbusFrameResponse = Frame(element);
            return true;
        }
        #endregion
    }
}
