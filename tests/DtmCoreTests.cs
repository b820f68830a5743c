/*
 * Checks the DTM without any channel: the dataset and function list built at start, the report of
 * a missing device list, a save and load round trip, device identification and parameter XML,
 * ToolFunctions conversions, J1939 NAME packing and the shipped device descriptor with its CAN
 * value list. Most tests start a DTM with TestContainer.StartDtm; two build it by hand because
 * they need another data folder or other components. Assertions on values show how the device
 * description's defaults and the node address string feed the data items.
 */
using System.IO;
using System.Linq;
using System.Xml;
using FenviRa;
using Jigfdt.Fdt100;
using SELBERO.DTM.General;
using SELBERO.PF.MWC25M.Dtm;
using SELBERO.PF.MWC25M.Dtm.DeviceDescription;
using Xunit;

namespace Tests
{
    public class DtmCoreTests
    {
        private const string J1939 = "DFD23F87-1FFD-445E-90E0-E0BDB6E480D2";

        [Fact]
        public void StartBuildsDatasetAndListsFunctions()
        {
            var dtm = TestContainer.StartDtm(new TestContainer());
            var doc = new XmlDocument();
            doc.LoadXml(((IDtm)dtm).GetFunctions(""));
            // Only functions flagged visible='1' are kept, in document order.
            var visible = doc.SelectNodes("//Function[@visible='1']/@functionId").Cast<XmlNode>().Select(n => n.Value);
            Assert.Equal(new[] { "100", "190" }, visible);
            // The trend cycle time starts at 2 straight after start.
            Assert.Equal(2, dtm.BOModule.GetDataItem<int>(VAR.VarTrendCycleTime).Value);
            // No upload has happened, so the online value shows "-/-".
            Assert.Equal("-/-", dtm.BOModule.GetDataItem<string>(VAR.VarDeviceName).ValueOnline);
            // the CAN value list gives the transmit PGN its default
            Assert.Equal(65280, dtm.BOModule.GetDataItem<int>(VAR.VarTransmitPGN).Value);
            // A default taken from the value list does not count as a change, so nothing is queued
            // for writing.
            Assert.False(dtm.BOModule.GetDataItem(VAR.VarTransmitPGN).HasToBeWritten);
        }

        [Fact]
        public void MissingDeviceListIsReported()
        {
            var container = new TestContainer();
            var dtm = new DtmMain();
            ((IDtm2)dtm).Environment2("Test.1", container, "");
            // A fresh, empty temporary folder, so DeviceList.xml cannot be found there.
            string empty = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            dtm.InitializeComponents(new DtmComm(), new DtmBo(empty));
            // InitNew fails and exactly one error names the missing file.
            Assert.False(((IDtm)dtm).InitNew("MWC25M-L2M-B16-V15"));
            Assert.Contains("DeviceList.xml", container.Errors.Single());
        }

        [Fact]
        public void ProjectDataComesBackInANewInstance()
        {
            var bo = TestContainer.StartDtm(new TestContainer()).BOModule;
            bo.GetDataItem<string>(VAR.VarFunctionTag).Value = "Tank 1";
            bo.GetDataItem<int>(VAR.VarTransmitPGN).Value = 65281;
            bo.GetDataItem<int>(VAR.VarLogMode).Value = 3;
            // The last field of the node address is the identity number; setting the address also
            // sets VarNodeIdentityNumber to 42.
            bo.GetDataItem<string>(VAR.VarNodeAddress).Value = "J1939|1|0|0|0|128|0|0|677|42";
            Assert.Equal(42, bo.GetDataItem<int>(VAR.VarNodeIdentityNumber).Value);
            // Saved through the DTM's IPersistXML and loaded into a second, independent DTM.
            string saved = ((IPersistXML)bo.DTMModule).SaveToXml();

            var loaded = TestContainer.StartDtm(new TestContainer());
            Assert.True(((IPersistXML)loaded).LoadFromXml(saved));
            var bo2 = loaded.BOModule;
            Assert.Equal("Tank 1", bo2.GetDataItem<string>(VAR.VarFunctionTag).Value);
            Assert.Equal(65281, bo2.GetDataItem<int>(VAR.VarTransmitPGN).Value);
            Assert.Equal(42, bo2.GetDataItem<int>(VAR.VarNodeIdentityNumber).Value);
            // The identity number survives both as its own item and inside the node address
            // string.
            Assert.EndsWith("|42", bo2.GetDataItem<string>(VAR.VarNodeAddress).Value);
            // the loaded log mode shows its fields
            Assert.True(bo2.GetDataItem(VAR.VarLogToleranceValue).IsVisible);
            Assert.False(bo2.GetDataItem(VAR.VarLogTimeInterval).IsVisible);
        }

        [Fact]
        public void IdentificationAndParameters()
        {
            var dtm = TestContainer.StartDtm(new TestContainer());
            // Request naming the device type by its VersionInformation name.
            string request = "<FDT xmlns=\"x-schema:FDTDeviceTypeIdentSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\"><fdt:DtmDeviceType><fdt:VersionInformation name=\"MWC25M-L2M-B16-V15\"/></fdt:DtmDeviceType></FDT>";
            var info = (IDtmInformation2)dtm;
            // The same request gives different identification XML per bus category GUID.
            Assert.Contains("canident:function=\"128\"", info.GetDeviceIdentificationInformation(request, J1939));
            Assert.Contains("canident:productCode=\"25\"", info.GetDeviceIdentificationInformation(request, "9A8863B0-AF3D-4107-A21E-93344CC6C6B0"));
            string canopen = info.GetDeviceIdentificationInformation(request, "5ACF9421-8950-4d76-845D-0DBA019A4944");
            Assert.Contains("fdt:manufacturerId=\"677\"", canopen);
            Assert.Contains("fdt:busCategory=\"5ACF9421-8950-4d76-845D-0DBA019A4944\"", canopen);
            // The empty GUID gets an empty string instead of XML.
            Assert.Equal("", info.GetDeviceIdentificationInformation(request, "00000000-0000-0000-0000-000000000000"));

            string parameters = ((IDtmParameter)dtm).GetParameters("");
            Assert.Contains("manufacturerCode=\"677\" identityNumber=\"0\"", parameters);
            // Changing identityNumber from 0 to 7 in the parameter XML writes through to the node
            // address and the identity number item.
            Assert.True(((IDtmParameter)dtm).SetParameters("", parameters.Replace("identityNumber=\"0\"", "identityNumber=\"7\"")));
            Assert.Equal("J1939|1|0|0|0|128|0|0|677|7", dtm.BOModule.GetDataItem<string>(VAR.VarNodeAddress).Value);
            Assert.Equal(7, dtm.BOModule.GetDataItem<int>(VAR.VarNodeIdentityNumber).Value);
        }

        [Fact]
        public void ToolFunctionConversions()
        {
            // Hex with a 0x prefix is parsed; text that is not a number gives 0.
            Assert.Equal(31, "0x1F".ToInt());
            Assert.Equal(0, "abc".ToInt());
            // 300 does not fit a byte and wraps to 300 - 256 = 44.
            Assert.Equal((byte)44, ToolFunctions.ToByte("300"));
            // A comma is accepted as the decimal separator.
            Assert.Equal(1.5f, "1,5".ToFloatCommaOrPoint());
            Assert.Equal(0x1234, ((byte)0x12).MakeWord(0x34));
            Assert.Equal("0A10FF", ToolFunctions.ByteToHexString(ToolFunctions.ConvertStringToByteArray("0a 10 ff")));
            // Enum names are matched without regard to case; an unknown name gives the default
            // passed in.
            Assert.Equal(System.DayOfWeek.Friday, "friday".ParseEnum(System.DayOfWeek.Monday));
            Assert.Equal(System.DayOfWeek.Monday, "nonsense".ParseEnum(System.DayOfWeek.Monday));
            byte b = 0xFF;
            // Bits 2 to 4 inclusive are set to 0: 0xFF with mask 0x1C cleared gives 0xE3.
            ToolFunctions.PutBitRange(ref b, 2, 4, 0);
            Assert.Equal(0xE3, b);
            // 0xB4 is 10110100; bits 2 to 4 are 1, 0, 1, that is 5.
            Assert.Equal(5, ToolFunctions.GetBitRange(0xB4, 2, 4));
            // The "|" separated argument string fills the placeholders of the message text.
            Assert.Equal("The device X is not compatible: bad", ToolFunctions.GetLabel(new SELBERO.Language.DianavLoc(Path.Combine(Dir, "Language.xml")), "GLOBAL", "MsgDeviceNotCompatible", "", "X|bad", false));
        }

        [Fact]
        public void J1939NamePackingAndCsvRoundTrip()
        {
            var address = new CanJ1939AddressInfo(1, 2, 3, 4, 128, 5, 6, 677, 0x12345);
            // The first bytes carry the 21-bit identity 0x12345 low byte first (0x45, 0x23, low
            // bits 0x01), then 677 = 0x2A5 in the next 11 bits: its low 3 bits 101 give 0xA0 |
            // 0x01 = 0xA1, and 677 >> 3 = 0x54.
            Assert.Equal(new byte[] { 0x45, 0x23, 0xA1, 0x54, 0x2E, 0x80, 0x08, 0xA3 }, address.J1939Name);
            // Identities that differ only in high bits still give different hash keys.
            Assert.NotEqual(address.Hashkey, new CanJ1939AddressInfo(1, 2, 3, 4, 128, 5, 6, 677, 0x2345).Hashkey);
            string line = address.SerializeToCSVLine();
            // The CSV line writes the identity in decimal, 0x12345 = 74565, and parses back to an
            // equal address.
            Assert.Equal("J1939|1|2|3|4|128|5|6|677|74565", line);
            Assert.True(address.IsEqual(new CanJ1939AddressInfo(line)));
        }

        /// <summary>
        /// The data folder of a fresh DtmMain, where the shipped DeviceList.xml and language files
        /// are found.
        /// </summary>
        private static string Dir { get { return new DtmMain().DtmDataPath; } }

        [Fact]
        public void ShippedDescriptorAttributesAreParsed()
        {
            var list = new MWD25MDeviceDescriptorList(Dir, null);
            var d = (MWD25MDeviceDescriptor)list.GetDescriptionByName("MWC25M-L2M-B16-V15");
            Assert.Equal(enumOutputKind.Analog, d.OutputType2);
            Assert.False(d.ProgrammingButtonsLocked);

            // a device list in another folder gets its own value list of the same name
            string other = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            File.Copy(Path.Combine(Dir, "DeviceList.xml"), Path.Combine(other, "DeviceList.xml"));
            // Index 22528 is 0x5800, subindex 1; this copy raises the default of that entry to
            // 65281.
            File.WriteAllText(Path.Combine(other, "MWC25M-L2M-B16-V15.csv"), "Index;Subindex;Default;Min;Max\n22528;1;65281;65280;65535\n");
            var d2 = (MWD25MDeviceDescriptor)new MWD25MDeviceDescriptorList(other, null).GetDescriptionByName("MWC25M-L2M-B16-V15");
            string key = SELBERO.PROTOCOL.CAN.Cmds.CanBaseCmd.GetHashKey(0x5800, 1);
            // Each descriptor reads the value list next to its own device list, so the shipped one
            // keeps 65280 and the copy gets 65281.
            Assert.Equal(new[] { "65280", "65281" }, new[] { d.CanValueList[key].DefaultValue, d2.CanValueList[key].DefaultValue });
        }
    }
}
