/*
 * Maps one object-dictionary entry to CSV columns: index, subindex, and default, minimum and
 * maximum values kept as strings.
 */
using System;
using SELBERO.DTM.General.CsvSerialize;
using System.Runtime.InteropServices;

namespace SELBERO.PROTOCOL.CAN.DeviceDescription
{
    [ComVisible(false)]
    public class CanValueDescriptor
    {
        public CanValueDescriptor()
        {
            Index = 0;
            SubIndex = 0;
        }

        [CsvIgnore]
        public string Hashkey 
        {
            // Empty when Index is 0, so an entry without an index has no key. Otherwise the key
            // comes from CanBaseCmd.GetHashKey, the same helper the commands use.
            get 
            {
                string sResult = "";
                if (Index > 0)
                {
                    sResult = Cmds.CanBaseCmd.GetHashKey(Index, SubIndex);
                }
                return sResult;
            }
        }

        [CsvName("Index")]
        public ushort Index { get; set; }

        [CsvName("Subindex")]
        public byte SubIndex { get; set; }

        [CsvName("Default")]
        public string DefaultValue { get; set; }

        [CsvName("Min")]
        public string MinValue { get; set; }

        [CsvName("Max")]
        public string MaxValue { get; set; }
    }
}
