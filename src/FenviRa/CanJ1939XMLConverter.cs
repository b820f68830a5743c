/*
 * Translates J1939 addresses between the communication module's bus address and FDT XML documents.
 * ConnectRequest parses the bus address string as a serialized address line and writes its nine
 * fields as attributes of a ConnectRequest element. ConvertConnectRequest goes the other way: it
 * reads those attributes from an incoming frame into a CanConnectInfo that carries a
 * CanJ1939AddressInfo.
 */
using System;
using SELBERO.DTM.General;
using CWGenericBase;
using System.Xml;

namespace FenviRa
{
    public class CanJ1939XMLConverter : CanXMLConverter
    {
        public CanJ1939XMLConverter(string systemtag)
            : base(systemtag)
        {
            // Replaces the inherited start text with a header naming the PFJ1939 communication
            // schema; the closing text still comes from the base class.
            CXML_START = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" +
                "<FDT xmlns=\"x-schema:FDTPFJ1939CommunicationSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">\n";
        }

        public override string ConnectRequest()
        {
            string ret = "";

            // The bus address text must be in the "J1939|..." line form that SerializeToCSVLine
            // produces; positions it lacks leave their fields at 0.
            CanJ1939AddressInfo l_Address = new CanJ1939AddressInfo(CommModule.BusAddress.ToString());

            ret = CXML_START;

            ret += "<ConnectRequest " +
                            "arbitraryAddressCapable=\"" + l_Address.ArbitraryAddressCapable.ToString() + "\" " +
                            "industryGroup=\"" + l_Address.IndustryGroup.ToString() + "\" " +
                            "vehicleSystemInstance=\"" + l_Address.VehicleSystemInstance.ToString() + "\" " +
                            "vehicleSystem=\"" + l_Address.VehicleSystem.ToString() + "\" " +
                            "function=\"" + l_Address.Function.ToString() + "\" " +
                            "functionInstance=\"" + l_Address.FunctionInstance.ToString() + "\" " +
                            "eCUInstance=\"" + l_Address.ECUInstance.ToString() + "\" " +
                            "manufacturerCode=\"" + l_Address.ManufacturerCode.ToString() + "\" " +
                            "identityNumber=\"" + l_Address.IdentityNumber.ToString() + "\"" + 
                        "/>\n";

            ret += CXML_END;

            return ret;
        }

        /// <summary>
        /// Convert FDT connect request document -> connect info
        /// </summary>
        public override BaseConnectInfo ConvertConnectRequest(Jigfdt.Fdt100.IFdtCommunicationEvents callBack, string invokeId, string protocolId, string fieldbusFrame)
        {
            XmlFdtDocument document = new XmlFdtDocument();

            Byte arbitraryAddressCapable = 0;
            Byte industryGroup = 0;
            Byte vehicleSystemInstance = 0;
            Byte vehicleSystem = 0;
            Byte function = 0;
            Byte functionInstance = 0;
            Byte eCUInstance = 0;
            UInt16 manufacturerCode = 0;
            UInt32 identityNumber = 0;
            // With no resolver, external resources the document refers to are not fetched while
            // loading.
            document.XmlResolver = null;
            // Malformed XML throws XmlException here, before any connect info is built.
            document.LoadXml(fieldbusFrame);

            // Without this element, every field keeps its initial 0 and the returned connect info
            // carries an all-zero address.
            XmlElement nodeConnectRequest = document.SelectSingleNode("//x:FDT/x:ConnectRequest") as XmlElement;

            if (nodeConnectRequest != null)
            {
                // A missing attribute yields "", which is passed to the ToolFunctions converters
                // as is.
                arbitraryAddressCapable = ToolFunctions.ToByte(XmlFdtDocument.GetAttributeValue(nodeConnectRequest, "arbitraryAddressCapable", ""));
                industryGroup = ToolFunctions.ToByte(XmlFdtDocument.GetAttributeValue(nodeConnectRequest, "industryGroup", ""));
                vehicleSystemInstance = ToolFunctions.ToByte(XmlFdtDocument.GetAttributeValue(nodeConnectRequest, "vehicleSystemInstance", ""));
                vehicleSystem = ToolFunctions.ToByte(XmlFdtDocument.GetAttributeValue(nodeConnectRequest, "vehicleSystem", ""));
                function = ToolFunctions.ToByte(XmlFdtDocument.GetAttributeValue(nodeConnectRequest, "function", ""));
                functionInstance = ToolFunctions.ToByte(XmlFdtDocument.GetAttributeValue(nodeConnectRequest, "functionInstance", ""));
                eCUInstance = ToolFunctions.ToByte(XmlFdtDocument.GetAttributeValue(nodeConnectRequest, "eCUInstance", ""));
                manufacturerCode = ToolFunctions.ToUShort(XmlFdtDocument.GetAttributeValue(nodeConnectRequest, "manufacturerCode", ""));
                identityNumber = ToolFunctions.ToUInt(XmlFdtDocument.GetAttributeValue(nodeConnectRequest, "identityNumber", ""));
            }
            
            return new CanConnectInfo(
                callBack,
                invokeId,
                fieldbusFrame,
                new CanJ1939AddressInfo(
                    arbitraryAddressCapable,
                    industryGroup,
                    vehicleSystemInstance,
                    vehicleSystem,
                    function,
                    functionInstance,
                    eCUInstance,
                    manufacturerCode,
                    identityNumber));
        }
    }
}
