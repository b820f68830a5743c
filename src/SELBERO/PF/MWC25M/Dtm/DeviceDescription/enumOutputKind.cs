/*
 * Names three output kinds as integer enum values from zero to two.
 */
using System.Xml.Serialization;
using System.Windows.Forms;

namespace SELBERO.PF.MWC25M.Dtm.DeviceDescription
{
    public enum enumOutputKind
    {
        /// <summary>
        /// Being zero, this is the value of any unset field of this type.
        /// </summary>
        None = 0,

        Switch = 1,

        Analog = 2
    };
}
