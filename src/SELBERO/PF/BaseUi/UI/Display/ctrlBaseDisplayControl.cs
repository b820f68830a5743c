using System;
using SELBERO.BaseUI;
using SELBERO.BaseUI.Container;
using SELBERO.BaseUI.GenericControl;

namespace SELBERO.PF.BaseUi.UI.Display
{
    /// <summary>
    /// A display page of a container. The container binds it to a display manager scope of its
    /// own, which releases the page's observers when the page leaves the container, and tells it
    /// the connection state and language.
    /// </summary>
    public class ctrlBaseDisplayControl : BaseDisplayControl, IBaseVariableManager, IBaseVariableManager2
    {
        private BaseDisplayManager m_DisplayScope;

        public ctrlBaseDisplayControl() : this("")
        {
        }
        public ctrlBaseDisplayControl(string displayname) : base(displayname, true)
        {
        }

        #region Properties
        /// <summary>The help page of this display.</summary>
        public string HelpContextId { get; set; } = "";
        #endregion

        #region IBaseVariableManager
        void IBaseVariableManager.InitializeControl(FDTCWSDKGuiContainer container)
        {
            if (m_DisplayScope == null)
            {
                m_DisplayScope = container.DisplayManager.CreateScope();
                Initialize(m_DisplayScope);
            }
        }
        void IBaseVariableManager2.OnConnectionStatusChange(bool connected)
        {
            OnConnectionStatusChange(connected);
        }
        /// <summary>The page's labels follow the language through its display manager scope.</summary>
        void IBaseVariableManager2.OnLanguageIdChange(int languageid)
        {
        }
        #endregion

        #region Events
        protected virtual void OnConnectionStatusChange(bool connected)
        {
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            if (Parent == null)
            {
                ReleaseDisplayScope();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseDisplayScope();
            }
            base.Dispose(disposing);
        }

        private void ReleaseDisplayScope()
        {
            if (m_DisplayScope != null)
            {
                m_DisplayScope.Dispose();
                m_DisplayScope = null;
            }
        }
        #endregion
    }
}
