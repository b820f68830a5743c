/*
 * Binds one tile row to a variable through the display manager. Initialize asks for the label,
 * value and visibility, plus the value-list texts and the unit when the matching LabelValueType
 * flags are set. Each callback rebuilds Label, DisplayValue and IsVisible from the item and raises
 * Updated, which clsDisplayItem passes on as its own ItemUpdated.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using SELBERO.BaseUI;
using SELBERO.BaseUI.Classes;
using SELBERO.DTM.General;

namespace SELBERO.PF.BaseUi.Classes
{
    /// <summary>
    /// A description row of a tile: a variable's label and value (the value list's text with
    /// ValueEnum, the unit with Unit), shown while the variable is valid.
    /// </summary>
    public class clsTileDescriptionItem
    {
        public clsTileDescriptionItem(string variablename, enumDataset dataset, enumTileItemValueType labelvaluetype)
        {
            VariableName = variablename;
            Dataset = dataset;
            LabelValueType = labelvaluetype;
        }

        #region Properties
        public string VariableName { get; private set; }
        public enumDataset Dataset { get; private set; }
        public enumTileItemValueType LabelValueType { get; private set; }
        /// <summary>
        /// Stays true until the first callback sets it.
        /// </summary>
        public bool IsVisible { get; private set; } = true;
        public bool ShowTitleLabel { get; set; }
        public int ColumnWidth { get; set; } = 140;
        public string Label { get; private set; } = "";
        public string DisplayValue { get; private set; } = "";
        #endregion

        public event EventHandler Updated;

        internal void Initialize(IBaseDisplayManager displaymanager)
        {
            var attributelist = new List<enumVarAttribute> { enumVarAttribute.Label, enumVarAttribute.Value, enumVarAttribute.IsVisible };
            // The extra attributes are asked for only when their flags are set, so a plain row
            // does not receive them.
            if ((LabelValueType & enumTileItemValueType.ValueEnum) == enumTileItemValueType.ValueEnum)
            {
                attributelist.Add(enumVarAttribute.EnumItemList);
            }
            if ((LabelValueType & enumTileItemValueType.Unit) != 0)
            {
                attributelist.Add(enumVarAttribute.Unit);
            }
            displaymanager.AddUIDataItem(Dataset, VariableName, UIDataItem_Update, attributelist.ToArray());
        }

        private void UIDataItem_Update(UIDataItem item, enumVarAttribute attribute)
        {
            // The invariant culture gives 1.5 as "1.5" whatever the user's culture.
            string value = Convert.ToString(item.Value, CultureInfo.InvariantCulture);
            if ((LabelValueType & enumTileItemValueType.ValueEnum) == enumTileItemValueType.ValueEnum)
            {
                foreach (EnumItem enumitem in item.EnumItemList)
                {
                    // The value goes through ToInt, so both 2 and "2" match Id 2; with no match,
                    // the plain value text stays.
                    if (enumitem.Id == item.Value.ToInt())
                    {
                        value = enumitem.Text;
                        break;
                    }
                }
            }
            // An empty unit adds nothing; otherwise 20 with unit mA gives "20 mA".
            if ((LabelValueType & enumTileItemValueType.Unit) != 0 && item.Unit != "")
            {
                value += " " + item.Unit;
            }
            // Every callback recomputes all three values, whichever attribute changed, and raises
            // Updated even when nothing differs.
            Label = item.Label;
            DisplayValue = value;
            IsVisible = item.IsVisible;
            EventHandler handler = Updated;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
