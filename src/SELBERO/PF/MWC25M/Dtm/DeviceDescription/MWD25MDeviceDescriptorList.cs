/*
 * Plugs MWD25MDeviceDescriptor into the CAN device list. The base class reads the device list
 * directory and calls NewDeviceDescriptor for each device element, which builds the extended
 * descriptor.
 */
using SELBERO.DTM.General;
using SELBERO.PROTOCOL.CAN.DeviceDescription;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Xml;

namespace SELBERO.PF.MWC25M.Dtm.DeviceDescription
{
    [ComVisible(false)]
    class MWD25MDeviceDescriptorList : CanDeviceDescriptorList
    {
        public MWD25MDeviceDescriptorList(string devicelistdir, string alternatepath)
            : base(devicelistdir, alternatepath)
        {
        }

        protected override DTM.DeviceDescription.DeviceDescriptor NewDeviceDescriptor(XmlElement element, string devicelistdir, string id)
        {
            return new MWD25MDeviceDescriptor(element, devicelistdir, id);
        }
    }
}
