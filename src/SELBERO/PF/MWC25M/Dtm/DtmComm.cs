/*
 * Sets up communication for the DTM on top of the CAN device communication base. It uses a J1939
 * XML converter for every protocol and reports failed connects to the user through the business
 * object.
 */
using CWBaseDefinitions;
using CWGenericBase;
using FenviRa;
using SELBERO.DTM.BusinessObject;
using SELBERO.DTM.Communication;
using SELBERO.PROTOCOL;
using SELBERO.PROTOCOL.CAN;
using SELBERO.PROTOCOL.CAN.Communication;
using SELBERO.PROTOCOL.CAN.DeviceDescription;
using SELBERO.PROTOCOL.CAN.Dtm;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;

namespace SELBERO.PF.MWC25M.Dtm
{
    [ComVisible(false)]
    public class DtmComm : CanDeviceComm
    {

        /// <summary>
        /// The base receives true and a one-element list of identifier strings.
        /// </summary>
        public DtmComm() : base(true, new string[1]
         {
              "9A8863B0-AF3D-4107-A21E-93344CC6C6B0"
        })
        {

        }

        /// <summary>
        /// protocolid is not consulted: the J1939 converter is always created, and no connect
        /// validator is supplied.
        /// </summary>
        protected override void GetCommunicationHelpers(string protocolid, out CWBaseXMLConverter xmlconverter, out ConnectValidator connectvalidator)
        {
            xmlconverter = new CanJ1939XMLConverter(base.DTMModule.SystemTag);
            ((CanJ1939XMLConverter)xmlconverter).OnConnectRequestFailed += new BaseXMLConverter.DelegateOnConnectRequestFailed(XmlConverter_OnConnectRequestFailed);
            connectvalidator = null;
        }

        /// <summary>
        /// The reason text is not shown; the user always sees the same fixed message.
        /// </summary>
        private void XmlConverter_OnConnectRequestFailed(string reason)
        {
            base.BOModule.ErrorMessage("Conncection with device failed. Device not found.");
        }

        protected override bool HandleIFdtCommunicationEvent_OnConnectResponse(BaseTransactionInfo TInfo)
        {
           return base.HandleIFdtCommunicationEvent_OnConnectResponse(TInfo);
        }
    }
}
