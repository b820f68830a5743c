/*
 * Holds the nine fields of a J1939 address and converts them between three forms. The first is the
 * pipe-separated text line written by SerializeToCSVLine and read back by the string constructor;
 * the second is the packed 8-byte name built by J1939Name; the third is the hex key derived from
 * that name. The setters are protected and DeserializeItem is virtual, so only this class and
 * derived ones change fields after construction.
 */
using System;
using SELBERO.DTM.General;

namespace FenviRa
{
    public class CanJ1939AddressInfo
    {
        public CanJ1939AddressInfo(
            Byte arbitraryaddresscapable, 
            Byte industrygroup, 
            Byte vehiclesysteminstance, 
            Byte vehiclesystem, 
            Byte function, 
            Byte functioninstance,
            Byte ecuinstance, 
            UInt16 manufacturercode, 
            UInt32 identitynumber)
        {
            ArbitraryAddressCapable = arbitraryaddresscapable;
            IndustryGroup = industrygroup;
            VehicleSystemInstance = vehiclesysteminstance;
            VehicleSystem = vehiclesystem;
            Function = function;
            FunctionInstance = functioninstance;
            ECUInstance = ecuinstance;
            ManufacturerCode = manufacturercode;
            IdentityNumber = identitynumber;
        }

        public CanJ1939AddressInfo(string csvline)
        {
            // Splitting a serialized line "J1939|a|b|...|id" puts "J1939" at position 0, which
            // DeserializeItem skips, and the nine values at positions 1 to 9. Items that are
            // missing leave their fields at 0, and extra items are ignored.
            string[] l_items = csvline.Split(new string[] { CSEP }, StringSplitOptions.None);
            for (int i = 0; i < l_items.Length; i++)
            {
                DeserializeItem(i, l_items[i]);
            }
        }

        public string Hashkey
        {
            get
            {
                // The key comes from the packed name, so two addresses that pack to the same eight
                // bytes share a key.
                return ToolFunctions.ByteToHexString(J1939Name);
            }
        }

        /// <summary>
        /// Packs the fields into the 8-byte J1939 name. Bytes 0, 1 and bits 0 to 4 of byte 2 hold
        /// the 21-bit identity number, the 11-bit manufacturer code spans byte 2 bits 5 to 7 and
        /// byte 3, and ECU and function instances share byte 4. Fields wider than their bit range
        /// are not shown to be masked here.
        /// </summary>
        public Byte[] J1939Name
        {
            get
            {
                Byte[] ret = new byte[8];

                Int32 l_2BytesTmp = ToolFunctions.LowWord(IdentityNumber);
                // the least significant 16 bit of the Identity Number
                ret[0] = ToolFunctions.LowByte(l_2BytesTmp);
                // the least significant high nibble
                ret[1] = ToolFunctions.HighByte(l_2BytesTmp);
                // identity bits 16 to 20
                ToolFunctions.PutBitRange(ref ret[2], 0, 4, ToolFunctions.LowByte((Int32)(IdentityNumber >> 16)));

                // the least significant low nibbel of manufacturer code
                Byte lByte = ToolFunctions.LowByte(ManufacturerCode);
                // Example: manufacturer code 1443 (0x5A3) has low byte 0xA3. Its bits 0 to 2 give
                // 3 for the top of byte 2, and its bits 3 to 7 give 20 for the bottom of byte 3.
                ToolFunctions.PutBitRange(ref ret[2], 5, 7, ToolFunctions.GetBitRange(lByte, 0, 2));
                ToolFunctions.PutBitRange(ref ret[3], 0, 4, ToolFunctions.GetBitRange(lByte, 3, 7));

                // the high nibble
                lByte = ToolFunctions.HighByte(ManufacturerCode);
                // Only bits 0 to 2 of the high byte are taken, which brings the code to 11 bits;
                // for 0x5A3 this puts 5 into the top of byte 3.
                ToolFunctions.PutBitRange(ref ret[3], 5, 7, ToolFunctions.GetBitRange(lByte, 0, 2));

                // ECU instance
                ToolFunctions.PutBitRange(ref ret[4], 0, 2, ECUInstance);
                // Function instance
                ToolFunctions.PutBitRange(ref ret[4], 3, 7, FunctionInstance);

                // function value
                ret[5] = Function;

                // vehicle system value
                ToolFunctions.PutBitRange(ref ret[6], 1, 7, VehicleSystem);

                // vehicle system instance
                ToolFunctions.PutBitRange(ref ret[7], 0, 3, VehicleSystemInstance);

                // industry group
                ToolFunctions.PutBitRange(ref ret[7], 4, 6, IndustryGroup);

                // arbitrary address capable
                ToolFunctions.PutBit(ref ret[7], 7, ArbitraryAddressCapable);
                
                return ret;
            }
        }

        public Byte ArbitraryAddressCapable { get; protected set; }
        public Byte ECUInstance { get; protected set; }
        public Byte Function { get; protected set; }
        public Byte FunctionInstance { get; protected set; }
        public UInt32 IdentityNumber { get; protected set; }
        public Byte IndustryGroup { get; protected set; }
        public UInt16 ManufacturerCode { get; protected set; }
        public Byte VehicleSystem { get; protected set; }
        public Byte VehicleSystemInstance { get; protected set; }

        protected virtual void DeserializeItem(int pos, string item)
        {
            // Position 0 and positions above 9 match no case and are ignored.
            switch (pos)
            {
                case 1:
                    ArbitraryAddressCapable = ToolFunctions.ToByte(item);
                    break;
                case 2:
                    IndustryGroup = ToolFunctions.ToByte(item);
                    break;
                case 3:
                    VehicleSystemInstance = ToolFunctions.ToByte(item);
                    break;
                case 4:
                    VehicleSystem = ToolFunctions.ToByte(item);
                    break;
                case 5:
                    Function = ToolFunctions.ToByte(item);
                    break;
                case 6:
                    FunctionInstance = ToolFunctions.ToByte(item);
                    break;
                case 7:
                    ECUInstance = ToolFunctions.ToByte(item);
                    break;
                case 8:
                    // The int result is cast down to the field's width, and in C#'s default
                    // unchecked context the cast keeps only the low bits.
                    ManufacturerCode = (System.UInt16)ToolFunctions.ToInt(item);
                    break;
                case 9:
                    IdentityNumber = (System.UInt32)ToolFunctions.ToInt(item);
                    break;
            }
        }

        public virtual string SerializeToCSVLine()
        {
            // Fields are written in the same order as the positions DeserializeItem reads, after
            // the indicator, so the string constructor reads the line back into equal fields.
            return CJ1939ADDRESSINDICATOR +
                ArbitraryAddressCapable.ToString() + CSEP +
                IndustryGroup.ToString() + CSEP +
                VehicleSystemInstance.ToString() + CSEP +
                VehicleSystem.ToString() + CSEP +
                Function.ToString() + CSEP +
                FunctionInstance.ToString() + CSEP +
                ECUInstance.ToString() + CSEP +
                ManufacturerCode.ToString() + CSEP +
                IdentityNumber.ToString();
        }

        public Boolean IsEqual(CanJ1939AddressInfo item)
        {
            // Compares all nine fields one by one; a null argument throws NullReferenceException.
            return (
                ArbitraryAddressCapable == item.ArbitraryAddressCapable &&
                IndustryGroup == item.IndustryGroup &&
                VehicleSystemInstance == item.VehicleSystemInstance &&
                VehicleSystem == item.VehicleSystem &&
                Function == item.Function &&
                FunctionInstance == item.FunctionInstance &&
                ECUInstance == item.ECUInstance &&
                ManufacturerCode == item.ManufacturerCode &&
                IdentityNumber == item.IdentityNumber
                );
        }

        protected const int CCLASSITEMS = 10;     // first item is class version
        /// <summary>
        /// Used both to write and to split lines, so changing it changes the text format in both
        /// directions.
        /// </summary>
        protected const string CSEP = "|";

        public const string CJ1939ADDRESSINDICATOR = "J1939|";
    }
}
