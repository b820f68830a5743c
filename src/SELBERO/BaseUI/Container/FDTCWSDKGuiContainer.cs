/*
 * Hosts a DTM user interface for the frame. Init casts the given DTM, builds the display manager
 * from its language data, language and SDK manager component, and subscribes to online and
 * language changes. Both handlers move themselves to the UI thread before updating state and
 * calling the virtual hooks. PrepareToRelease, which Dispose also calls, undoes the subscriptions
 * and disposes the display manager. Init must run before any release for that to take effect.
 */
using System;
using System.Windows.Forms;
using CWGenericBase;
using Jigfdt.Fdt100;
using SDKTYPELIBLib;
using SELBERO.DTM.BusinessObject;
using SELBERO.Language;

namespace SELBERO.BaseUI.Container
{
    /// <summary>
    /// A DTM user interface that the frame creates by its ProgId. Init binds it to the DTM: the
    /// SDK manager component, the language data, the language and the connection state.
    /// </summary>
    public class FDTCWSDKGuiContainer : UserControl, IDtmActiveXControl
    {
        #region Variables
        private CWBaseDTM m_Dtm;
        private BaseBo m_Bo;
        private DelegateLanguageChanged m_DlgtLanguageChanged;
        #endregion

        #region Properties
        public BaseDisplayManager DisplayManager { get; private set; }
        public int CurrentLanguageId { get; private set; }
        /// <summary>True while the DTM is online with its device.</summary>
        public bool Connected { get; private set; }
        #endregion

        #region IDtmActiveXControl
        public bool Init(IDtm dtm, int functionId)
        {
            // The cast throws an InvalidCastException when the DTM is not a CWBaseDTM.
            m_Dtm = (CWBaseDTM)dtm;
            CurrentLanguageId = m_Dtm.LanguageId;
            // Each `as` gives null when the resource or the component is not of the expected type.
            DisplayManager = new BaseDisplayManager(m_Dtm.Resource as DianavLoc, CurrentLanguageId, m_Dtm.Components.GetComponent("SDKManager") as ISDKManager);
            m_Bo = (BaseBo)m_Dtm.BOModule;
            Connected = m_Bo.IsOnline;
            m_Bo.OnlineChanged += Bo_OnlineChanged;
            // The delegate is kept in a field so that Delegate.Remove in PrepareToRelease finds
            // the same instance.
            m_DlgtLanguageChanged = new DelegateLanguageChanged(Dtm_LanguageChanged);
            // Combine appends this handler to any handlers already registered.
            m_Dtm.Delegates.DelegateLanguageChanged = (DelegateLanguageChanged)Delegate.Combine(m_Dtm.Delegates.DelegateLanguageChanged, m_DlgtLanguageChanged);
            OnInitialised();
            return true;
        }

        /// <summary>Stops listening to the DTM and releases every observer of the display.</summary>
        public bool PrepareToRelease()
        {
            // Clearing m_Dtm below makes a second call, for example from Dispose, do nothing.
            if (m_Dtm != null)
            {
                m_Bo.OnlineChanged -= Bo_OnlineChanged;
                m_Dtm.Delegates.DelegateLanguageChanged = (DelegateLanguageChanged)Delegate.Remove(m_Dtm.Delegates.DelegateLanguageChanged, m_DlgtLanguageChanged);
                // Disposing the display manager also disposes its scopes and their items.
                DisplayManager.Dispose();
                m_Dtm = null;
            }
            return true;
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                PrepareToRelease();
            }
            base.Dispose(disposing);
        }

        #region Events
        /// <summary>Runs at the end of Init, with the display manager ready.</summary>
        protected virtual void OnInitialised()
        {
        }
        protected virtual void OnConnectionStatusChange(bool connected)
        {
        }
        protected virtual void OnLanguageIdChange(int languageid)
        {
        }

        private void Bo_OnlineChanged(object sender, EventArgs e)
        {
            // BeginInvoke queues the same handler on the UI thread and returns without waiting.
            if (InvokeRequired)
            {
                BeginInvoke(new EventHandler(Bo_OnlineChanged), sender, e);
                return;
            }
            // The hook fires only when the online state actually differs from the stored one.
            if (m_Bo != null && Connected != m_Bo.IsOnline)
            {
                Connected = m_Bo.IsOnline;
                OnConnectionStatusChange(Connected);
            }
        }

        private void Dtm_LanguageChanged(int languageid)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new DelegateLanguageChanged(Dtm_LanguageChanged), languageid);
                return;
            }
            // The new language is stored first, then the items fetch their texts, and only then
            // does the subclass hook run.
            CurrentLanguageId = languageid;
            DisplayManager.OnLanguageChange(languageid);
            OnLanguageIdChange(languageid);
        }
        #endregion
    }
}
