/*
 * Gives a tab-like view: a row of selection buttons, one for each visible child of a parent
 * display item, above a panel that shows the page of the checked button. Initialize stores the
 * owning container, builds the buttons and checks the first one. Checking a button asks the
 * container whether the current page may be hidden. If it may, the old page is disposed and a new
 * one is created by the container, connected to it and given the container's connection state and
 * language. If it may not, the button of the current page is checked again. m_CheckedLocked stops
 * the handler from re-entering while it changes Checked itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using SELBERO.PF.BaseUi.UI.Container;
using SELBERO.PF.BaseUi.UI.Display;
using SELBERO.PF.BaseUi.Classes;
using SELBERO.BaseUI;
using SELBERO.BaseUI.GenericControl;
using SELBERO.BaseUI.Container;
using SELBERO.BaseUI.Classes;

namespace SELBERO.PF.BaseUi.UI.Controls
{
    public class ctrlTabViewContainer : ctrlUIBase
    {
        #region Private constants

        private const String CTABCAPTIONSPACE = "     ";              

        #endregion

        #region Private fields

        #region GUI & System.ComponentModel.Container

        private System.ComponentModel.IContainer components;        
        private System.Windows.Forms.Panel panelButtons;
        private System.Windows.Forms.Panel panelData;

        #endregion

        /// <summary>
        /// Set by Initialize and used for every page change. The check handler assumes it is set
        /// before any button is checked.
        /// </summary>
        private ctrlBaseContainerWithTree m_Container;

        private List<ctrlSelectionButton> m_CtrlList = new List<ctrlSelectionButton>();

        /// <summary>
        /// Read only in Initialize, so it must be set before that call to have any effect.
        /// </summary>
        private Int32 m_ButtonWidth = 300;

        #endregion

        #region Internal events

        #endregion

        #region Public events

        #endregion

        #region Constructor, Destructor

        public ctrlTabViewContainer() : base()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // A single delegate instance is kept so that every button uses the same handler.
            m_DlgtCheckedChanged = new EventHandler(ctrlSelectionButton_CheckedChanged);
        }

        protected override void Dispose(bool disposing)
        {
            //Clean up any resources being used.
            if (disposing)
            {
                if (components != null) components.Dispose();
                // Controls.Clear detaches the page, so it is disposed here.
                Control page = panelData.Controls.Count > 0 ? panelData.Controls[0] : null;
                panelData.Controls.Clear();
                if (page != null) page.Dispose();
            }
            // The container reference is cleared on both dispose paths.
            m_Container = null;
            base.Dispose(disposing);
        }

        public Int32 ButtonWidth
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

        public ctrlBaseDisplayControl SelectedControl
        {
            get
            {
                return null;
            }
        }

        #endregion

        #region Public methods

        public void UpdateDisplayItemCaption(clsDisplayItem item)
        {
        }

        /// <summary>
        /// Initialisierung der Klasse nach der Objektererstellung.
        /// </summary>
        public void Initialize(SELBERO.PF.BaseUi.Classes.clsDisplayItem parentitem, ctrlBaseContainerWithTree container)
        {
            // The container is stored before the buttons are created, because checking the first
            // button below goes through the handler that uses it.
            m_Container = container;                        

            // Example: with ButtonWidth 300 the first tab is 320 wide and the rest are 300 wide.
            Int32 width = m_ButtonWidth + 20;
            foreach (clsDisplayItem item in parentitem.VisibleChildList)
            {
                ctrlSelectionButton ctrlButton = new ctrlSelectionButton();
                ctrlButton.DisplayItem = item;
                ctrlButton.Text = item.Caption;
                ctrlButton.Dock = DockStyle.Left;
                ctrlButton.Visible = true;
                ctrlButton.Width = width;
                ctrlButton.BackColor = this.BackColor;
                ctrlButton.CheckChanged += m_DlgtCheckedChanged;
                //Nach dem Dock setzten
                width = m_ButtonWidth;
                m_CtrlList.Add(ctrlButton);
                panelButtons.Controls.Add(ctrlButton);
            }

            // The BringToFront pass reverses the z-order so that, with Dock = Left, the tabs run
            // left to right in child order. With no visible children there are no tabs and no page
            // is shown.
            if (m_CtrlList.Count > 0)
            {
                foreach (ctrlSelectionButton ctrl in m_CtrlList)
                {
                    ctrl.BringToFront();
                }
                m_CtrlList[0].Checked = true;
            }
        }

        #endregion     

        #region Private methods

        #region Eventhandlers

        private System.EventHandler m_DlgtCheckedChanged;
        private Boolean m_CheckedLocked;

        private void ctrlSelectionButton_CheckedChanged(Object sender, EventArgs e)
        {
            // Calls made while the handler is running, including the one caused by re-checking a
            // tab at the line that sets item.Checked, return at once.
            if (m_CheckedLocked) return;
            m_CheckedLocked = true;
            try
            {
                this.Invalidate();
                ctrlSelectionButton button = sender as ctrlSelectionButton;

                if ((button != null) && button.Checked)
                {
                    Boolean done = false;
                    ctrlBaseDisplayControl ctrl = null;
                    // Only an existing page that is a display control can refuse the switch. Any
                    // other child is replaced without asking the container.
                    if (panelData.Controls.Count > 0)
                    {
                        ctrl = panelData.Controls[0] as ctrlBaseDisplayControl;
                        if (ctrl != null && !m_Container.PrepareSetInvisible())
                        {

                            // The tab to restore is matched by comparing the DisplayName of its
                            // display item with the DisplayName of the page still shown.
                            foreach (ctrlSelectionButton item in m_CtrlList)
                            {
                                if (item.DisplayItem.DisplayName == ctrl.DisplayName)
                                {
                                    item.Checked = true;
                                    break;
                                }
                            }
                            done = true;
                        }
                    }

                    if (!done)
                    {
                        String helpcontextid = "";
                        panelData.Controls.Clear();
                        if (ctrl != null) ctrl.Dispose();
                        // Runs when no page is shown, the shown child is not a display control, or
                        // the container agreed to hide it. The old page is removed and disposed
                        // first, and a null result leaves panelData empty.
                        ctrl = m_Container.CreateControlInstance(button.DisplayItem);
                        if (ctrl != null)
                        {
                            ctrl.TabStop = true;
                            ctrl.Visible = true;
                            // The page is added to panelData before InitializeControl is called,
                            // so it is already parented when it connects to the container.
                            panelData.Controls.Add(ctrl);                            
                            IBaseVariableManager variablemanager = ctrl as IBaseVariableManager;
                            if (variablemanager != null)
                            {
                                IBaseVariableManager2 variablemanager2 = ctrl as IBaseVariableManager2;
                                variablemanager.InitializeControl(m_Container);
                                if (variablemanager2 != null)
                                {
                                    // The page starts with the container's current connection
                                    // state and language, not with defaults.
                                    variablemanager2.OnConnectionStatusChange(m_Container.Connected);
                                    variablemanager2.OnLanguageIdChange(m_Container.CurrentLanguageId);
                                }
                            }
                            helpcontextid = ctrl.HelpContextId;
                        }
                        m_Container.SetHelpContextId(helpcontextid);
                    }
                }
            }
            catch (Exception ex)
            {
                // The tab stays empty: no help page, and the user is told why.
                m_Container.SetHelpContextId("");
                MessageBox.Show(ex.Message);
            }
            // The lock is released after both the normal path and the catch path, so a failed page
            // creation does not block later tab changes.
            m_CheckedLocked = false;
        }

        #endregion

        #endregion

        #region GUI

        /// <summary>
        /// Die InitializeComponent-Prozedur ist Bestandteil der visuellen Entwicklungsumgebung und kann mit ihr bearbeitet werden.
        /// Der Quelltext der Prozedur kann von einem Codegenerator automatisch bearbeitet werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelButtons = new System.Windows.Forms.Panel();
            this.panelData = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // panelButtons
            // 
            this.panelButtons.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelButtons.Location = new System.Drawing.Point(0, 0);
            this.panelButtons.Name = "panelButtons";
            this.panelButtons.Size = new System.Drawing.Size(554, 43);
            this.panelButtons.TabIndex = 2;
            // 
            // panelData
            // 
            this.panelData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelData.Location = new System.Drawing.Point(0, 43);
            this.panelData.Name = "panelData";
            this.panelData.Size = new System.Drawing.Size(554, 306);
            this.panelData.TabIndex = 3;
            // 
            // ctrlTabViewContainer
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.panelData);
            this.Controls.Add(this.panelButtons);
            this.Name = "ctrlTabViewContainer";
            this.Size = new System.Drawing.Size(554, 349);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
