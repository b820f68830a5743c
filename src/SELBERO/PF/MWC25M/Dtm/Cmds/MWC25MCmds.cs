using System;
using System.Globalization;
using CWBaseDefinitions;
using CWGenericBase;
using SELBERO.DTM.BusinessObject;
using SELBERO.PF.MWC25M.Dtm.DataItems;
using SELBERO.PF.MWC25M.Dtm.DeviceDescription;
using SELBERO.PROTOCOL.CAN.Cmds;

namespace SELBERO.PF.MWC25M.Dtm.Cmds
{
    /// <summary>A 32-bit number read into two texts: decimal (first variable) and hex (second).</summary>
    public class CanCmdStringHEX : CanBaseCmd
    {
        public CanCmdStringHEX(BaseBo bo, ushort index, byte subindex, Enum var, Enum varhex)
            : base(bo, index, subindex, var, varhex)
        {
        }
        protected override bool SetCmdData(byte[] response)
        {
            if (response == null || response.Length < 4)
            {
                return false;
            }
            uint value = CanCmdULong.GetResponseValue(response);
            GetObject(0).Value = value.ToString(CultureInfo.InvariantCulture);
            GetObject(1).Value = value.ToString("X");
            return true;
        }
    }

    /// <summary>The parameter group number the sensor transmits with: 3 bytes (18 bits used).</summary>
    public class CanCmdTransmitPGN : CanBaseCmd
    {
        public CanCmdTransmitPGN(BaseBo bo, ushort index, byte subindex, Enum var)
            : base(bo, index, subindex, var)
        {
        }
        protected override byte[] GetCmdData()
        {
            return GetBytes(GetObject(0).Int & 0x3FFFF, 3);
        }
        protected override bool SetCmdData(byte[] response)
        {
            if (response == null || response.Length < 3)
            {
                return false;
            }
            GetObject(0).Value = (int)(GetNumber(response, 3) & 0x3FFFF);
            return true;
        }
    }

    /// <summary>
    /// The measured distance: 16 bits in units of the resolution (mm each). Besides the distance it
    /// sets the distance texts (no echo / out of range as the device descriptor tells) and the
    /// trend record "yyyy/MM/dd HH:mm:ss.fff|distance|velocity|signal quality".
    /// </summary>
    public class CanCmdDistance : CanBaseCmd
    {
        /// <summary>The raw value the sensor sends when it sees no echo.</summary>
        public const int CNOECHO = 0xFFFF;
        private readonly int m_Resolution;

        public CanCmdDistance(BaseBo bo, ushort index, byte subindex, Enum var, int resolution)
            : base(bo, index, subindex, var)
        {
            m_Resolution = resolution;
        }
        protected override bool SetCmdData(byte[] response)
        {
            if (response == null || response.Length < 2)
            {
                return false;
            }
            var bo = (DtmBo)Bo;
            var descriptor = (MWD25MDeviceDescriptor)bo.DeviceDescriptor;
            int raw = (int)GetNumber(response, 2);
            int distance = raw == CNOECHO ? descriptor.NoEchoTrendValue : raw * m_Resolution;
            string text = distance.ToString(CultureInfo.InvariantCulture);
            if (raw == CNOECHO)
            {
                text = bo.GetLangString(VAR.LabelNoEcho.ToString(), "No echo");
            }
            else if (distance < descriptor.RangeMin)
            {
                text = bo.GetLangString(VAR.LabelOutOfRangeLow.ToString(), "Out of range");
            }
            else if (distance > descriptor.RangeMax)
            {
                text = bo.GetLangString(VAR.LabelOutOfRangeHigh.ToString(), "Out of range");
            }
            GetObject(0).Value = distance;
            bo.GetObject(DATASET.DATASET0, (int)VAR.VarDistanceTextSimple).Value = text;
            bo.GetObject(DATASET.DATASET0, (int)VAR.VarDistanceText).Value = raw == CNOECHO ? text : text + " mm";
            bo.GetObject(DATASET.DATASET0, (int)VAR.VarTrendData).Value = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "|" +
                distance + "|" + bo.GetObject(DATASET.DATASET0, (int)VAR.VarVelocity).String + "|" + bo.GetObject(DATASET.DATASET0, (int)VAR.VarSignalQuality).String;
            return true;
        }
    }

    /// <summary>Operating time: 32 bits of minutes, shown as "h:mm h".</summary>
    public class CanCmdOperatingHours : CanBaseCmd
    {
        public CanCmdOperatingHours(BaseBo bo, ushort index, byte subindex, Enum var)
            : base(bo, index, subindex, var)
        {
        }
        protected override bool SetCmdData(byte[] response)
        {
            if (response == null || response.Length < 4)
            {
                return false;
            }
            uint minutes = CanCmdULong.GetResponseValue(response);
            GetObject(0).Value = (minutes / 60) + ":" + (minutes % 60).ToString("00") + " h";
            return true;
        }
    }

    /// <summary>
    /// The echoes the sensor sees: a count byte, then per echo distance (16 bits, mm), velocity
    /// (signed 16 bits, mm/s) and amplitude (8 bits); stored in the EchoArray text format.
    /// </summary>
    public class CanCmdEchoArray : CanBaseCmd
    {
        public CanCmdEchoArray(BaseBo bo, ushort index, byte subindex, int var)
            : base(bo, index, subindex, var)
        {
        }
        protected override bool SetCmdData(byte[] response)
        {
            if (response == null || response.Length < 1)
            {
                return false;
            }
            int count = Math.Min(response[0], (response.Length - 1) / 5);
            var text = new System.Text.StringBuilder(count.ToString());
            for (int i = 0; i < count; i++)
            {
                var echo = new byte[5];
                Array.Copy(response, 1 + i * 5, echo, 0, 5);
                int distance = (int)GetNumber(echo, 2);
                short velocity = (short)GetNumber(new[] { echo[2], echo[3] }, 2);
                text.Append("|" + distance + "|" + velocity + "|" + echo[4]);
            }
            GetObject(0).Value = new EchoArray(text.ToString()).ToString();
            return true;
        }
    }
}
