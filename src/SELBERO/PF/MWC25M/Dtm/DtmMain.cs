/*
 * The COM-visible DTM entry object. Registration hooks add or remove it under its class ID. The
 * constructor wires the DTM communication and business objects into the base and adds an SDK
 * manager component. The explicit IDtm2 and IDtmInformation2 members forward to the base
 * implementations.
 */
using System;
using System.Runtime.InteropServices;
using SELBERO.DTM.General;
using SELBERO.DTM.DeviceDescription;
using System.Windows.Forms;
using CWGenericBase;
using CWBaseDefinitions;
using SELBERO.DTM.BusinessObject;
using Jigfdt.Fdt100;
using XPComponent.CustomSDK1Manager;
using SELBERO.PROTOCOL.CAN.Dtm;

namespace SELBERO.PF.MWC25M.Dtm
{
    [ComVisible(true)]
    [Guid(DtmConsts.CCLASSID)]
    [ProgId(DtmConsts.CPROGID + ".DtmMain")]
    public class DtmMain : CanDeviceDTM, IDtm2, IDtmInformation2
    {
        /// <summary>
        /// COM registration calls this with the registry key; the class ID comes from DtmConsts.
        /// </summary>
        [ComRegisterFunction]
        public static void RegisterClass(string key)
        {
            CWBaseDTM.RegisterAll(key, DtmConsts.CCLASSID);
        }

        [ComUnregisterFunction]
        private static void UnregisterClass(string key)
        {
            CWBaseDTM.UnregisterAll(key, DtmConsts.CCLASSID);
        }

        public DtmMain()
            : base()
        {
            Tracer.TraceIn();

            // A failed initialization only shows a message box. Construction continues, and the
            // SDK manager is still added.
            if (!InitializeComponents(new DtmComm(), new DtmBo(this.DtmDataPath)))
            {
                MessageBox.Show("Environment could not be initialized!");
            }

            this.Components.AddComponent("SDKManager", new XPCustomManager());

            Tracer.TraceOut();
        }

        /// <summary>
        /// Explicit interface members route calls made through the interface to the base methods of
        /// the same name.
        /// </summary>
        bool IDtm2.Environment2(string systemTag, IFdtContainer container, string frameInfo)
        {
            return base.Environment2(systemTag, container, frameInfo);
        }

        bool IDtm2.SetSystemGuiLabel(string systemGuiLabel)
        {
            return base.SetSystemGuiLabel(systemGuiLabel);
        }

        string IDtmInformation2.GetDeviceIdentificationInformation(string request, string protocolId)
        {
            return base.GetDeviceIdentificationInformation(request, protocolId);
        }

    }
}
