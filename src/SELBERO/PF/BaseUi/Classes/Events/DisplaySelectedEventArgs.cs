/*
 * Event data that carries the display item a selection event refers to.
 */
using System;

namespace SELBERO.PF.BaseUi.Classes.Events
{
    public class DisplaySelectedEventArgs : EventArgs
    {
        public DisplaySelectedEventArgs(clsDisplayItem item)
        {
            DisplayItem = item;
        }

        public clsDisplayItem DisplayItem { get; private set; }
    }
}
