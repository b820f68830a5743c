/*
 * Tracks one named variable as an offline value and an online value, and reports whether the two
 * match. Initialize registers one callback with the display manager, which then pushes value and
 * visibility updates into it. Each real change raises ValueUpdated. Equal compares the two sides
 * by their string forms and ignores the variable while it is not valid.
 */
using SELBERO.BaseUI;
using SELBERO.BaseUI.Classes;
using System;

namespace SELBERO.PF.BaseUi.Classes
{
    internal class clsValue
    {
        private object m_OfflineValue;
        private object m_OnlineValue;
        /// <summary>
        /// Set only from the visibility flag of offline updates. It starts false, so Equal reports
        /// true until an update marks the variable visible.
        /// </summary>
        private bool m_Validity;
        private bool m_Initialized;

        public readonly string VariableName = "";

        public clsValue(string variablename)
        {
            this.VariableName = variablename;
        }

        public event EventHandler ValueUpdated;

        protected void OnValueUpdated(EventArgs e)
        {
            if (ValueUpdated != null)
                ValueUpdated(this, e);
        }

        public void Initialize(SELBERO.BaseUI.IBaseDisplayManager displaymanager)
        {
            // Registration happens once per instance, and later calls do nothing.
            if (m_Initialized == false)
            {
                m_Initialized = true;
                // The offline side also subscribes to visibility, which feeds m_Validity, while
                // the online side subscribes to its value only.
                displaymanager.AddUIDataItem(enumDataset.DATASET_OFFLINE, VariableName, "GLOBAL", UIDataItem_Update, new enumVarAttribute[] { enumVarAttribute.VarAttribute_VALUE, enumVarAttribute.VarAttribute_VISIBILITY_VALIDITY });
                displaymanager.AddUIDataItem(enumDataset.DATASET_ONLINE, VariableName, "GLOBAL", UIDataItem_Update, new enumVarAttribute[] { enumVarAttribute.VarAttribute_VALUE });
            }
        }

        /// <summary>
        /// Runs for each pushed attribute, and the item's Dataset picks which stored value is
        /// compared and replaced. Values are compared by ToString, so an int 5 arriving where the
        /// string "5" is stored counts as unchanged and raises no event.
        /// </summary>
        private void UIDataItem_Update(UIDataItem item, enumVarAttribute attribute)
        {
            switch (attribute)
            {
                case enumVarAttribute.VarAttribute_VALUE:
                    if (item.Dataset == enumDataset.DATASET_OFFLINE)
                    {
                        if (m_OfflineValue == null || m_OfflineValue.ToString() != item.Value.ToString())
                        {
                            m_OfflineValue = item.Value;
                            OnValueUpdated(new EventArgs());
                        }
                    }
                    else
                    {
                        if (m_OnlineValue == null || m_OnlineValue.ToString() != item.Value.ToString())
                        {
                            m_OnlineValue = item.Value;
                            OnValueUpdated(new EventArgs());
                        }
                    }

                    break;

                case enumVarAttribute.VarAttribute_VISIBILITY_VALIDITY:
                    if (m_Validity != item.IsVisible)
                    {
                        m_Validity = item.IsVisible;
                        OnValueUpdated(new EventArgs());
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Setting this or OnlineValue directly does not raise ValueUpdated.
        /// </summary>
        public object OfflineValue
        {
            get { return m_OfflineValue; }
            set { m_OfflineValue = value; }
        }

        public object OnlineValue
        {
            get { return m_OnlineValue; }
            set { m_OnlineValue = value; }
        }

        /// <summary>
        /// Worked cases: with validity true, offline 5 and online "5" give true, and offline 5 with
        /// online null gives false. With validity false the result is true whatever the values.
        /// </summary>
        public bool Equal
        {
            get
            {
                bool res = false;
                if (m_Validity == false)
                {
                    // nicht berücksichtigen
                    res = true;
                }
                else if (m_OfflineValue != null && m_OnlineValue != null)
                {
                    res = m_OfflineValue.ToString() == m_OnlineValue.ToString();
                }
                else if (m_OfflineValue == null && m_OnlineValue == null)
                {
                    res = true;
                }
                return res;
            }
        }
    }
}
