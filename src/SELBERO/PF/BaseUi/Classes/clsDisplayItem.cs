using System;
using System.Collections.Generic;
using SELBERO.BaseUI;
using SELBERO.BaseUI.Classes;
using SELBERO.PF.BaseUi.UI.Container;

namespace SELBERO.PF.BaseUi.Classes
{
    /// <summary>
    /// One item of a display tree. A leaf shows its page (ControlType); a parent shows its visible
    /// children as tiles, or as tabs with ShowChildrenAsTabs. The caption is the label of the
    /// display name in the language data; tile description rows show variable values.
    /// </summary>
    public class clsDisplayItem
    {
        #region Variables
        private readonly List<clsDisplayItem> m_ChildList = new List<clsDisplayItem>();
        private string m_Caption;
        #endregion

        public clsDisplayItem(string displayname, enumTreeSymbol symbol, Type controltype = null)
        {
            DisplayName = displayname;
            Symbol = symbol;
            ControlType = controltype;
            m_Caption = "#" + displayname + "#";
        }

        #region Properties
        public string DisplayName { get; private set; }
        public enumTreeSymbol Symbol { get; private set; }
        /// <summary>The page class of a leaf (a ctrlBaseDisplayControl); null gives a plain page.</summary>
        public Type ControlType { get; private set; }
        public bool ShowChildrenAsTabs { get; set; }
        public bool IsVisible { get; set; } = true;
        public string Caption
        {
            get { return m_Caption; }
        }
        public List<clsDisplayItem> VisibleChildList
        {
            get { return m_ChildList.FindAll(IsVisibleItem); }
        }
        public List<clsTileDescriptionItem> TileDescriptionItemList { get; private set; } = new List<clsTileDescriptionItem>();
        #endregion

        /// <summary>Raised when the caption or a description row changes.</summary>
        public event EventHandler ItemUpdated;

        #region Methods
        public clsDisplayItem AddChild(clsDisplayItem item)
        {
            m_ChildList.Add(item);
            return item;
        }

        /// <summary>Adds a description row to the item's tile; returns the item.</summary>
        public clsDisplayItem AddTileDescription(string variablename, enumDataset dataset, enumTileItemValueType labelvaluetype)
        {
            var row = new clsTileDescriptionItem(variablename, dataset, labelvaluetype);
            row.Updated += new EventHandler(Row_Updated);
            TileDescriptionItemList.Add(row);
            return this;
        }

        /// <summary>Binds the caption and description rows of the item and its children.</summary>
        public void Initialize(IBaseDisplayManager displaymanager)
        {
            displaymanager.AddUIDataItem(enumDataset.Variable, DisplayName, UIDataItem_Update, enumVarAttribute.Label);
            foreach (clsTileDescriptionItem row in TileDescriptionItemList)
            {
                row.Initialize(displaymanager);
            }
            foreach (clsDisplayItem child in m_ChildList)
            {
                child.Initialize(displaymanager);
            }
        }

        private void UIDataItem_Update(UIDataItem item, enumVarAttribute attribute)
        {
            if (m_Caption != item.Label)
            {
                m_Caption = item.Label;
                OnItemUpdated();
            }
        }

        private static bool IsVisibleItem(clsDisplayItem item)
        {
            return item.IsVisible;
        }

        private void Row_Updated(object sender, EventArgs e)
        {
            OnItemUpdated();
        }

        private void OnItemUpdated()
        {
            EventHandler handler = ItemUpdated;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
        #endregion
    }
}
