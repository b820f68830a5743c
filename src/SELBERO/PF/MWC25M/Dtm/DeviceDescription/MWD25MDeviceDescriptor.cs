/*
 * Holds device-specific settings read from a device's XML element, on top of the CAN descriptor.
 * These are the ranges, the resolution factor, the output kinds, the auto offsets, an echo trend
 * value and a button lock flag. Each setting keeps its field default unless the matching attribute
 * is present.
 */
using SELBERO.DTM.General;
using SELBERO.PROTOCOL.CAN.DeviceDescription;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Xml;

namespace SELBERO.PF.MWC25M.Dtm.DeviceDescription
{
    [ComVisible(false)]
    public class MWD25MDeviceDescriptor : CanDeviceDescriptor
    {
        /// <summary>
        /// Defaults when the attribute is absent: RangeMax 255, resolution factor 10, RangeMin 0,
        /// and output kinds at the enum's zero value.
        /// </summary>
        private int m_RangeMax = 255;
        private int m_ResolutionFactor = 10;
        private int m_RangeMin;
        private enumOutputKind m_OutputType1;
        private enumOutputKind m_OutputType2;
        public readonly int NoEchoTrendValue;
        public readonly int AutoAmplitudeOffset = 2;
        public readonly int AutoDistanceOffset = 2;
        public readonly bool ProgrammingButtonsLocked = true;

        public MWD25MDeviceDescriptor(XmlElement deviceelement, string datapath, string id) : base(deviceelement, datapath, id)
        {
            if (deviceelement.HasAttribute("NoEchoTrendValue"))
            {
                this.NoEchoTrendValue = ToolFunctions.ToInt(deviceelement.GetAttribute("NoEchoTrendValue"));
            }
            if (deviceelement.HasAttribute("ProgrammingButtonsLocked"))
            {
                // Only "YES", in any letter case, gives true. Any other value that is present,
                // such as "no", gives false, while a missing attribute keeps true.
                this.ProgrammingButtonsLocked = deviceelement.GetAttribute("ProgrammingButtonsLocked").ToUpper() == "YES";
            }
            if (deviceelement.HasAttribute("AutoAmplitudeOffset"))
            {
                this.AutoAmplitudeOffset = ToolFunctions.ToInt(deviceelement.GetAttribute("AutoAmplitudeOffset"));
            }
            // The attribute is looked up under exactly this spelling, so device files must use
            // AutoDistanceeOffset.
            if (deviceelement.HasAttribute("AutoDistanceeOffset"))
            {
                this.AutoDistanceOffset = ToolFunctions.ToInt(deviceelement.GetAttribute("AutoDistanceeOffset"));
            }
            if (deviceelement.HasAttribute("ResFactor"))
            {
                this.m_ResolutionFactor = ToolFunctions.ToInt(deviceelement.GetAttribute("ResFactor"));
            }
            if (deviceelement.HasAttribute("RangeMin"))
            {
                this.m_RangeMin = ToolFunctions.ToInt(deviceelement.GetAttribute("RangeMin"));
            }
            if (deviceelement.HasAttribute("RangeMax"))
            {
                this.m_RangeMax = ToolFunctions.ToInt(deviceelement.GetAttribute("RangeMax"));
            }

            string upper;
            if (deviceelement.HasAttribute("OutputType1"))
            {
                upper = deviceelement.GetAttribute("OutputType1").ToUpper();
                // Only ANALOG and SWITCH, in any letter case, are recognized. Any other text
                // leaves the output kind unchanged.
                switch (upper)
                {
                    case "ANALOG":
                        this.m_OutputType1 = enumOutputKind.Analog;
                        break;
                    case "SWITCH":
                        this.m_OutputType1 = enumOutputKind.Switch;
                        break;
                }
            }
            if (deviceelement.HasAttribute("OutputType2"))
            {
                upper = deviceelement.GetAttribute("OutputType2").ToUpper();
                switch (upper)
                {
                    case "ANALOG":
                        this.m_OutputType2 = enumOutputKind.Analog;
                        break;
                    case "SWITCH":
                        this.m_OutputType2 = enumOutputKind.Switch;
                        break;
                }
            }
        }

        /// <summary>
        /// Does no cleanup of its own and returns true.
        /// </summary>
        protected override bool Dispose(bool disposing)
        {
            return true;
        }

        public int ResolutionFactor { get { return m_ResolutionFactor; } }
        public int RangeMax { get { return m_RangeMax; } }
        public int RangeMin { get { return m_RangeMin; } }
        public enumOutputKind OutputType1 { get { return m_OutputType1; } }
        public enumOutputKind OutputType2 { get { return m_OutputType2; } }
    }
}
