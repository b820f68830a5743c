/*
 * CAN device descriptor list that makes the base list build a CanDeviceDescriptor for each entry,
 * passing true as its third base argument.
 */
using System.Xml;
using System.Runtime.InteropServices;
using SELBERO.DTM.DeviceDescription;

namespace SELBERO.PROTOCOL.CAN.DeviceDescription
{
    [ComVisible(false)]
    public class CanDeviceDescriptorList
        : DeviceDescriptorList
    {
        public CanDeviceDescriptorList(string devicelistdir, string alternatepath = null)
            : base(devicelistdir, alternatepath, true)
        {
        }

        protected override DeviceDescriptor NewDeviceDescriptor(XmlElement element, string devicelistdir, string id)
        {
            return new CanDeviceDescriptor(element, devicelistdir, id);
        }
    }
}
