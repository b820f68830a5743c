/*
 * Holds shared constants: id and display-name pairs for the CANopen, PFCANopen and PFJ1939
 * protocols, two object indexes, and the resource key for the incompatible-device message.
 */
using System.Runtime.InteropServices;

namespace FenviRa
{
    [ComVisibleAttribute(false)]
    public class CanConsts
    {
        public const string CPROTID_CAN = "5ACF9421-8950-4d76-845D-0DBA019A4944";
        public const string CPROTNAME_CAN = "CANopen";

        public const string CPROTID_PFCAN = "9A8863B0-AF3D-4107-A21E-93344CC6C6B0";
        public const string CPROTNAME_PFCAN = "PFCANopen";

        public const string CPROTID_PFJ1939 = "DFD23F87-1FFD-445E-90E0-E0BDB6E480D2";
        public const string CPROTNAME_PFJ1939 = "PFJ1939";

        /// <summary>
        /// CanConnectValidator reads subindexes 1 to 3 of this index by default.
        /// </summary>
        public const ushort CINDEX_IDENTITY = 0x1018;
        public const ushort CINDEX_DEVICENAME = 0x1008;

        public const string CMSG_DEVICENOTCOMPATIBLE = "MsgDeviceNotCompatible";
    }
}
