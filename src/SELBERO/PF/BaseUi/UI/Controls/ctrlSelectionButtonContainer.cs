/*
 * Shows one selection button for each enum item of a single named variable and keeps the checked
 * button in step with that variable in both directions. OnInitialised registers UIDataItem_Update
 * for the variable's value, its handling and either its full or its valid enum item list. That
 * callback moves itself onto the UI thread and stores the value and handling. When a list arrives,
 * it throws away every button and builds a new row. The stored m_Value and m_Handling let a list
 * that arrives after the value still check the right button and apply the right handling. Checking
 * a button writes that button's Id back to the variable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using SELBERO.PF.BaseUi.Classes;
using SELBERO.BaseUI.GenericControl;
using SELBERO.BaseUI.Classes;

namespace SELBERO.PF.BaseUi.UI.Controls
{
    public class ctrlSelectionButtonContainer : BaseDisplayControl
    {
        #region Internal Constructor, Destructor, GUI form

        #region private fields

        /// <summary>
        /// An empty name means OnInitialised subscribes to nothing, so no buttons are ever created.
        /// </summary>
        private String m_VariableName = "";

        /// <summary>
        /// Last value received. It is kept so that buttons built by a later list rebuild can be
        /// checked to match it.
        /// </summary>
        private Int32 m_Value;

        /// <summary>
        /// The buttons currently shown, in item-list order. This control owns them and disposes
        /// them on each rebuild.
        /// </summary>
        private List<ctrlSelectionButton> m_CtrlList = new List<ctrlSelectionButton>();

        /// <summary>
        /// Width of every button except the first, which gets 20 more. A change takes effect only
        /// at the next list rebuild.
        /// </summary>
        private Int32 m_ButtonWidth = 300;

        /// <summary>
        /// Chooses whether the rows come from ValidEnumItemList or EnumItemList. Only one of the
        /// two is requested.
        /// </summary>
        private Boolean m_OnlyValidItems;

        #endregion

        #region Internal events

        #endregion

        #region GUI & System.ComponentModel.Container

        private System.ComponentModel.IContainer components;

        #endregion

        internal ctrlSelectionButtonContainer() : base() { /* Parameterlosen Konstruktor sperren */}

        /// <summary>
        /// Erstellt eine neue Instanz.
        /// </summary>
        /// <param name="displayname">Der Anzeigename des virtuellen Displays.</param>
        public ctrlSelectionButtonContainer(String displayname, String variablename, Boolean onlyvaliditems = false)
            : base(displayname, false)
        {
            InitializeComponent();
            m_VariableName = variablename;
            m_OnlyValidItems = onlyvaliditems;
            // A single delegate instance is kept so that the same handler can be detached with -=
            // before a button is disposed.
            m_DlgtCheckedChanged = new EventHandler(ctrlSelectionButton_CheckedChanged);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Repaints the first child that is a ctrlTileButton bound to this item and then stops. If
        /// no child matches, nothing happens.
        /// </summary>
        public void UpdateDisplayItemCaption(clsDisplayItem item)
        {
            foreach (Control ctrl in this.Controls)
            {
                ctrlTileButton button = ctrl as ctrlTileButton;
                if (button != null && button.DisplayItem == item)
                {
                    ctrl.Invalidate();
                    return;
                }
            }     
        }          

        #endregion

        #region EVENTHANDLERS

        #region private eventhandlers

        private System.EventHandler m_DlgtCheckedChanged;
        
        /// <summary>
        /// Exactly one of the two list attributes is requested, so UIDataItem_Update only ever sees
        /// one kind of list and builds buttons from it.
        /// </summary>
        protected override void OnInitialised()
        {
            base.OnInitialised();
            if (!String.IsNullOrEmpty(m_VariableName))
            {
                List<SELBERO.BaseUI.Classes.enumVarAttribute> attributelist = new List<SELBERO.BaseUI.Classes.enumVarAttribute>();
                attributelist.Add(SELBERO.BaseUI.Classes.enumVarAttribute.Value);
                attributelist.Add(SELBERO.BaseUI.Classes.enumVarAttribute.Handling);
                if (m_OnlyValidItems)
                {
                    attributelist.Add(SELBERO.BaseUI.Classes.enumVarAttribute.ValidEnumItemList);
                }
                else
                {
                    attributelist.Add(SELBERO.BaseUI.Classes.enumVarAttribute.EnumItemList);
                }
                DisplayManager.AddUIDataItem(SELBERO.BaseUI.enumDataset.Variable, m_VariableName, UIDataItem_Update, attributelist.ToArray());
            }                        
        }

        /// <summary>
        /// Existing buttons are recoloured here. Buttons created later copy BackColor when they are
        /// built.
        /// </summary>
        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
            foreach (ctrlSelectionButton ctrl in m_CtrlList)
            {
                ctrl.BackColor = this.BackColor;
            }
        }

        #region ctrlSelectionButton

        protected Int32 ButtonWidth
        {
            get
            {
                return m_ButtonWidth;
            }
            set
            {
                m_ButtonWidth = value;
            }
        }

        /// <summary>
        /// Only a button that becomes checked writes its Id. The event for a button turning
        /// unchecked writes nothing.
        /// </summary>
        private void ctrlSelectionButton_CheckedChanged(Object sender, EventArgs e)
        {
            this.Invalidate();
            ctrlSelectionButton button = sender as ctrlSelectionButton;

            if ((button != null) && button.Checked)
            {
                this.WriteVariable(SELBERO.BaseUI.enumDataset.Variable, m_VariableName, button.Id);
            }
        }
        #endregion

        /// <summary>
        /// Kept so that buttons created by a later list rebuild get the current handling.
        /// </summary>
        private SELBERO.BaseUI.enumHandling m_Handling;
        /// <summary>
        /// The callback can arrive on another thread. BeginInvoke posts the same call to the UI
        /// thread, where InvokeRequired is false and the update runs. Updates that arrive after
        /// disposal are dropped.
        /// </summary>
        private void UIDataItem_Update(UIDataItem item, SELBERO.BaseUI.Classes.enumVarAttribute attribute)
        {
            if (!this.IsDisposed)
            {
                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new SELBERO.BaseUI.General.Action<UIDataItem, SELBERO.BaseUI.Classes.enumVarAttribute>(UIDataItem_Update), item, attribute);
                }
                else
                {
                    List<EnumItem> itemlist = null;
                    switch (attribute)
                    {
                        case SELBERO.BaseUI.Classes.enumVarAttribute.Value:
                            // Convert.ToInt32 gives 0 for a null value and throws for text that is
                            // not numeric. Only the first button with a matching Id is checked. If
                            // no button matches, the current check stays as it is.
                            m_Value = Convert.ToInt32(item.Value);
                            foreach (ctrlSelectionButton ctrl in m_CtrlList)
                            {
                                if (ctrl.Id == m_Value)
                                {
                                    // Checked is set only when it is still false, so a repeated
                                    // value does not change the button state again.
                                    if (!ctrl.Checked)
                                    {
                                        ctrl.Checked = true;
                                    }
                                    break;
                                }
                            }                            
                            break;
                        case SELBERO.BaseUI.Classes.enumVarAttribute.Handling:
                            m_Handling = item.Handling;
                            foreach (ctrlSelectionButton ctrl in m_CtrlList)
                            {
                                ctrl.Handling = m_Handling;
                            }                            
                            break;
                        // The two list cases only pick up the list. The rebuild below is shared by
                        // both.
                        case SELBERO.BaseUI.Classes.enumVarAttribute.EnumItemList:
                            itemlist = item.EnumItemList;
                            break;
                        case SELBERO.BaseUI.Classes.enumVarAttribute.ValidEnumItemList:
                            itemlist = item.ValidEnumItemList;
                            break;
                    }

                    // The rebuild order matters. The buttons are first detached from Controls,
                    // then the handler is removed so that disposal cannot call back into this
                    // control, and only then is each button disposed.
                    if (itemlist != null)
                    {
                        this.Controls.Clear();
                        foreach (ctrlSelectionButton button in m_CtrlList)
                        {
                            button.CheckChanged -= m_DlgtCheckedChanged;
                            button.Dispose();
                        }
                        m_CtrlList.Clear();

                        {
                            // Example: with ButtonWidth 300 the first button is 320 wide and every
                            // following button is 300 wide.
                            Int32 width = m_ButtonWidth + 20;
                            foreach (EnumItem enumitem in itemlist)
                            {
                                ctrlSelectionButton ctrlButton = new ctrlSelectionButton();
                                ctrlButton.Id = enumitem.Id;                                                                
                                ctrlButton.Text = enumitem.Text;
                                // With Dock = Left, the button at the back of the z-order is laid
                                // out first. The BringToFront pass below reverses the order of
                                // addition, so the first item ends up leftmost.
                                ctrlButton.Dock = DockStyle.Left;
                                ctrlButton.Visible = true;
                                ctrlButton.Width = width;
                                ctrlButton.BackColor = this.BackColor;
                                ctrlButton.Handling = m_Handling;
                                ctrlButton.TabStop = false;
                                ctrlButton.CheckChanged += m_DlgtCheckedChanged;
                                //Nach dem Dock setzten
                                width = m_ButtonWidth;
                                // Uses the stored value, so a value received before the list still
                                // selects the right button.
                                if (ctrlButton.Id == m_Value)
                                {
                                    ctrlButton.Checked = true;
                                }
                                m_CtrlList.Add(ctrlButton);
                                this.Controls.Add(ctrlButton);
                            }
                            foreach (ctrlSelectionButton ctrl in m_CtrlList)
                            {
                                ctrl.BringToFront();
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region Destruktor

        /// <summary>
        /// The buttons are child controls, so the base dispose releases any that are still
        /// attached.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            //Clean up any resources being used.
            if (disposing)
            {
                if (components != null) components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region GUI

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ctrlTileButtonContainer
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Name = "ctrlTileButtonContainer";
            this.ResumeLayout(false);

        }
        #endregion

        #endregion

    }
}
