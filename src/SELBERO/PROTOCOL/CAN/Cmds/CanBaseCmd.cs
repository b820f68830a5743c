/*
 * Ties one SDO object to DTM variables in both directions. A download builds a write transaction
 * whose bytes subclasses encode from DATASET1. An upload response is decoded by subclasses into
 * DATASET0, because HandleResponse switches the dataset before calling SetCmdData. Number commands
 * use fixed-size little-endian integers, and string commands use UTF-8.
 */
using System;
using System.Linq;
using System.Text;
using CWBaseDefinitions;
using CWGenericBase;
using FenviRa;
using SELBERO.DTM.BusinessObject;

namespace SELBERO.PROTOCOL.CAN.Cmds
{
    /// <summary>
    /// An SDO command on one object (index, subindex): GetCmdData gives the bytes to write from the
    /// DTM values, SetCmdData puts read bytes into the device values. GetObject(n) is the data
    /// object of the n-th variable in the dataset of the running direction. Numbers are
    /// little-endian, as on the CAN bus.
    /// </summary>
    public abstract class CanBaseCmd : BaseCmd
    {
        /// <summary>
        /// Tracks the direction last run, and GetObject reads from this dataset. Encoding and
        /// decoding therefore depend on MakeDownloadTransaction or HandleResponse having set it
        /// first.
        /// </summary>
        private DATASET m_Dataset = DATASET.DATASET1;

        protected CanBaseCmd(BaseBo bo, ushort index, byte subindex, params int[] vars)
            : base(bo, vars)
        {
            Index = index;
            SubIndex = subindex;
        }
        /// <summary>
        /// The enum variables are passed on as their integer values.
        /// </summary>
        protected CanBaseCmd(BaseBo bo, ushort index, byte subindex, params Enum[] vars)
            : this(bo, index, subindex, Array.ConvertAll<Enum, int>(vars, Convert.ToInt32))
        {
        }

        public ushort Index { get; private set; }
        public byte SubIndex { get; private set; }

        /// <summary>The key of an object in the CAN value list, e.g. "4000_02".</summary>
        public static string GetHashKey(ushort index, byte subindex)
        {
            // Both parts are uppercase hex, padded with zeros to 4 and 2 digits.
            return index.ToString("X4") + "_" + subindex.ToString("X2");
        }

        protected CWGenericDataType GetObject(int n)
        {
            // An n past the end of the variable list gives null rather than throwing, and the
            // subclasses check for null.
            return n < VarIds.Length ? Bo.GetObject(m_Dataset, VarIds[n]) : null;
        }

        /// <summary>
        /// The base command encodes nothing: a download carries null data, and an upload response
        /// is reported as failed.
        /// </summary>
        protected virtual byte[] GetCmdData()
        {
            return null;
        }
        protected virtual bool SetCmdData(byte[] response)
        {
            return false;
        }

        public override BaseTransactionInfo MakeUploadTransaction(string commref)
        {
            return CanSDOUploadTransactionInfo.MakeTransaction(commref, Index, SubIndex);
        }
        public override BaseTransactionInfo MakeDownloadTransaction(string commref)
        {
            m_Dataset = DATASET.DATASET1;
            return CanSDODownloadTransactionInfo.MakeTransaction(commref, Index, SubIndex, GetCmdData());
        }
        public override bool IsWrite(BaseTransactionInfo info)
        {
            return info is CanSDODownloadTransactionInfo;
        }
        public override bool HandleResponse(BaseTransactionInfo info)
        {
            var upload = info as CanSDOUploadTransactionInfo;
            if (upload == null)
            {
                // A response that is not an upload succeeds only if it belongs to a download; any
                // other transaction type gives false.
                return IsWrite(info);
            }
            m_Dataset = DATASET.DATASET0;
            return SetCmdData(upload.DataResponse);
        }

        /// <summary>The little-endian number of the first count bytes (missing bytes count 0).</summary>
        protected internal static long GetNumber(byte[] data, int count)
        {
            long value = 0;
            // Builds the value from the highest byte down, shifting it left 8 bits each step. For
            // example, {0x34, 0x12} with count 2 gives 0x1234. A count of 0 or less gives 0, and
            // with a count above 8 the early bytes are shifted out.
            for (int i = count - 1; i >= 0; i--)
            {
                value = (value << 8) | (data != null && i < data.Length ? data[i] : (byte)0);
            }
            return value;
        }
        protected static byte[] GetBytes(long value, int count)
        {
            var data = new byte[count];
            for (int i = 0; i < count; i++)
            {
                // Writes the lowest byte first and drops bits beyond count bytes, so 0x1234 with
                // count 1 gives {0x34}. A negative value comes out in two's complement.
                data[i] = (byte)(value >> (8 * i));
            }
            return data;
        }
    }

    /// <summary>A number of Size bytes; Signed reads the top bit as sign.</summary>
    public class CanCmdNumber : CanBaseCmd
    {
        private readonly int m_Size;
        private readonly bool m_Signed;
        public CanCmdNumber(BaseBo bo, ushort index, byte subindex, Enum var, int size, bool signed)
            : base(bo, index, subindex, var)
        {
            m_Size = size;
            m_Signed = signed;
        }
        protected override byte[] GetCmdData()
        {
            CWGenericDataType var = GetObject(0);
            // A missing variable downloads size zero bytes.
            return GetBytes(var != null ? Convert.ToInt64(var.Value) : 0, m_Size);
        }
        protected override bool SetCmdData(byte[] response)
        {
            CWGenericDataType var = GetObject(0);
            // A response shorter than the size fails; bytes past the size are ignored.
            if (var == null || response == null || response.Length < m_Size)
            {
                return false;
            }
            long value = GetNumber(response, m_Size);
            // If the top bit is set, 2^(8*size) is subtracted. For size 2, 0xFFFE gives 65534 -
            // 65536 = -2.
            if (m_Signed && (value & (1L << (8 * m_Size - 1))) != 0)
            {
                value -= 1L << (8 * m_Size);
            }
            var.Value = value;
            return true;
        }
    }

    /// <summary>
    /// One byte, unsigned, so 0xFF reads as 255.
    /// </summary>
    public class CanCmdByte : CanCmdNumber
    {
        public CanCmdByte(BaseBo bo, ushort index, byte subindex, Enum var) : base(bo, index, subindex, var, 1, false) { }
    }
    public class CanCmdShort : CanCmdNumber
    {
        public CanCmdShort(BaseBo bo, ushort index, byte subindex, Enum var) : base(bo, index, subindex, var, 2, true) { }
    }
    public class CanCmdUShort : CanCmdNumber
    {
        public CanCmdUShort(BaseBo bo, ushort index, byte subindex, Enum var) : base(bo, index, subindex, var, 2, false) { }
    }
    /// <summary>The 4-byte unsigned value of a response.</summary>
    public static class CanCmdULong
    {
        public static uint GetResponseValue(byte[] response)
        {
            // A null or shorter response counts its missing bytes as 0. The cast keeps all 32 bits
            // as unsigned.
            return (uint)CanBaseCmd.GetNumber(response, 4);
        }
    }

    /// <summary>A UTF-8 text; trailing zero bytes are dropped.</summary>
    public class CanCmdString : CanBaseCmd
    {
        public CanCmdString(BaseBo bo, ushort index, byte subindex, Enum var) : base(bo, index, subindex, var) { }
        protected override byte[] GetCmdData()
        {
            CWGenericDataType var = GetObject(0);
            // A missing variable or a null text downloads an empty array.
            return Encoding.UTF8.GetBytes((var != null ? var.String : null) ?? "");
        }
        protected override bool SetCmdData(byte[] response)
        {
            CWGenericDataType var = GetObject(0);
            if (var == null || response == null)
            {
                return false;
            }
            // Only zeros at the end are trimmed; a zero inside the text stays. An empty response
            // stores an empty string and succeeds.
            var.Value = Encoding.UTF8.GetString(response).TrimEnd('\0');
            return true;
        }
    }
}
