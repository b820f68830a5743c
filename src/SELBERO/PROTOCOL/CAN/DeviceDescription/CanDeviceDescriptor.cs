/*
 * Reads CAN identification values from a device XML element into a descriptor, and loads a CSV
 * value list on demand through a cache that lives for the whole process. The constructor lets the
 * base class read the element first. It then copies each optional attribute through a
 * ToolFunctions conversion and splits SubDeviceTypeId into a list of numbers. CanValueList is read
 * later: the first access for a given data folder, Id and list file parses the CSV under a lock on
 * the static cache. Later descriptors with the same key get the same dictionary instance.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using SELBERO.DTM.General;
using SELBERO.DTM.DeviceDescription;
using System.Runtime.InteropServices;
using SELBERO.DTM.General.CsvSerialize;

namespace SELBERO.PROTOCOL.CAN.DeviceDescription
{
    /// <summary>
    /// Device description with CANopen ids, J1939 NAME fields, a node id and an optional CSV value
    /// list. Attributes missing from the XML keep their defaults: 0, NodeID 16 and
    /// SubDeviceTypeIdList {0}.
    /// </summary>
    [ComVisible(false)]
    public class CanDeviceDescriptor : DeviceDescriptor
    {
        /// <summary>
        /// Kept from the constructor so CanValueList can build both the cache key and the CSV path
        /// on first access.
        /// </summary>
        private string m_DataPath = "";
        private const string CCANVALUELIST = "CanValueList";

        private uint m_VendorId = 0;
        private uint m_DeviceId = 0;
        private uint m_ProductCode = 0;
        private uint m_RevisionNumber = 0;
        /// <summary>
        /// Per-instance reference to the cached dictionary. It stays null until CanValueList loads
        /// it, and stays null for good when no list name is set, so each such access repeats only
        /// the name check.
        /// </summary>
        private Dictionary<string, CanValueDescriptor> m_CanValueList = null;

        /// <summary>
        /// CanDeviceDTM reads this list when it builds the revision match, and a count above one
        /// makes it write a regular expression there.
        /// </summary>
        public List<uint> SubDeviceTypeIdList { get; private set; } = new List<uint>() { 0 };
        public uint NodeID { get; private set; } = 16;

        /// <summary>
        /// The base constructor runs first, so the split at the end sees whatever SubDeviceTypeId
        /// holds once the base constructor has finished.
        /// </summary>
        public CanDeviceDescriptor(XmlElement deviceelement, string datapath, string id)
            : base(deviceelement, datapath, id)
        {
            m_DataPath = datapath;

            // Each value is converted only when its attribute is present, so ToolFunctions decides
            // what a present but empty or non-numeric attribute becomes.
            if (deviceelement.HasAttribute("VendorId"))
            {
                m_VendorId = ToolFunctions.ToUInt(deviceelement.GetAttribute("VendorId"));
            }
            if (deviceelement.HasAttribute("DeviceId"))
            {
                m_DeviceId = ToolFunctions.ToUInt(deviceelement.GetAttribute("DeviceId"));
            }
            if (deviceelement.HasAttribute("ProductCode"))
            {
                m_ProductCode = ToolFunctions.ToUInt(deviceelement.GetAttribute("ProductCode"));
            }
            if (deviceelement.HasAttribute("RevisionNumber"))
            {
                m_RevisionNumber = ToolFunctions.ToUInt(deviceelement.GetAttribute("RevisionNumber"));
            }
            if (deviceelement.HasAttribute(CCANVALUELIST))
            {
                CanValueListName = deviceelement.GetAttribute(CCANVALUELIST);
            }
            // These seven J1939 NAME fields are stored as bytes, and CanDeviceDTM copies them
            // unchanged into its J1939 identification XML.
            if (deviceelement.HasAttribute("ArbitraryAddressCapable"))
            {
                ArbitraryAddressCapable = ToolFunctions.ToByte(deviceelement.GetAttribute("ArbitraryAddressCapable"));
            }
            if (deviceelement.HasAttribute("IndustryGroup"))
            {
                IndustryGroup = ToolFunctions.ToByte(deviceelement.GetAttribute("IndustryGroup"));
            }
            if (deviceelement.HasAttribute("VehicleSystemInstance"))
            {
                VehicleSystemInstance = ToolFunctions.ToByte(deviceelement.GetAttribute("VehicleSystemInstance"));
            }
            if (deviceelement.HasAttribute("VehicleSystem"))
            {
                VehicleSystem = ToolFunctions.ToByte(deviceelement.GetAttribute("VehicleSystem"));
            }
            if (deviceelement.HasAttribute("Function"))
            {
                Function = ToolFunctions.ToByte(deviceelement.GetAttribute("Function"));
            }
            if (deviceelement.HasAttribute("FunctionInstance"))
            {
                FunctionInstance = ToolFunctions.ToByte(deviceelement.GetAttribute("FunctionInstance"));
            }
            if (deviceelement.HasAttribute("ECUInstance"))
            {
                ECUInstance = ToolFunctions.ToByte(deviceelement.GetAttribute("ECUInstance"));
            }
            // Only the XML spelling "NodeId" is looked up here, even though the property is named
            // NodeID.
            if (deviceelement.HasAttribute("NodeId"))
            {
                NodeID = ToolFunctions.ToUInt(deviceelement.GetAttribute("NodeId"));
            }

            // Splits a comma list such as "3,7" into {3,7}. A list replaces the default {0}.
            if (!string.IsNullOrEmpty(SubDeviceTypeId))
            {
                // Split keeps empty entries, so "3,,7" gives three items, and the empty middle
                // item is passed to ToolFunctions.ToUInt like the others.
                string[] items = SubDeviceTypeId.Split(new char[] { ',' });
                if (items != null && items.Length > 0)
                {
                    // A new list replaces the default rather than adding to it, so the default 0
                    // is not carried into an explicit list such as "3,7".
                    SubDeviceTypeIdList = new List<uint>();
                    foreach (string item in items)
                    {
                        SubDeviceTypeIdList.Add(ToolFunctions.ToUInt(item));
                    }
                }
            }
        }
        /// <summary>
        /// Nothing is released here, and the value lists stay in the shared static cache.
        /// </summary>
        protected override bool Dispose(bool disposing)
        {
            return true;
        }

        public uint VendorId { get { return m_VendorId; } }
        public uint DeviceId { get { return m_DeviceId; } }
        public uint ProductCode { get { return m_ProductCode; } }
        public uint RevisionNumber { get { return m_RevisionNumber; } }
        /// <summary>
        /// Stays null when the attribute is absent, and CanValueList treats null the same as an
        /// empty name.
        /// </summary>
        public string CanValueListName { get; private set; }

        public byte ArbitraryAddressCapable { get; private set; }
        public byte IndustryGroup { get; private set; }
        public byte VehicleSystemInstance { get; private set; }
        public byte VehicleSystem { get; private set; }
        public byte Function { get; private set; }
        public byte FunctionInstance { get; private set; }
        public byte ECUInstance { get; private set; }

        /// <summary>
        /// Cache shared by all descriptors, keyed by data folder, descriptor Id and value-list file
        /// name. It is locked while a list loads, so each file is parsed once per process.
        /// </summary>
        private static Dictionary<string, Dictionary<string, CanValueDescriptor>> m_CanDescriptorList = new Dictionary<string, Dictionary<string, CanValueDescriptor>>();
        public Dictionary<string, CanValueDescriptor> CanValueList
        {
            // Loads on first access. It returns null when CanValueListName is empty.
            get
            {
                if (!string.IsNullOrEmpty(CanValueListName) && m_CanValueList == null)
                {
                    // The key always includes the Id subfolder, even when the file is found
                    // directly in the data folder. Two descriptors with different Ids that share
                    // one top-level file therefore each parse it and get separate cache entries.
                    string key = Path.Combine(Path.Combine(m_DataPath, Id), CanValueListName);
                    // The null test above runs outside this lock, so two threads on one instance
                    // can both get here. The second then finds the key already cached and takes
                    // the same dictionary.
                    lock (m_CanDescriptorList)
                    {
                        if (m_CanDescriptorList.ContainsKey(key))
                        {
                            m_CanValueList = m_CanDescriptorList[key];
                        }
                        else
                        {
                            CsvSerializer<CanValueDescriptor> smCsvSerializer = new CsvSerializer<CanValueDescriptor>();
                            string strCsvFile = Path.Combine(m_DataPath, CanValueListName);
                            // Falls back to the subfolder named after the descriptor Id when the
                            // file is not in the data folder.
                            if (!File.Exists(strCsvFile))
                            {
                                strCsvFile = Path.Combine(Path.Combine(m_DataPath, Id), CanValueListName);
                            }
                            // The fallback path is used even if that file does not exist either.
                            // If Deserialize throws, m_CanValueList is still null and nothing is
                            // cached, so the next access tries again.
                            IList<CanValueDescriptor> listCsv = smCsvSerializer.Deserialize(strCsvFile);
                            m_CanValueList = new Dictionary<string, CanValueDescriptor>();
                            foreach (CanValueDescriptor item in listCsv)
                            {
                                // Rows with Index 0 have no key and are dropped. Rows with
                                // duplicate keys keep the last one.
                                if (!string.IsNullOrEmpty(item.Hashkey))
                                {
                                    m_CanValueList[item.Hashkey] = item;
                                }
                            }

                            // The list is cached only after all rows are added, so another
                            // descriptor with the same key never picks up a partly filled
                            // dictionary.
                            m_CanDescriptorList[key] = m_CanValueList;
                        }
                    }
                }

                // Callers get the shared dictionary, not a copy, so a change made through it is
                // seen by every descriptor with the same key.
                return m_CanValueList;
            }
        }
    }
}
