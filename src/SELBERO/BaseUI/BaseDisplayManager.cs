using System.Collections.Generic;
using SDKTYPELIBLib;
using SELBERO.BaseUI.Classes;
using SELBERO.DDExplorer;
using SELBERO.Language;

namespace SELBERO.BaseUI
{
    /// <summary>
    /// The display manager of a user interface: creates the UIDataItems over the DTM's SDK manager
    /// and language data and passes language changes on. A page gets a scope of its own, which
    /// releases the page's observers when the page goes.
    /// </summary>
    public class BaseDisplayManager : DisposableBaseClass, IBaseDisplayManager
    {
        #region Variables
        private readonly UIData m_UIData;
        private readonly BaseDisplayManager m_Parent;
        private readonly List<UIDataItem> m_ItemList = new List<UIDataItem>();
        private readonly List<BaseDisplayManager> m_ScopeList = new List<BaseDisplayManager>();
        #endregion

        public BaseDisplayManager(DianavLoc dianavloc, int langid, ISDKManager manager)
        {
            m_UIData = new UIData { DianavLoc = dianavloc, LangId = langid, Manager = manager };
        }
        private BaseDisplayManager(BaseDisplayManager parent)
        {
            m_UIData = parent.m_UIData;
            m_Parent = parent;
        }

        #region Properties
        public string WriteMenuName
        {
            get { return "GLOBAL"; }
        }
        #endregion

        #region Methods
        public UIDataItem AddUIDataItem(enumDataset dataset, string variable, string scope, General.Action<UIDataItem, enumVarAttribute> updatecallback, params enumVarAttribute[] attributelist)
        {
            return Add(new UIDataItem(dataset, variable, scope, updatecallback, attributelist));
        }
        public UIDataItem AddUIDataItem(enumDataset dataset, string variable, General.Action<UIDataItem, enumVarAttribute> updatecallback, params enumVarAttribute[] attributelist)
        {
            return Add(new UIDataItem(dataset, variable, updatecallback, attributelist));
        }
        private UIDataItem Add(UIDataItem item)
        {
            m_ItemList.Add(item);
            item.InitializeVariableHandling(m_UIData);
            return item;
        }

        /// <summary>The menu name is the SDK's business; the stand-in SDK writes alike from any menu.</summary>
        public bool WriteVariable(enumDataset dataset, string menuname, string variable, object value)
        {
            ISDKDDObjectID id = m_UIData.Manager != null ? m_UIData.Manager.GetObjectID(dataset == enumDataset.Online ? enumSDKAccessType.C_SDK_ACCESS_ONLINE : enumSDKAccessType.C_SDK_ACCESS_OFFLINE, variable) : null;
            return id != null && m_UIData.Manager.Write(id, value);
        }

        /// <summary>A display manager over the same data whose items are released with it.</summary>
        public BaseDisplayManager CreateScope()
        {
            var scope = new BaseDisplayManager(this);
            m_ScopeList.Add(scope);
            return scope;
        }

        /// <summary>Every item of this manager and its scopes fetches its texts in the new language.</summary>
        public void OnLanguageChange(int langid)
        {
            m_UIData.LangId = langid;
            foreach (UIDataItem item in m_ItemList.ToArray())
            {
                item.OnLanguageChange();
            }
            foreach (BaseDisplayManager scope in m_ScopeList.ToArray())
            {
                scope.OnLanguageChange(langid);
            }
        }

        protected override bool Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (BaseDisplayManager scope in m_ScopeList.ToArray())
                {
                    scope.Dispose();
                }
                foreach (UIDataItem item in m_ItemList)
                {
                    item.Dispose();
                }
                m_ItemList.Clear();
                if (m_Parent != null)
                {
                    m_Parent.m_ScopeList.Remove(this);
                }
            }
            return true;
        }
        #endregion
    }
}
