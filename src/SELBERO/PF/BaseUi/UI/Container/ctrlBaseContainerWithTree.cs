using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using SELBERO.BaseUI;
using SELBERO.BaseUI.Container;
using SELBERO.PF.BaseUi.Classes;
using SELBERO.PF.BaseUi.Classes.Events;
using SELBERO.PF.BaseUi.General;
using SELBERO.PF.BaseUi.UI.Controls;
using SELBERO.PF.BaseUi.UI.Display;

namespace SELBERO.PF.BaseUi.UI.Container
{
    /// <summary>
    /// A DTM user interface with a tree of display items on the left and the selected item on the
    /// right: a parent shows its children as tiles or tabs, a leaf its page. A derived class
    /// builds the tree in OnCreateDisplayTree; the pages learn the connection state and language.
    /// </summary>
    public class ctrlBaseContainerWithTree : FDTCWSDKGuiContainer
    {
        #region Variables
        private System.ComponentModel.IContainer components;
        private TreeView treeDisplay;
        private Splitter splitterTree;
        private Panel panelRight;
        private Label lblCaption;
        private Panel panelDisplay;
        private ImageList imageListSymbols;

        private readonly List<clsDisplayItem> m_DisplayItemList = new List<clsDisplayItem>();
        private readonly Dictionary<clsDisplayItem, TreeNode> m_NodeList = new Dictionary<clsDisplayItem, TreeNode>();

        /// <summary>Symbol colours in the order of enumTreeSymbol.</summary>
        private static readonly Color[] CSYMBOLCOLORS =
        {
            Color.FromArgb(70, 167, 150), Color.FromArgb(0, 102, 153), Color.FromArgb(0, 153, 204), Color.FromArgb(102, 102, 204),
            Color.FromArgb(204, 102, 0), Color.FromArgb(0, 153, 51), Color.FromArgb(102, 102, 102), Color.FromArgb(153, 51, 51)
        };
        #endregion

        public ctrlBaseContainerWithTree()
        {
            InitializeComponent();
        }

        #region Properties
        public clsDisplayItem SelectedItem { get; private set; }
        /// <summary>What shows the selected item: its page, tiles or tabs.</summary>
        public Control DisplayControl
        {
            get { return panelDisplay.Controls.Count > 0 ? panelDisplay.Controls[0] : null; }
        }
        /// <summary>The help page of the page shown.</summary>
        public string HelpContextId { get; private set; } = "";
        #endregion

        #region Public methods
        /// <summary>
        /// The page of a leaf: an instance of its ControlType, else a plain page. It fills its
        /// place and scrolls what does not fit.
        /// </summary>
        public virtual ctrlBaseDisplayControl CreateControlInstance(clsDisplayItem item)
        {
            ctrlBaseDisplayControl ctrl = item.ControlType != null ? (ctrlBaseDisplayControl)Activator.CreateInstance(item.ControlType) : new ctrlBaseDisplayControl();
            ctrl.Dock = DockStyle.Fill;
            if (ctrl.DisplayName == "")
            {
                ctrl.DisplayName = item.DisplayName;
            }
            return ctrl;
        }

        public void SetHelpContextId(string helpcontextid)
        {
            HelpContextId = helpcontextid ?? "";
        }

        /// <summary>Completes the entries in progress; false when the shown page must stay.</summary>
        public bool PrepareSetInvisible()
        {
            return ValidateChildren();
        }

        /// <summary>Selects the item in the tree (or shows it, when it has no tree node).</summary>
        public void ShowDisplay(clsDisplayItem item)
        {
            TreeNode node;
            if (m_NodeList.TryGetValue(item, out node) && treeDisplay.SelectedNode != node)
            {
                treeDisplay.SelectedNode = node;
            }
            else if (PrepareSetInvisible())
            {
                ShowItem(item);
            }
        }
        #endregion

        #region Protected methods
        /// <summary>Adds the top-level display items.</summary>
        protected virtual void OnCreateDisplayTree(List<clsDisplayItem> itemlist)
        {
        }

        protected override void OnInitialised()
        {
            base.OnInitialised();
            OnCreateDisplayTree(m_DisplayItemList);
            treeDisplay.BeginUpdate();
            AddNodes(treeDisplay.Nodes, m_DisplayItemList);
            treeDisplay.ExpandAll();
            treeDisplay.EndUpdate();
            foreach (clsDisplayItem item in m_DisplayItemList)
            {
                item.Initialize(DisplayManager);
            }
            if (treeDisplay.Nodes.Count > 0)
            {
                treeDisplay.SelectedNode = treeDisplay.Nodes[0];
            }
        }

        protected override void OnConnectionStatusChange(bool connected)
        {
            foreach (IBaseVariableManager2 page in GetPages(panelDisplay))
            {
                page.OnConnectionStatusChange(connected);
            }
        }

        protected override void OnLanguageIdChange(int languageid)
        {
            foreach (IBaseVariableManager2 page in GetPages(panelDisplay))
            {
                page.OnLanguageIdChange(languageid);
            }
        }
        #endregion

        #region Private methods
        /// <summary>Children shown as tabs get no node of their own.</summary>
        private void AddNodes(TreeNodeCollection nodes, List<clsDisplayItem> itemlist)
        {
            foreach (clsDisplayItem item in itemlist)
            {
                TreeNode node = nodes.Add(item.Caption);
                node.Tag = item;
                node.ImageIndex = (int)item.Symbol;
                node.SelectedImageIndex = (int)item.Symbol;
                m_NodeList[item] = node;
                item.ItemUpdated += DisplayItem_ItemUpdated;
                if (!item.ShowChildrenAsTabs)
                {
                    AddNodes(node.Nodes, item.VisibleChildList);
                }
            }
        }

        private void ShowItem(clsDisplayItem item)
        {
            SelectedItem = item;
            lblCaption.Text = item.Caption;
            Control old = DisplayControl;
            panelDisplay.Controls.Clear();
            if (old != null)
            {
                old.Dispose();
            }
            SetHelpContextId("");
            if (item.VisibleChildList.Count > 0 && item.ShowChildrenAsTabs)
            {
                var tabs = new ctrlTabViewContainer { Dock = DockStyle.Fill, ButtonWidth = 180 };
                panelDisplay.Controls.Add(tabs);
                tabs.Initialize(item, this);
            }
            else if (item.VisibleChildList.Count > 0)
            {
                var tiles = new ctrlTileButtonContainer { Dock = DockStyle.Fill };
                tiles.DisplaySelected += TileButtonContainer_DisplaySelected;
                panelDisplay.Controls.Add(tiles);
                tiles.Initialize(item, Size.Empty);
            }
            else
            {
                ctrlBaseDisplayControl page = CreateControlInstance(item);
                panelDisplay.Controls.Add(page);
                ((IBaseVariableManager)page).InitializeControl(this);
                ((IBaseVariableManager2)page).OnConnectionStatusChange(Connected);
                ((IBaseVariableManager2)page).OnLanguageIdChange(CurrentLanguageId);
                SetHelpContextId(page.HelpContextId);
            }
        }

        private static IEnumerable<IBaseVariableManager2> GetPages(Control parent)
        {
            foreach (Control ctrl in parent.Controls)
            {
                IBaseVariableManager2 page = ctrl as IBaseVariableManager2;
                if (page != null)
                {
                    yield return page;
                }
                else
                {
                    foreach (IBaseVariableManager2 child in GetPages(ctrl))
                    {
                        yield return child;
                    }
                }
            }
        }

        /// <summary>A filled circle with the symbol's initial in its colour; None stays blank.</summary>
        private static Bitmap CreateSymbol(enumTreeSymbol symbol)
        {
            var bitmap = new Bitmap(16, 16);
            if (symbol != enumTreeSymbol.None)
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                using (var brush = new SolidBrush(CSYMBOLCOLORS[(int)symbol]))
                using (var font = new Font("Arial", 7.5F, FontStyle.Bold))
                using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                {
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    g.FillEllipse(brush, 0, 0, 15, 15);
                    g.DrawString(symbol.ToString().Substring(0, 1), font, Brushes.White, new RectangleF(0, 0, 16, 16), format);
                }
            }
            return bitmap;
        }
        #endregion

        #region Eventhandlers
        private void treeDisplay_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            e.Cancel = !PrepareSetInvisible();
        }

        private void treeDisplay_AfterSelect(object sender, TreeViewEventArgs e)
        {
            ShowItem((clsDisplayItem)e.Node.Tag);
        }

        private void TileButtonContainer_DisplaySelected(object sender, DisplaySelectedEventArgs e)
        {
            ShowDisplay(e.DisplayItem);
        }

        private void DisplayItem_ItemUpdated(object sender, EventArgs e)
        {
            clsDisplayItem item = (clsDisplayItem)sender;
            m_NodeList[item].Text = item.Caption;
            if (item == SelectedItem)
            {
                lblCaption.Text = item.Caption;
            }
        }
        #endregion

        #region GUI
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.treeDisplay = new TreeView();
            this.splitterTree = new Splitter();
            this.panelRight = new Panel();
            this.lblCaption = new Label();
            this.panelDisplay = new Panel();
            this.imageListSymbols = new ImageList(this.components);
            this.panelRight.SuspendLayout();
            this.SuspendLayout();
            //
            // imageListSymbols
            //
            this.imageListSymbols.ColorDepth = ColorDepth.Depth32Bit;
            this.imageListSymbols.ImageSize = new Size(16, 16);
            foreach (enumTreeSymbol symbol in Enum.GetValues(typeof(enumTreeSymbol)))
            {
                this.imageListSymbols.Images.Add(CreateSymbol(symbol));
            }
            //
            // treeDisplay
            //
            this.treeDisplay.Dock = DockStyle.Left;
            this.treeDisplay.Font = new Font("Arial", 9.75F);
            this.treeDisplay.HideSelection = false;
            this.treeDisplay.ImageList = this.imageListSymbols;
            this.treeDisplay.ItemHeight = 22;
            this.treeDisplay.Name = "treeDisplay";
            this.treeDisplay.Width = 220;
            this.treeDisplay.BeforeSelect += new TreeViewCancelEventHandler(this.treeDisplay_BeforeSelect);
            this.treeDisplay.AfterSelect += new TreeViewEventHandler(this.treeDisplay_AfterSelect);
            //
            // splitterTree
            //
            this.splitterTree.Dock = DockStyle.Left;
            this.splitterTree.Name = "splitterTree";
            this.splitterTree.Width = 4;
            //
            // lblCaption
            //
            this.lblCaption.Dock = DockStyle.Top;
            this.lblCaption.Font = new Font("Arial", 12F, FontStyle.Bold);
            this.lblCaption.ForeColor = UiConsts.CCOLOR_HIGHLIGHTBACKCOLOR;
            this.lblCaption.Height = 36;
            this.lblCaption.Name = "lblCaption";
            this.lblCaption.Padding = new Padding(6, 0, 0, 0);
            this.lblCaption.TextAlign = ContentAlignment.MiddleLeft;
            //
            // panelDisplay
            //
            this.panelDisplay.Dock = DockStyle.Fill;
            this.panelDisplay.Name = "panelDisplay";
            this.panelDisplay.Font = new Font("Arial", 9.75F);
            //
            // panelRight
            //
            this.panelRight.BackColor = UiConsts.CCOLOR_BACKCOLOR;
            this.panelRight.Controls.Add(this.panelDisplay);
            this.panelRight.Controls.Add(this.lblCaption);
            this.panelRight.Dock = DockStyle.Fill;
            this.panelRight.Name = "panelRight";
            //
            // ctrlBaseContainerWithTree
            //
            this.Controls.Add(this.panelRight);
            this.Controls.Add(this.splitterTree);
            this.Controls.Add(this.treeDisplay);
            this.Name = "ctrlBaseContainerWithTree";
            this.Size = new Size(880, 600);
            this.panelRight.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
