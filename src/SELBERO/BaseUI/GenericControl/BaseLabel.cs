/*
 * Binds a label to one variable of the chosen dataset. Initialize registers a UIDataItem for
 * either the value or the label, plus handling and visibility when asked. UIDataItem_Update
 * applies handling and visibility through BaseControl and sets Text from the value or the label.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using SELBERO.BaseUI.Classes;

namespace SELBERO.BaseUI.GenericControl
{
    /// <summary>
    /// Shows a variable's label or value; it can follow the variable's handling (read-only looks
    /// disabled) and validity (visibility).
    /// </summary>
    public class BaseLabel : Label, IBaseVariableControl
    {
        public string VariableName { get; set; } = "";
        public enumDataset Dataset { get; set; } = enumDataset.Variable;
        public EnumBaseLabelType LabelType { get; set; } = EnumBaseLabelType.Label;
        public bool UseHandling { get; set; }
        public bool UseValidity { get; set; } = true;

        void IBaseVariableControl.Initialize(IBaseDisplayManager displaymanager)
        {
            // Without a variable name no item is registered, and the label keeps its designer
            // text.
            if (VariableName != "")
            {
                // A label observes either the value or the label of its variable, never both.
                var attributelist = new List<enumVarAttribute> { LabelType == EnumBaseLabelType.Value ? enumVarAttribute.Value : enumVarAttribute.Label };
                if (UseHandling)
                {
                    attributelist.Add(enumVarAttribute.Handling);
                }
                if (UseValidity)
                {
                    attributelist.Add(enumVarAttribute.IsVisible);
                }
                displaymanager.AddUIDataItem(Dataset, VariableName, UIDataItem_Update, attributelist.ToArray());
            }
        }

        private void UIDataItem_Update(UIDataItem item, enumVarAttribute attribute)
        {
            // Callbacks that arrive after the control is disposed are ignored.
            if (IsDisposed)
            {
                return;
            }
            BaseControl.ShowHandlingAndValidity(this, item, attribute);
            switch (attribute)
            {
                case enumVarAttribute.Value:
                    // The invariant culture keeps the format the same on every locale, for example
                    // 1.5 shows as "1.5". A null value shows as empty text.
                    Text = Convert.ToString(item.Value, CultureInfo.InvariantCulture);
                    break;
                case enumVarAttribute.Label:
                    Text = item.Label;
                    break;
            }
        }
    }
}
