/*
 * Drives a DTM against a simulated MWC25M sensor over a CAN channel object and checks the online
 * path end to end: connect and identity check, EMCY subscription, connect upload, download,
 * out-of-range writes, release and scan. Most tests create the channel with CanChannel.Create,
 * attach it through IDtm.SetCommunication, call ConnectRequest and then poll with the shared Wait
 * helper, because results arrive after the call returns. The last two tests skip the channel and
 * feed hand-made SDO upload transactions into single CAN commands, which shows how raw
 * little-endian bytes become data item values and how values become download bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using CWGenericBase;
using FenviRa;
using FrameStandIn;
using Jigfdt.Fdt100;
using SELBERO.PF.MWC25M.Dtm;
using SELBERO.PF.MWC25M.Dtm.Cmds;
using SELBERO.PROTOCOL.CAN.Cmds;
using SELBERO.PROTOCOL.CAN.Communication;
using Xunit;
using static Tests.TestContainer;

namespace Tests
{
    // The DTM through the CAN channel stand-in to the sensor stand-in, as the frame joins them.
    public class ChannelTests
    {
        /// <summary>
        /// Bus category GUID that is put into scan requests and is expected back unchanged in every
        /// scan result.
        /// </summary>
        private const string J1939 = "DFD23F87-1FFD-445E-90E0-E0BDB6E480D2";
        /// <summary>
        /// Composite format string; {0} takes the bus category, which sits in the fdt namespace as
        /// the busCategory attribute of ScanMode.
        /// </summary>
        private const string ScanXml = "<FDT xmlns=\"x-schema:FDTScanSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\"><ScanMode fdt:busCategory=\"{0}\"/></FDT>";

        /// <summary>
        /// Online value as a string; "-/-" means nothing has been uploaded yet, and several waits
        /// below poll until it changes.
        /// </summary>
        private static string Online(DtmMain dtm, VAR var) { return Convert.ToString(dtm.BOModule.GetDataItem(var).ValueObjectOnline); }

        // A DTM connected to a sensor, online and with the connect upload through.
        private static DtmMain Connect(TestContainer c, CanChannel ch, Action<DtmMain> beforeConnect = null)
        {
            var dtm = TestContainer.StartDtm(c);
            // Runs before the channel is attached, so any offline edit it makes is already in the
            // dataset when the connect compares and uploads.
            beforeConnect?.Invoke(dtm);
            ((IDtm)dtm).SetCommunication(ch);
            Assert.True(((IDtm)dtm).ConnectRequest());
            // ConnectRequest only starts the connection, so being online is polled rather than
            // asserted.
            Wait(() => dtm.BOModule.IsOnline, "online");
            // Operation hours serve as the marker that the connect upload has finished; Connect
            // returns only after that.
            Wait(() => Online(dtm, VAR.VarOperationHours) != "-/-", "connect upload");
            return dtm;
        }

        [Fact]
        public void ConnectSubscribesEmcyAndEmcyArrives()
        {
            var ch = CanChannel.Create(new MWC25MSensor());
            var dtm = Connect(new TestContainer(), ch);
            // The EMCY is raised only after the DTM has subscribed; a frame raised earlier would
            // have no subscriber to reach.
            Wait(() => ch.Comm.Subscribers.Count == 1, "subscribed");
            ch.RaiseEmcy(0x5000, 0x01, new byte[] { 0x12, 0x34 });
            var comm = (CanDeviceComm)dtm.CommModule;
            Wait(() => comm.CanEMCYList.Count == 1, "EMCY");
            var e = comm.CanEMCYList[0];
            // 0x5000 is 20480, the register is 1, and the bytes 0x12 and 0x34 join as "18,52".
            Assert.Equal("20480 1 18,52", e.ErrorCode + " " + e.ErrorRegister + " " + string.Join(",", e.AdditionalErrorBytes));
        }

        [Fact]
        public void WrongIdentityNumberIsRefused()
        {
            var c = new TestContainer();
            var dtm = TestContainer.StartDtm(c);
            // The last CSV field is the identity number 5, but the sensor reports identity number
            // 0 in its scan result, so the connect must fail.
            dtm.BOModule.GetDataItem<string>(VAR.VarNodeAddress).Value = "J1939|1|0|0|0|128|0|0|677|5";
            ((IDtm)dtm).SetCommunication(CanChannel.Create(new MWC25MSensor()));
            Assert.True(((IDtm)dtm).ConnectRequest());
            // ConnectRequest still returned true; the refusal only shows up later as this error
            // text, which is matched exactly as the DTM emits it, spelling included.
            Wait(() => c.Errors.Contains("Conncection with device failed. Device not found."), "refusal message");
            Assert.False(dtm.BOModule.IsOnline);
            Assert.False(dtm.CommModule.IsConnected);
        }

        [Fact]
        public void ReleaseUnsubscribesAndResetsOnlineValues()
        {
            var ch = CanChannel.Create(new MWC25MSensor());
            var dtm = Connect(new TestContainer(), ch);
            Wait(() => ch.Comm.Subscribers.Count == 1, "subscribed");
            // Release must remove the EMCY subscription and reset online values to "-/-", as the
            // asserts below check.
            Assert.True(((IDtm)dtm).PrepareToReleaseCommunication());
            Wait(() => !dtm.BOModule.IsOnline, "offline");
            Assert.Empty(ch.Comm.Subscribers);
            Assert.False(dtm.CommModule.IsConnected);
            Assert.Equal("-/-", Online(dtm, VAR.VarDeviceName));
        }

        [Fact]
        public void ScanReportsTheSensor()
        {
            var ch = CanChannel.Create(new MWC25MSensor());
            var results = new List<string>();
            ch.ScanFinished += xml => { lock (results) results.Add(xml); };
            // Scans go through two interfaces: IFdtChannelScan with request XML, and
            // IFdtChannelSubTopology without it.
            Assert.True(((IFdtChannelScan)ch).ScanRequest("s1", string.Format(ScanXml, J1939)));
            Assert.True(((IFdtChannelSubTopology)ch).ScanRequest("s2"));
            // The empty GUID is not the J1939 category, so this request is refused and yields no
            // result; that is why exactly two results are awaited.
            Assert.False(((IFdtChannelScan)ch).ScanRequest("s3", string.Format(ScanXml, Guid.Empty)));
            // ScanFinished may fire on another thread, so the list is read under the same lock the
            // handler takes.
            Wait(() => { lock (results) return results.Count == 2; }, "scan results");
            foreach (string xml in results)
            {
                var doc = new XmlDocument();
                doc.LoadXml(xml);
                var found = (XmlElement)doc.SelectSingleNode("//*[local-name()='ScanIdentification']");
                // GetAttribute is used as a method group, so the four attributes are read in the
                // order listed and joined with "|".
                Assert.Equal("MWC25M-L2M-B16-V15|128|677|0", string.Join("|", new[] { "deviceName", "function", "manufacturerCode", "identityNumber" }.Select(found.GetAttribute)));
                Assert.Contains("busCategory=\"" + J1939 + "\"", xml);
            }
        }

        [Fact]
        public void ConnectUploadFillsOnlineValues()
        {
            var dtm = Connect(new TestContainer(), CanChannel.Create(new MWC25MSensor()));
            Wait(() => Online(dtm, VAR.VarJ1939SerialNumberHex) != "-/-", "upload");
            Assert.Equal("MWC25M-L2M-B16-V15", Online(dtm, VAR.VarDeviceName));
            Assert.Equal("677", Online(dtm, VAR.VarJ1939VendorId));
            Assert.Equal("2A5", Online(dtm, VAR.VarJ1939VendorIdHex));
            Assert.Equal("19", Online(dtm, VAR.VarJ1939ProductCodeHex));
            Assert.StartsWith("205:4", Online(dtm, VAR.VarOperationHours));
        }

        [Fact]
        public void DownloadWritesAChangedParameter()
        {
            var sensor = new MWC25MSensor();
            var dtm = Connect(new TestContainer(), CanChannel.Create(sensor),
                d => d.BOModule.GetDataItem<int>(VAR.VarFilterStrength).Value = 2);
            var item = dtm.BOModule.GetDataItem<int>(VAR.VarFilterStrength);
            Assert.True(item.HasToBeWritten);
            dtm.BOModule.PerformDownload();
            Wait(() => !item.HasToBeWritten, "written");
            // Index 0x4000, subindex 4 on the sensor holds the filter strength written by the
            // download.
            Assert.Equal(2, sensor.GetNumber(0x4000, 4));
            // Changes the sensor behind the DTM's back, so only the upload that follows can make
            // the online value 3.
            sensor.Write(0x4000, 4, new byte[] { 3 }, out _);
            dtm.BOModule.PerformUpload();
            Wait(() => item.ValueOnline == 3, "read back");
        }

        [Fact]
        public void OutOfRangeWritesAreReported()
        {
            var c = new TestContainer();
            var sensor = new MWC25MSensor();
            var dtm = Connect(c, CanChannel.Create(sensor));
            // While online, setting a value writes it to the sensor at once; 9 is out of range, so
            // the write fails with an error.
            dtm.BOModule.GetDataItem<int>(VAR.VarFilterStrength).Value = 9; // written at once
            Wait(() => c.Errors.Any(e => e.Contains("could not be written: ") && e.Contains("out of range")), "write value error");
            // The download tries the same value again and must fail with its own message, while
            // the sensor keeps its 0.
            dtm.BOModule.PerformDownload();
            Wait(() => c.Errors.Any(e => e.Contains("could not be written to the device") && e.Contains("out of range")), "download error");
            Assert.Equal(0, sensor.GetNumber(0x4000, 4));
        }

        // DtmComm with the identity check of the project's CanConnectValidator.
        private class ValidatingComm : DtmComm
        {
            private readonly uint m_Vendor;
            public ValidatingComm(uint vendor) { m_Vendor = vendor; }
            protected override void GetCommunicationHelpers(string protocolid, out CWBaseXMLConverter xmlconverter, out ConnectValidator connectvalidator)
            {
                // The base call still supplies the XML converter; only the connect validator is
                // replaced.
                base.GetCommunicationHelpers(protocolid, out xmlconverter, out connectvalidator);
                // The vendor comes from the theory data; the other validator arguments stay fixed
                // for both cases.
                connectvalidator = new CanConnectValidator(DTMModule, m_Vendor, 25, new List<uint> { 1 }, null, null);
            }
        }

        [Theory]
        [InlineData(677u, true)]
        [InlineData(678u, false)]
        public void ConnectValidatorChecksTheIdentity(uint vendor, bool match)
        {
            var c = new TestContainer();
            var dtm = new DtmMain();
            ((IDtm2)dtm).Environment2("Test.1", c, "");
            // Built by hand instead of StartDtm so the DTM uses ValidatingComm.
            dtm.InitializeComponents(new ValidatingComm(vendor), new DtmBo(dtm.DtmDataPath));
            Assert.True(((IDtm)dtm).InitNew("MWC25M-L2M-B16-V15"));
            ((IDtm)dtm).SetCommunication(CanChannel.Create(new MWC25MSensor()));
            Assert.True(((IDtm)dtm).ConnectRequest());
            if (match)
            {
                Wait(() => dtm.BOModule.IsOnline, "validated");
                Assert.Empty(c.Errors);
                return;
            }
            // On mismatch the error names the vendor ID the device actually reports, 677, and the
            // connection is dropped.
            Wait(() => c.Errors.Any(e => e.Contains("not compatible") && e.Contains("Vendor ID(677")), "not compatible");
            Assert.False(dtm.CommModule.IsConnected);
            Assert.False(dtm.BOModule.IsOnline);
        }

        [Fact]
        public void CobIdOffsetRule()
        {
            var bo = TestContainer.StartDtm(new TestContainer()).BOModule;
            // Index 0x1800 subindex 1 with base 0x180: reads map the COB-ID to the PGN offset,
            // writes map it back.
            var cmd = new CanCmdCobId(bo, 0x1800, 1, VAR.VarTransmitPGN, 0x180);
            Func<uint, int> read = raw =>
            {
                var up = CanSDOUploadTransactionInfo.MakeTransaction("c", 0x1800, 1);
                // The raw COB-ID is handed over as it would arrive, in the little-endian byte
                // order of BitConverter on common platforms.
                up.SetDataResponse(BitConverter.GetBytes(raw));
                Assert.True(cmd.HandleResponse(up));
                return bo.GetDataItem<int>(VAR.VarTransmitPGN).ValueOnline;
            };
            // 0x185 minus the base 0x180 gives 5.
            Assert.Equal(5, read(0x185));
            // The top bit 0x80000000 is ignored, so the result is still 5.
            Assert.Equal(5, read(0x80000185));
            Assert.Equal(0, read(0x180));
            // 0x180 gives offset 0, and so does 0x200, which lies outside the expected range.
            Assert.Equal(0, read(0x200));
            bo.GetDataItem<int>(VAR.VarTransmitPGN).Value = 5;
            // The offset 5 goes back to 0x185 and is sent as four little-endian bytes 0x85, 0x01,
            // 0, 0.
            Assert.Equal(new byte[] { 0x85, 0x01, 0, 0 }, ((CanSDODownloadTransactionInfo)cmd.MakeDownloadTransaction("c")).DataRequest);
        }

        [Fact]
        public void CommandByteOrders()
        {
            var bo = TestContainer.StartDtm(new TestContainer()).BOModule;
            // Local helper: builds an upload answer from hex text, passes it to the command and
            // returns the chosen item's online value.
            string Read(CanBaseCmd cmd, string hex, VAR var)
            {
                var up = CanSDOUploadTransactionInfo.MakeTransaction("c", cmd.Index, cmd.SubIndex);
                up.SetDataResponse(SELBERO.DTM.General.ToolFunctions.ConvertStringToByteArray(hex));
                Assert.True(cmd.HandleResponse(up));
                return Convert.ToString(bo.GetDataItem(var).ValueObjectOnline);
            }
            // A5 02 00 00 little-endian is 0x2A5, that is 677, shown as hex "2A5" in the second
            // item.
            Assert.Equal("2A5", Read(new CanCmdStringHEX(bo, 0x5018, 1, VAR.VarJ1939VendorId, VAR.VarJ1939VendorIdHex), "A5020000", VAR.VarJ1939VendorIdHex));
            // Three bytes 01 FF 00 little-endian give 0xFF01, that is 65281.
            Assert.Equal("65281", Read(new CanCmdTransmitPGN(bo, 0x5800, 1, VAR.VarTransmitPGN), "01FF00", VAR.VarTransmitPGN));
            // 18 FC little-endian is 0xFC18, which is -1000 as a signed 16-bit value.
            Assert.Equal("-1000", Read(new CanCmdShort(bo, 0x2000, 2, VAR.VarVelocity), "18FC", VAR.VarVelocity));
            // 10 27 is 0x2710, that is 10000; the text item adds the unit "mm".
            Assert.Equal("10000 mm", Read(new CanCmdDistance(bo, 0x2000, 1, VAR.VarDistance, 1), "1027", VAR.VarDistanceText));
            // 39 30 00 00 is 12345 minutes: 205 hours (12300) plus 45, shown as "205:45 h".
            Assert.Equal("205:45 h", Read(new CanCmdOperatingHours(bo, 0x2001, 0, VAR.VarOperationHours), "39300000", VAR.VarOperationHours));
            // Count byte 2, then per echo a 16-bit distance, a signed 16-bit velocity and an 8-bit
            // amplitude: E803=1000, FBFF=-5, C8=200, then C409=2500, 0000=0, 64=100.
            Assert.Equal("2|1000|-5|200|2500|0|100|", Read(new CanCmdEchoArray(bo, 0x4100, 31, (int)VAR.VarEchoArray), "02 E803 FBFF C8 C409 0000 64", VAR.VarEchoArray));
            bo.GetDataItem<int>(VAR.VarTransmitPGN).Value = 65282;
            var pgn = new CanCmdTransmitPGN(bo, 0x5800, 1, VAR.VarTransmitPGN);
            // 65282 is 0xFF02 and goes out as the three little-endian bytes 02 FF 00.
            Assert.Equal(new byte[] { 0x02, 0xFF, 0x00 }, ((CanSDODownloadTransactionInfo)pgn.MakeDownloadTransaction("c")).DataRequest);
        }
    }
}
