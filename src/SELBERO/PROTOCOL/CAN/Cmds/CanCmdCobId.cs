/*
 * Reads and writes a 32-bit CAN object-dictionary value that the device holds relative to an
 * offset. On write, the first bound object plus the offset is sent as four bytes. On read, bit 31
 * is cleared and the offset is taken off again. Both overrides work on GetObject(0) from
 * CanBaseCmd.
 */
using System;
using System.Text;
using SELBERO.DTM.BusinessObject;
using CWGenericBase;
using System.Runtime.InteropServices;

namespace SELBERO.PROTOCOL.CAN.Cmds
{
    [ComVisible(false)]
    public class CanCmdCobId
        : CanBaseCmd
    {
        #region Constructor
        /// <summary>
        /// Added on send and subtracted on receive; zero turns off the range check on receive.
        /// </summary>
        private uint m_Offset;

        public CanCmdCobId(BaseBo bo, ushort index, byte subindex, Enum var, uint offset)
            : base(bo, index, subindex, Convert.ToInt32(var))
        {
            m_Offset = offset;
        }

        public CanCmdCobId(BaseBo bo, ushort index, byte subindex, int var, uint offset)
            : base(bo, index, subindex, var)
        {
            m_Offset = offset;
        }
        #endregion

        #region Override Method

        protected override byte[] GetCmdData()
        {
            byte[] requestData = null;

            // If no object is bound, four zero bytes are still returned.
            requestData = new byte[4];
            CWGenericDataType var = GetObject(0);
            if (var != null)
            {
                // BitConverter follows host byte order, so on a little-endian host value 5 with
                // offset 0x180 gives 0x185 and the bytes 85 01 00 00.
                byte[] btOffset = System.BitConverter.GetBytes(((UInt32)var.Int)+m_Offset);
                for (int i = 0; i < 4; i++)
                {
                    requestData[i] = btOffset[i];
                }
            }

            return requestData;
        }

        protected override bool SetCmdData(byte[] response)
        {
            bool bResult = false;
            if (response != null && response.Length >= 4)
            {
                CWGenericDataType var = null;

                var = GetObject(0);

                if (var != null)
                {
                    // Bit 31 is masked off before the offset is compared.
                    uint uiData = (CanCmdULong.GetResponseValue(response) & 0x7FFFFFFF);
                    if (m_Offset > 0)
                    {
                        // Only offset+1 to offset+0x7F is accepted: with offset 0x180, a reply of
                        // 0x185 stores 5, while 0x180 or 0x200 store 0.
                        if ((uiData > m_Offset) && (uiData <= (m_Offset + 0x7F)))
                        {
                            uiData -= m_Offset;
                        }
                        else
                        {
                            uiData = 0;
                        }
                    }

                    var.Value = uiData;
                    bResult = true;
                }
            }

            return bResult;
        }
        #endregion
    }
}
