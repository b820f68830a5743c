/*
 * Supplies the CAN-specific parts of a DTM on top of DeviceDTM. It turns the stored user-defined
 * bus extension variable into bus XML for the frame, and parses the frame's XML back into that
 * variable. It also answers device-identification requests from descriptor values and ties
 * communication release to CanDeviceComm's EMCY unsubscribe. The extension variable holds either a
 * plain node id or a CSV line starting with "J1939|", and that prefix picks the XML format in both
 * directions. Release starts in IDtm.PrepareToReleaseCommunication, which may leave the base
 * release for DoPrepareToReleaseCommunication to run once the unsubscribe answers.
 */
using System;
using CWGenericBase;
using SELBERO.DTM.General;
using System.Xml;
using SELBERO.DTM.BusinessObject;
using Jigfdt.Fdt100;

using SELBERO.DTM.Dtm;
using FenviRa;
using SELBERO.DTM.DataItems;
using System.Runtime.InteropServices;
using SELBERO.DTM.Communication;
using SELBERO.PROTOCOL.CAN.Communication;
using SELBERO.PROTOCOL.CAN.DeviceDescription;
using SELBERO.DTM.DeviceDescription;

namespace SELBERO.PROTOCOL.CAN.Dtm
{
    /// <summary>
    /// Base DTM for CAN devices. It builds and reads the user-defined bus XML and answers
    /// device-identification requests for CANopen, J1939 and one more CAN protocol id.
    /// </summary>
    [ComVisible(true)]
    public abstract class CanDeviceDTM
        : DeviceDTM, IDtm
    {        
        #region constructor
        public CanDeviceDTM()
        {
        }
        #endregion

        /// <summary>
        /// Lets CanDeviceComm reach the base release step once its unsubscribe transaction has
        /// answered.
        /// </summary>
        internal void DoPrepareToReleaseCommunication()
        {
            // Goes straight to DeviceDTM's release step through base. By the time this runs, the
            // unsubscribe has already answered.
            base.PrepareToReleaseCommunication();
        }

        public override string GetUserDefinedBusAddressInfo()
        {
            // Builds the user-defined bus XML from the stored extension variable. A value starting
            // with "J1939|" is a J1939 CSV line and gives J1939 NAME attributes. Any other value
            // is used as the CANopen node id.
            string strResult = "";
            // With no extension variable the CANopen branch runs with node id "0".
            string strCsvLine = "0";
            DataItem item = this.BOModule.GetExtensionVar(enumExtensionVariable.FlatDevice_UserdefinedBusinformation);
            if (item != null)
            {
                // In the CANopen branch this text becomes the canNodeID attribute exactly as
                // stored, so a stored "5" gives canNodeID="5".
                strCsvLine = item.ValueString;
            }
            // The prefix test is case-sensitive, so a value starting with "j1939|" is written out
            // as a CANopen node id.
            if(strCsvLine.StartsWith("J1939|"))
            {
                // CanJ1939AddressInfo parses the whole line, prefix included. This reverses
                // HandleIDtmParameter_SetParameters, which builds the line with
                // SerializeToCSVLine.
                FenviRa.CanJ1939AddressInfo J1939AddrInfo = new FenviRa.CanJ1939AddressInfo(strCsvLine);
                // Each NAME field is written with its ToString(). The baud rate list and the empty
                // Device element are the same in both branches; only the schema and the
                // NetworkManagement attributes differ.
                strResult = @"<cop:DeviceList xmlns:cop=""x-schema:FDTPFJ1939ParameterSchema.xml"">
 <cop:NetworkManagement arbitraryAddressCapable=""" + J1939AddrInfo.ArbitraryAddressCapable.ToString() + @""" industryGroup=""" + J1939AddrInfo.IndustryGroup.ToString() + @""" vehicleSystemInstance=""" + J1939AddrInfo.VehicleSystemInstance.ToString() + @""" vehicleSystem=""" + J1939AddrInfo.VehicleSystem.ToString() + @""" function=""" + J1939AddrInfo.Function.ToString() + @""" functionInstance=""" + J1939AddrInfo.FunctionInstance.ToString() + @""" eCUInstance=""" + J1939AddrInfo.ECUInstance.ToString() + @""" manufacturerCode=""" + J1939AddrInfo.ManufacturerCode.ToString() + @""" identityNumber=""" + J1939AddrInfo.IdentityNumber.ToString() + @""">
  <cop:SupportedBaudRates>
   <cop:BaudRate baudRateValue=""10Kbps""/>
   <cop:BaudRate baudRateValue=""20Kbps""/>
   <cop:BaudRate baudRateValue=""50Kbps""/>
   <cop:BaudRate baudRateValue=""125Kbps""/>
   <cop:BaudRate baudRateValue=""250Kbps""/>
   <cop:BaudRate baudRateValue=""500Kbps""/>
   <cop:BaudRate baudRateValue=""800Kbps""/>
   <cop:BaudRate baudRateValue=""1000Kbps""/>
  </cop:SupportedBaudRates>
 </cop:NetworkManagement>
 <cop:Device>
 </cop:Device>
</cop:DeviceList>
";
            }
            else
            {
                // The remaining CANopen NetworkManagement flags are fixed: bootUpSlave is 1 and
                // the other five flags are 0.
                strResult = @"<cop:DeviceList xmlns:cop=""x-schema:FDTCANopenParameterSchema.xml"">
 <cop:NetworkManagement canNodeID=""" + strCsvLine + @""" bootUpSlave=""1"" dynamicChannels=""0"" groupMessaging=""0"" lssSupported=""0"" sdoRequestingDevice=""0"" selfStartingDevice=""0"">
  <cop:SupportedBaudRates>
   <cop:BaudRate baudRateValue=""10Kbps""/>
   <cop:BaudRate baudRateValue=""20Kbps""/>
   <cop:BaudRate baudRateValue=""50Kbps""/>
   <cop:BaudRate baudRateValue=""125Kbps""/>
   <cop:BaudRate baudRateValue=""250Kbps""/>
   <cop:BaudRate baudRateValue=""500Kbps""/>
   <cop:BaudRate baudRateValue=""800Kbps""/>
   <cop:BaudRate baudRateValue=""1000Kbps""/>
  </cop:SupportedBaudRates>
 </cop:NetworkManagement>
 <cop:Device>
 </cop:Device>
</cop:DeviceList>
";
            }

            return strResult;
        }

        protected override bool CalculateParameters(ref ParameterInfo ParameterInfo)
        {
            // The base result is returned unchanged. This override only adds the user-defined bus
            // info.
            bool bResult = base.CalculateParameters(ref ParameterInfo);

            // These two lines run whether or not the base call succeeded, so the bus XML is always
            // attached to the parameter info.
            ParameterInfo.UseUserDefinedBus = true;
            ParameterInfo.UserDefinedBus = GetUserDefinedBusAddressInfo();

            return bResult;
        }

        #region IDtm2 Implement
        protected override string HandleIDtmInformation2_GetDeviceIdentificationInformation(string request, string protocolId)
        {
            // An unknown protocolId returns an empty string, not an empty FDT document.
            string strResult = "";
            // Only this branch compares case-insensitively. The other two ids must match exactly,
            // including case.
            if (string.Compare(protocolId, "9A8863B0-AF3D-4107-A21E-93344CC6C6B0", true) == 0)
            {
                // The header is written first and the DeviceIdentifications element is closed at
                // the end, with at most one DeviceIdentification in between.
                strResult = @"<?xml version=""1.0"" ?>
<FDT xmlns=""x-schema:FDTPFCANopenDeviceTypeIdentSchema.xml"" xmlns:canident=""x-schema:FDTPFCANopenIdentSchema.xml"" xmlns:fdt=""x-schema:FDTDataTypesSchema.xml"">
 <DeviceIdentifications fdt:busCategory=""9A8863B0-AF3D-4107-A21E-93344CC6C6B0"" >
";

                XmlSeeker xpath = new XmlSeeker(request);
                XmlNode targetNode = null;

                // The name attribute of VersionInformation in the request is matched against this
                // DTM's descriptor names with GetDescriptionByName. All three branches use the
                // same XPath.
                targetNode = xpath.SelectSingleNode("//x:FDT/fdt:DtmDeviceType/fdt:VersionInformation/@name");
                if (targetNode != null)
                {
                    // The cast throws InvalidCastException if the named descriptor is not a
                    // CanDeviceDescriptor.
                    CanDeviceDescriptor deviceDescriptor = (CanDeviceDescriptor)this.BOModule.DeviceDescriptorList.GetDescriptionByName(targetNode.Value);
                    if (deviceDescriptor != null)
                    {
                        // Manufacturer and product code come from the base fields ManufacturerId
                        // and DeviceTypeId. VendorId is not used in this branch.
                        strResult += @"   <DeviceIdentification canident:idDTMSupportLevel=""specificSupport"" >
     <IdBusProtocol canident:busProtocol=""protocol_CANopen"" />
     <IdManufacturer fdt:manufacturerId=""" + deviceDescriptor.ManufacturerId + @""" />
     <IdProductCode canident:productCode=""" + deviceDescriptor.DeviceTypeId + @""" />
";
                        // With more than one sub device type, the revision is given as a regular
                        // expression of alternatives. For example, ids 1, 2 and 5 give
                        // \b(1|2|5)\b. With one id or fewer, the plain SubDeviceTypeId string is
                        // written.
                        if(deviceDescriptor.SubDeviceTypeIdList != null && deviceDescriptor.SubDeviceTypeIdList.Count > 1)
                        {
                            string strSubDeviceType = "";
                            foreach (uint item in deviceDescriptor.SubDeviceTypeIdList)
                            {
                                strSubDeviceType += (strSubDeviceType != "" ? "|" : "") + item.ToString();
                            }

                            strSubDeviceType = @"\b("+strSubDeviceType+@")\b";
                            strResult += @"     <IdRevision>
        <canident:RegExpr match = '" + strSubDeviceType + @"'/>
     </IdRevision>
";
                        }
                        else
                        {
                            // The raw SubDeviceTypeId text is written here. A single id therefore
                            // keeps its exact spelling, and an empty SubDeviceTypeId, whose list
                            // keeps the default {0}, gives revisionNumber="".
                            strResult += @"     <IdRevision canident:revisionNumber=""" + deviceDescriptor.SubDeviceTypeId + @""" />
";
                        }

                        strResult += @"   </DeviceIdentification>
";
                    }
                }

                // The closing tags are always appended, so a missing name or descriptor gives an
                // empty DeviceIdentifications list.
                strResult += @"  </DeviceIdentifications>
</FDT>";
            }
            else if (protocolId == "5ACF9421-8950-4d76-845D-0DBA019A4944")
            {
                // This branch writes no IdBusProtocol element and binds the FDTCANopen ident
                // schemas instead of the FDTPFCANopen ones.
                strResult = @"<?xml version=""1.0"" ?>
<FDT xmlns=""x-schema:FDTCANopenDeviceTypeIdentSchema.xml"" xmlns:canident=""x-schema:FDTCANopenIdentSchema.xml"" xmlns:fdt=""x-schema:FDTDataTypesSchema.xml"">
 <DeviceIdentifications fdt:busCategory=""5ACF9421-8950-4d76-845D-0DBA019A4944"" >
";

                XmlSeeker xpath = new XmlSeeker(request);
                XmlNode targetNode = null;

                targetNode = xpath.SelectSingleNode("//x:FDT/fdt:DtmDeviceType/fdt:VersionInformation/@name");
                if (targetNode != null)
                {
                    // Only base DeviceDescriptor members are read, so no cast is needed and any
                    // descriptor type is accepted.
                    DeviceDescriptor deviceDescriptor = this.BOModule.DeviceDescriptorList.GetDescriptionByName(targetNode.Value);
                    if (deviceDescriptor != null)
                    {
                        strResult += @"   <DeviceIdentification canident:idDTMSupportLevel=""specificSupport"" >
     <IdManufacturer fdt:manufacturerId=""" + deviceDescriptor.ManufacturerId + @""" />
     <IdProductCode canident:productCode=""" + deviceDescriptor.DeviceTypeId + @""" />
     <IdRevision canident:revisionNumber=""" + deviceDescriptor.SubDeviceTypeId + @""" />
   </DeviceIdentification>
";
                    }
                }

                strResult += @"  </DeviceIdentifications>
</FDT>";
            }
            else if (protocolId == "DFD23F87-1FFD-445E-90E0-E0BDB6E480D2")
            {
                // This branch builds the identification from the J1939 NAME fields stored on the
                // descriptor and marks it protocol_J1939.
                strResult = @"<?xml version=""1.0"" ?>
<FDT xmlns=""x-schema:FDTPFJ1939DeviceTypeIdentSchema.xml"" xmlns:canident=""x-schema:FDTPFJ1939IdentSchema.xml"" xmlns:fdt=""x-schema:FDTDataTypesSchema.xml"">
 <DeviceIdentifications fdt:busCategory=""DFD23F87-1FFD-445E-90E0-E0BDB6E480D2"" >
";

                XmlSeeker xpath = new XmlSeeker(request);
                XmlNode targetNode = null;

                targetNode = xpath.SelectSingleNode("//x:FDT/fdt:DtmDeviceType/fdt:VersionInformation/@name");
                if (targetNode != null)
                {
                    // Same cast as the first branch. A descriptor of another type throws here, and
                    // this method does not catch it.
                    CanDeviceDescriptor deviceDescriptor = (CanDeviceDescriptor)this.BOModule.DeviceDescriptorList.GetDescriptionByName(targetNode.Value);
                    if (deviceDescriptor != null)
                    {
                        // IdManufacturer takes VendorId here, where the other branches use
                        // ManufacturerId. The identity number is given as the pattern ".*", so any
                        // identity number matches.
                        strResult += @"   <DeviceIdentification canident:idDTMSupportLevel=""specificSupport"" >
     <IdBusProtocol canident:busProtocol=""protocol_J1939"" />
     <IdArbitraryAddressCapable canident:arbitraryAddressCapable=""" + deviceDescriptor.ArbitraryAddressCapable.ToString() + @""" />
     <IdIndustryGroup canident:industryGroup=""" + deviceDescriptor.IndustryGroup.ToString() + @""" />
     <IdVehicleSystemInstance canident:vehicleSystemInstance=""" + deviceDescriptor.VehicleSystemInstance.ToString() + @""" />
     <IdVehicleSystem canident:vehicleSystem=""" + deviceDescriptor.VehicleSystem.ToString() + @""" />
     <IdFunction canident:function=""" + deviceDescriptor.Function.ToString() + @""" />
     <IdFunctionInstance canident:functionInstance=""" + deviceDescriptor.FunctionInstance.ToString() + @""" />
     <IdECUInstance canident:eCUInstance=""" + deviceDescriptor.ECUInstance.ToString() + @""" />
     <IdManufacturer fdt:manufacturerId=""" + deviceDescriptor.VendorId.ToString() + @""" />
     <IdIdentityNumber>
  <canident:RegExpr match="".*""/>
     </IdIdentityNumber>
     <IdProductCode canident:productCode=""" + deviceDescriptor.DeviceTypeId + @""" />
     <IdRevision canident:revisionNumber=""" + deviceDescriptor.SubDeviceTypeId + @""" />
   </DeviceIdentification>
";
                    }
                }

                strResult += @"  </DeviceIdentifications>
</FDT>";
            }

            return strResult;
        }

        /// <summary>
        /// Writes the NetworkManagement attributes from the frame's XML back into the extension
        /// variable. The stored value's prefix, not the incoming XML, decides whether J1939 or
        /// CANopen parsing is used.
        /// </summary>
        protected override bool HandleIDtmParameter_SetParameters(string parameterPath, string FdtXmlDocument)
        {
            // Base handling runs first, and its result is returned unless the parsing below
            // throws.
            bool bResult = base.HandleIDtmParameter_SetParameters(parameterPath, FdtXmlDocument);

            // Only a string-typed extension variable is updated. Other types are left unchanged.
            DataItem<string> item = this.BOModule.GetExtensionVar(enumExtensionVariable.FlatDevice_UserdefinedBusinformation) as DataItem<string>;
            if (item != null)
            {
                // On a parse or conversion error the stored value stays unchanged and false is
                // returned.
                try
                {
                    // A null stored value throws here and is caught below, so the method returns
                    // false. The stored prefix also means a stored node id always goes through the
                    // CANopen parser, whatever schema the incoming XML uses.
                    if (item.Value.StartsWith("J1939|"))
                    {
                        // Binding cop to the J1939 parameter schema means the cop: steps in the
                        // path below match only elements in that namespace.
                        XmlFdtDocument docXml = new XmlFdtDocument(
                            "cop",
                            "x-schema:FDTPFJ1939ParameterSchema.xml");
                        docXml.LoadXml(FdtXmlDocument);
                        // If the path is not found, nothing is stored and the base result is
                        // returned.
                        XmlElement element = docXml.SelectSingleNode("//x:FDT/x:DtmDevice/x:BusInformation/x:UserDefinedBus/cop:DeviceList/cop:NetworkManagement") as XmlElement;
                        if (element != null)
                        {
                            byte arbitraryAddressCapable = 0;
                            byte industryGroup = 0;
                            byte vehicleSystemInstance = 0;
                            byte vehicleSystem = 0;
                            byte function = 0;
                            byte functionInstance = 0;
                            byte ecuInstance = 0;
                            ushort manufacturerCode = 0;
                            uint identityNumber = 0;

                            // A missing attribute reaches the ToolFunctions conversion as "", so
                            // its result decides the stored field.
                            arbitraryAddressCapable = ToolFunctions.ToByte(XmlFdtDocument.GetAttributeValue(element, "arbitraryAddressCapable", ""));
                            industryGroup = ToolFunctions.ToByte(XmlFdtDocument.GetAttributeValue(element, "industryGroup", ""));
                            vehicleSystemInstance = ToolFunctions.ToByte(XmlFdtDocument.GetAttributeValue(element, "vehicleSystemInstance", ""));
                            vehicleSystem = ToolFunctions.ToByte(XmlFdtDocument.GetAttributeValue(element, "vehicleSystem", ""));
                            function = ToolFunctions.ToByte(XmlFdtDocument.GetAttributeValue(element, "function", ""));
                            functionInstance = ToolFunctions.ToByte(XmlFdtDocument.GetAttributeValue(element, "functionInstance", ""));
                            ecuInstance = ToolFunctions.ToByte(XmlFdtDocument.GetAttributeValue(element, "eCUInstance", ""));
                            // These two fields are wider than a byte, so they use ToUShort and
                            // ToUInt.
                            manufacturerCode = ToolFunctions.ToUShort(XmlFdtDocument.GetAttributeValue(element, "manufacturerCode", ""));
                            identityNumber = ToolFunctions.ToUInt(XmlFdtDocument.GetAttributeValue(element, "identityNumber", ""));

                            // All nine fields are packed together, so every update rewrites the
                            // whole stored line.
                            CanJ1939AddressInfo J1939AddrInfo = new CanJ1939AddressInfo(arbitraryAddressCapable, industryGroup, vehicleSystemInstance, vehicleSystem, function, functionInstance, ecuInstance, manufacturerCode, identityNumber);
                            // Stores the J1939 info as a CSV line, the same format
                            // GetUserDefinedBusAddressInfo reads back.
                            item.Value = J1939AddrInfo.SerializeToCSVLine();
                        }
                    }
                    else
                    {
                        // Same element path as the J1939 branch, but here cop is bound to the
                        // CANopen parameter schema.
                        XmlFdtDocument docXml = new XmlFdtDocument(
                            "cop",
                            "x-schema:FDTCANopenParameterSchema.xml");
                        docXml.LoadXml(FdtXmlDocument);
                        XmlElement element = docXml.SelectSingleNode("//x:FDT/x:DtmDevice/x:BusInformation/x:UserDefinedBus/cop:DeviceList/cop:NetworkManagement") as XmlElement;
                        if (element != null)
                        {
                            // A missing canNodeID attribute stores an empty string.
                            item.Value = XmlFdtDocument.GetAttributeValue(element, "canNodeID", "");
                        }
                    }
                }
                catch (Exception)
                {
                    // Only an exception sets false. A missing NetworkManagement element still
                    // returns the base result.
                    bResult = false;
                }
            }

            return bResult;
        }

        /// <summary>
        /// Tries the CAN unsubscribe first. The base release runs at once only when there is no
        /// CanDeviceComm or the unsubscribe request returned false. Otherwise it runs later, from
        /// CanDeviceComm's transaction response.
        /// </summary>
        bool IDtm.PrepareToReleaseCommunication()
        {
            bool bResult = false;

            // The unsubscribe is tried only when CommModule is a CanDeviceComm. Any other
            // communication module goes straight to the base release.
            if (this.CommModule is CanDeviceComm)
            {
                // CanDeviceComm returns false when it has no EMCY support, which leads to the
                // immediate base release below.
                bResult = ((CanDeviceComm)(this.CommModule)).PrepareToReleaseCommunication();
            }

            if (!bResult)
            {
                bResult = base.PrepareToReleaseCommunication();
            }

            // True means either that the unsubscribe request was accepted or that the base release
            // returned true. The caller cannot tell which.
            return bResult;
        }
        #endregion
    }
}
