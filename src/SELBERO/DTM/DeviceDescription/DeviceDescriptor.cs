/*
 * Reads the device list XML into descriptors, one per Device element. The list constructor picks
 * the folder that holds the file and loads it. It passes each element, with that folder and an id,
 * to the overridable NewDeviceDescriptor, so a subclass can supply its own descriptor type. Each
 * descriptor copies the element's attributes and resolves file attributes against that folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using SELBERO.DTM.General;

namespace SELBERO.DTM.DeviceDescription
{
    /// <summary>
    /// One device of the device list: the attributes of its Device element. File names (help,
    /// picture) are taken relative to the list's folder.
    /// </summary>
    public class DeviceDescriptor : IDisposable
    {
        public DeviceDescriptor(XmlElement deviceelement, string datapath, string id)
        {
            Id = id;
            // XmlElement.GetAttribute returns "" for a missing attribute, so absent text
            // attributes end up empty, not null.
            DeviceName = deviceelement.GetAttribute("Name");
            ManufacturerId = deviceelement.GetAttribute("ManufacturerId");
            DeviceTypeId = deviceelement.GetAttribute("DeviceTypeId");
            SubDeviceTypeId = deviceelement.GetAttribute("SubDeviceTypeId");
            DevicePicture = PathOf(datapath, deviceelement.GetAttribute("DevicePicture"));
            TrendMaxValue = deviceelement.GetAttribute("TrendMaxValue").ToInt();
            WEBLink = deviceelement.GetAttribute("WEBLink");
            HelpFilename = PathOf(datapath, deviceelement.GetAttribute("HelpFilename"));
            DefHelpFilename = PathOf(datapath, deviceelement.GetAttribute("DefHelpFilename"));
        }

        private static string PathOf(string datapath, string filename)
        {
            // A missing name stays "" instead of becoming the folder itself. Otherwise backslashes
            // become the platform separator, so "img\pic.png" with datapath "data" gives
            // "data/pic.png" where the separator is '/'.
            return string.IsNullOrEmpty(filename) ? "" : Path.Combine(datapath, filename.Replace('\\', Path.DirectorySeparatorChar));
        }

        public string Id { get; private set; }
        public string DeviceName { get; private set; }
        public string ManufacturerId { get; private set; }
        public string DeviceTypeId { get; private set; }
        public string SubDeviceTypeId { get; private set; }
        public string DevicePicture { get; private set; }
        public int TrendMaxValue { get; private set; }
        public string WEBLink { get; private set; }
        /// <summary>May hold $(LCID), the language id in hex.</summary>
        public string HelpFilename { get; private set; }
        public string DefHelpFilename { get; private set; }

        public void Dispose()
        {
            Dispose(true);
        }
        protected virtual bool Dispose(bool disposing)
        {
            return true;
        }
    }

    /// <summary>
    /// The devices of DeviceList.xml, read from the device list folder or, when it is not there,
    /// from the alternate folder. A required list that is missing or unreadable throws.
    /// </summary>
    public class DeviceDescriptorList : List<DeviceDescriptor>
    {
        public const string CDEVICELISTFILE = "DeviceList.xml";

        public DeviceDescriptorList(string devicelistdir, string alternatepath, bool required)
        {
            string dir = devicelistdir;
            // The alternate folder is used only when the primary folder lacks the file and an
            // alternate is given.
            if (!File.Exists(Path.Combine(dir ?? "", CDEVICELISTFILE)) && !string.IsNullOrEmpty(alternatepath))
            {
                dir = alternatepath;
            }
            string filename = Path.Combine(dir ?? "", CDEVICELISTFILE);
            if (!File.Exists(filename))
            {
                if (required)
                {
                    // The message names the primary location, while FileName holds the last path
                    // checked, which may be the alternate one.
                    throw new FileNotFoundException("Device list not found: " + Path.Combine(devicelistdir ?? "", CDEVICELISTFILE), filename);
                }
                // An optional list that is missing leaves this list empty.
                return;
            }
            // A null resolver keeps the loader from fetching external DTDs or entities.
            var doc = new XmlDocument { XmlResolver = null };
            doc.Load(filename);
            foreach (XmlElement element in doc.SelectNodes("//Device"))
            {
                // Name stands in only when there is no Id attribute at all; an Id that is present
                // but empty stays empty.
                string id = element.HasAttribute("Id") ? element.GetAttribute("Id") : element.GetAttribute("Name");
                // Passing dir rather than devicelistdir makes file names relative to the folder
                // the list was actually read from.
                Add(NewDeviceDescriptor(element, dir, id));
            }
        }

        protected virtual DeviceDescriptor NewDeviceDescriptor(XmlElement element, string devicelistdir, string id)
        {
            return new DeviceDescriptor(element, devicelistdir, id);
        }

        public DeviceDescriptor GetDescriptionByName(string name)
        {
            foreach (DeviceDescriptor d in this)
            {
                // The comparison is exact and case-sensitive. The first match in document order
                // wins, and no match gives null.
                if (d.DeviceName == name)
                {
                    return d;
                }
            }
            return null;
        }
    }
}
