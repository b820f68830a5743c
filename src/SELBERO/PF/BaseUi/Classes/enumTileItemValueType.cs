/*
 * Bit flags for the parts of a tile item's value to show.
 */
using System;

namespace SELBERO.PF.BaseUi.Classes
{
    [Flags]
    public enum enumTileItemValueType
    {
        None = 0,
        Value = 1,
        /// <summary>
        /// Equals 3, so ValueEnum also sets the Value bit.
        /// </summary>
        ValueEnum = 2 + 1,
        Label = 4,
        Unit = 8
    }
}
