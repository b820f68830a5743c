/*
 * Keeps a local copy of one named variable's value and attributes, filled from two sources: SDK
 * attribute observers and a localisation source reached through UIData. After construction,
 * InitializeVariableHandling must be called once with a UIData; it attaches an observer for each
 * requested SDK attribute and fetches the localised label and enum texts. Observer updates arrive
 * through ISDKObserverCallback.Update, which stores changed values and reports each change to
 * Callback with the attribute that changed. OnLanguageChange fetches the localised texts again,
 * WriteValue sends a new value through a control, and Dispose detaches the attached observers.
 */
using System;
using System.Collections.Generic;

using SELBERO.DDExplorer;
using SELBERO.BaseUI.General;

namespace SELBERO.BaseUI.Classes
{
    /// <summary>
    /// represents a data point on a string
    /// </summary>
    public class UIDataItem : DisposableBaseClass, SDKTYPELIBLib.ISDKObserverCallback
    {
        /// <summary>
        /// Copies attributelist into a new list, so later changes to the caller's array do not
        /// alter which attributes are observed; a null array makes the List constructor throw
        /// ArgumentNullException.
        /// </summary>
        internal UIDataItem(enumDataset dataset, string variable, string scope, SELBERO.BaseUI.General.Action<UIDataItem, enumVarAttribute> updatecallback, enumVarAttribute[] attributelist)
        {
            Dataset = dataset;
            VariableName = variable;
            Scope = scope;
            Callback = updatecallback;
            AttributeList = new List<enumVarAttribute>(attributelist);
        }
        /// <summary>
        /// Same as the main constructor with Scope fixed to "GLOBAL".
        /// </summary>
        internal UIDataItem(enumDataset dataset, string variable, SELBERO.BaseUI.General.Action<UIDataItem, enumVarAttribute> updatecallback, enumVarAttribute[] attributelist)
            : this(dataset, variable, "GLOBAL", updatecallback, attributelist)
        {
        }

        /// <summary>
        /// Detaches observers only when disposing, after initialization, and when an object
        /// observer was found, since m_VarId is set (from 1 upward) only then; each handle is
        /// disabled before it is detached. The references are dropped in every case, so
        /// IsInitialized turns false and InitializeVariableHandling would run again.
        /// </summary>
        protected override bool Dispose(bool disposing)
        {
            if (disposing && m_UIData != null && m_VarId != 0)
            {
                foreach (KeyValuePair<SDKTYPELIBLib.enumSDKStdAttributeObserver, ObserverItem> i in m_VarObserverList)
                {
                    i.Value.Observer.Disable(i.Value.Hdl);
                    i.Value.Observer.Detach(i.Value.Hdl);
                }
                m_VarObserverList.Clear();
                m_VarId = 0;
            }
            m_UIData = null;
            m_ObjectObserver = null;
            return true;
        }
        #region Variables
        public string VariableName { get; private set; } = "";
        public string Scope { get; private set; } = "GLOBAL";
        public string Label { get; private set; } = "";
        public string Unit { get; private set; } = "";
        public List<enumVarAttribute> AttributeList { get; private set; }
        public SELBERO.BaseUI.General.Action<UIDataItem,enumVarAttribute> Callback { get; private set; }
        public enumDataset Dataset { get; private set; }
        /// <summary>
        /// Reads as ReadWrite until the SDK reports a handling, because m_Handling stays null until
        /// then.
        /// </summary>
        public enumHandling Handling
        {
            get { return m_Handling ?? enumHandling.ReadWrite; }
            private set { m_Handling = value; }
        }
        public bool HasToBeWritten { get; private set; }
        public bool IsInitialized { get { return m_UIData != null; } }
        /// <summary>
        /// Reads as true until the SDK reports visibility, because m_IsVisible stays null until
        /// then.
        /// </summary>
        public bool IsVisible
        {
            get { return m_IsVisible ?? true; }
            private set { m_IsVisible = value; }
        }
        /// <summary>
        /// Parsed on first read and cached until EnumItems changes. TriggerLabelObserver writes the
        /// text as id=text entries joined by '|', e.g. "1=On|0=Off"; the loop takes entries with
        /// CToolFunctions.NextString until rest is empty and converts the part before '=' with
        /// Convert.ToInt32, which throws on non-numeric text. An empty string gives an empty list.
        /// </summary>
        public List<EnumItem> EnumItemList
        {
            get
            {
                if (m_EnumItemList == null)
                {
                    m_EnumItemList = new List<EnumItem>();
                    string rest = EnumItems;
                    while (rest != "")
                    {
                        string item = CToolFunctions.NextString(ref rest, "|");
                        int itemvalue = Convert.ToInt32(CToolFunctions.NextString(ref item, "="));
                        m_EnumItemList.Add(new EnumItem(itemvalue, item));
                    }
                }
                return m_EnumItemList;
            }
        }
        /// <summary>
        /// Setting a different string discards the cached EnumItemList so the next read parses
        /// again; setting the same string keeps the cache.
        /// </summary>
        public string EnumItems
        {
            get { return m_EnumItems; }
            private set
            {
                if (m_EnumItems != value)
                {
                    m_EnumItems = value;
                    m_EnumItemList = null;
                }
            }
        }
        /// <summary>
        /// Holds only the entries whose ids the SDK last reported as valid, or all entries while
        /// none were reported; a change discards the cached ValidEnumItemList.
        /// </summary>
        public string ValidEnumItems
        {
            get { return m_ValidEnumItems; }
            private set
            {
                if (m_ValidEnumItems != value)
                {
                    m_ValidEnumItems = value;
                    m_ValidEnumItemList = null;
                }
            }
        }
        /// <summary>
        /// Parsed and cached in the same way as EnumItemList, but from ValidEnumItems.
        /// </summary>
        public List<EnumItem> ValidEnumItemList
        {
            get
            {
                if (m_ValidEnumItemList == null)
                {
                    m_ValidEnumItemList = new List<EnumItem>();
                    string rest = ValidEnumItems;
                    while (rest != "")
                    {
                        string item = CToolFunctions.NextString(ref rest, "|");
                        int itemvalue = Convert.ToInt32(CToolFunctions.NextString(ref item, "="));
                        m_ValidEnumItemList.Add(new EnumItem(itemvalue, item));
                    }
                }
                return m_ValidEnumItemList;
            }
        }
        /// <summary>
        /// Last value seen, whether reported by the SDK or passed to WriteValue; both paths compare
        /// against it with Equals to skip unchanged values.
        /// </summary>
        public Object Value { get; private set; }
        #endregion
        #region Methods
        /// <summary>
        /// The switch relies on hObserver carrying the attribute code passed to Attach in
        /// InitializeVariableHandling. Each case stores the new attribute and marks it for the
        /// callback only when it differs from the stored one, so a repeated report raises nothing.
        /// </summary>
        void SDKTYPELIBLib.ISDKObserverCallback.Update(int hObserver, object value)
        {
            enumVarAttribute? eUpdateType = null;
            SDKTYPELIBLib.enumSDKStdAttributeObserver eObsType = (SDKTYPELIBLib.enumSDKStdAttributeObserver)hObserver;
            switch (eObsType)
            {
                case SDKTYPELIBLib.enumSDKStdAttributeObserver.C_SDK_VALUE:
                    // Equals compares the boxed values, so an int 5 followed by another int 5
                    // raises no Value callback.
                    if (Value == null || !Value.Equals(value))
                    {
                        Value = value;
                        eUpdateType = enumVarAttribute.Value;
                    }
                    break;
                case SDKTYPELIBLib.enumSDKStdAttributeObserver.C_SDK_HANDLING:
                    // Only READWRITEPROTECTED maps to ReadOnly; every other handling code counts
                    // as ReadWrite. Comparing against the nullable field makes the first report
                    // always raise a callback, even when it is ReadWrite.
                    enumHandling handling = ((int)value == (int)CWBaseDefinitions.HANDLING.READWRITEPROTECTED) ? enumHandling.ReadOnly : enumHandling.ReadWrite;
                    if (m_Handling != handling)
                    {
                        Handling = handling;
                        eUpdateType = enumVarAttribute.Handling;
                    }
                    break;
                case SDKTYPELIBLib.enumSDKStdAttributeObserver.C_SDK_VISIBLE:
                    // Same first-report rule as handling: m_IsVisible is null before the first
                    // report, so that report always raises a callback.
                    bool visible = (Convert.ToBoolean(value));
                    if (m_IsVisible != visible)
                    {
                        IsVisible = visible;
                        eUpdateType = enumVarAttribute.IsVisible;
                    }
                    break;
                case SDKTYPELIBLib.enumSDKStdAttributeObserver.C_SDK_UNIT:
                    string unit = value.ToString();
                    // Unit starts as "", so a first report of an empty unit raises nothing.
                    if (Unit !=unit)
                    {
                        Unit = unit;
                        eUpdateType = enumVarAttribute.Unit;
                    }
                    break;
                case SDKTYPELIBLib.enumSDKStdAttributeObserver.C_SDK_HAS_TO_BE_WRITTEN:
                    // Only the ON status counts as true.
                    bool hastobewritten = ((SDKTYPELIBLib.enumSDKObserverStatusType)value == SDKTYPELIBLib.enumSDKObserverStatusType.C_SDK_STATUS_ON);
                    if (HasToBeWritten != hastobewritten)
                    {
                        HasToBeWritten = hastobewritten;
                        eUpdateType = enumVarAttribute.HasToBeWritten;
                    }
                    break;
                case SDKTYPELIBLib.enumSDKStdAttributeObserver.C_SDK_VALID_ENUM_ITEM_IDS:
                    // The ids are kept so TriggerLabelObserver can filter the localised enum
                    // texts. That call raises its own ValidEnumItemList callback, so eUpdateType
                    // stays null here and no second callback follows.
                    m_ValidEnumIds = (int[])value;
                    TriggerLabelObserver(enumVarAttribute.ValidEnumItemList);
                    break;
            }
            // At most one callback per update, and none when no Callback was given.
            if (eUpdateType != null && Callback != null)
            {
                Callback.Invoke(this, (enumVarAttribute)eUpdateType);
            }
        }

        /// <summary>
        /// Null until the SDK reports valid ids; while null, TriggerLabelObserver applies no
        /// filtering.
        /// </summary>
        private int[] m_ValidEnumIds = null;
        /// <summary>
        /// Attributes whose texts come from the localisation source and are fetched again on
        /// OnLanguageChange.
        /// </summary>
        private List<enumVarAttribute> m_LblList = new List<enumVarAttribute>();
        private List<EnumItem> m_ValidEnumItemList = null;
        private List<EnumItem> m_EnumItemList=null;
        private string m_ValidEnumItems = "";
        private string m_EnumItems = "";
        /// <summary>
        /// Shared by all instances; GetNextId pre-increments it, so ids start at 1 and 0 marks an
        /// item with no attached observers.
        /// </summary>
        private static int m_IdCount = 0;
        private int m_VarId = 0;
        private UIData m_UIData = null;
        private SDKTYPELIBLib.enumSDKAccessType m_AccessType;
        private SDKTYPELIBLib.ISDKObjectObserver m_ObjectObserver = null;
        /// <summary>
        /// One entry per attached SDK attribute, holding the observer and the handle Attach
        /// returned; Dispose walks it to detach.
        /// </summary>
        private Dictionary<SDKTYPELIBLib.enumSDKStdAttributeObserver, ObserverItem> m_VarObserverList = new Dictionary<SDKTYPELIBLib.enumSDKStdAttributeObserver, ObserverItem>();
        private bool? m_IsVisible = null;
        private enumHandling? m_Handling = null;
        internal static int GetNextId()
        {
            return ++m_IdCount;
        }

        /// <summary>
        /// Runs its body only on the first call; later calls do nothing until Dispose clears
        /// m_UIData. Dataset selects online or offline access for the object lookup.
        /// </summary>
        internal void InitializeVariableHandling(UIData uidata)
        {
            if (m_UIData == null)
            {
                List<SDKTYPELIBLib.enumSDKStdAttributeObserver> observerlist = new List<SDKTYPELIBLib.enumSDKStdAttributeObserver>();
                m_AccessType = (Dataset == enumDataset.Online ?
                    SDKTYPELIBLib.enumSDKAccessType.C_SDK_ACCESS_ONLINE
                    : SDKTYPELIBLib.enumSDKAccessType.C_SDK_ACCESS_OFFLINE);

                // Set before the label triggers below because TriggerLabelObserver reads m_UIData.
                m_UIData = uidata;
                List<enumVarAttribute> dianavloblst = new List<enumVarAttribute>();
                // Label and EnumItemList come only from the localisation source, ValidEnumItemList
                // needs both the SDK's valid ids and the localised texts, and the rest are plain
                // SDK observers. A repeated SDK attribute in AttributeList makes
                // m_VarObserverList.Add throw ArgumentException when its observer is attached the
                // second time.
                foreach (enumVarAttribute ua in AttributeList)
                {
                    switch (ua)
                    {
                        case enumVarAttribute.Value:
                            observerlist.Add(SDKTYPELIBLib.enumSDKStdAttributeObserver.C_SDK_VALUE);
                            break;
                        case enumVarAttribute.Handling:
                            observerlist.Add(SDKTYPELIBLib.enumSDKStdAttributeObserver.C_SDK_HANDLING);
                            break;
                        case enumVarAttribute.IsVisible:
                            observerlist.Add(SDKTYPELIBLib.enumSDKStdAttributeObserver.C_SDK_VISIBLE);
                            break;
                        case enumVarAttribute.Label:
                            dianavloblst.Add(enumVarAttribute.Label);
                            m_LblList.Add(enumVarAttribute.Label);
                            break;
                        case enumVarAttribute.Unit:
                            observerlist.Add(SDKTYPELIBLib.enumSDKStdAttributeObserver.C_SDK_UNIT);
                            break;
                        case enumVarAttribute.HasToBeWritten:
                            observerlist.Add(SDKTYPELIBLib.enumSDKStdAttributeObserver.C_SDK_HAS_TO_BE_WRITTEN);
                            break;
                        case enumVarAttribute.EnumItemList:
                            dianavloblst.Add(enumVarAttribute.EnumItemList);
                            m_LblList.Add(enumVarAttribute.EnumItemList );
                            break;
                        case enumVarAttribute.ValidEnumItemList:
                            m_LblList.Add(enumVarAttribute.ValidEnumItemList);
                            observerlist.Add(SDKTYPELIBLib.enumSDKStdAttributeObserver.C_SDK_VALID_ENUM_ITEM_IDS);
                            break;
                    }
                }
                // ValidEnumItemList is not fetched here; its texts are built when the SDK first
                // reports valid ids or on a language change.
                if (dianavloblst.Count > 0 && m_UIData.DianavLoc != null)
                {
                    foreach (enumVarAttribute attribute in dianavloblst)
                    {
                        TriggerLabelObserver(attribute);
                    }
                }
                if (observerlist.Count > 0)
                {
                    // If the variable name resolves to no object or no object observer, nothing is
                    // attached and m_VarId stays 0, so Dispose skips detaching.
                    SDKTYPELIBLib.ISDKDDObjectID objID = m_UIData.Manager.GetObjectID(m_AccessType, VariableName);
                    if (objID != null) m_ObjectObserver = m_UIData.Manager.GetObjectObserver(objID);
                    if (m_ObjectObserver != null)
                    {
                        m_VarId = GetNextId();
                        foreach (SDKTYPELIBLib.enumSDKStdAttributeObserver so in observerlist)
                        {
                            // Attributes for which the SDK returns no observer are skipped and
                            // never update.
                            SDKTYPELIBLib.ISDKObserver obs = m_ObjectObserver.GetStdAttributeObserver(so);                            
                            if (obs != null)
                            {
                                // The attribute code is passed to Attach so Update can tell the
                                // attributes apart; the returned handle is needed later to Disable
                                // and Detach.
                                int obsid = obs.Attach((int)so, this);
                                obs.Enable(obsid);
                                m_VarObserverList.Add(so, new ObserverItem(obs, obsid));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fetches every localised text listed in m_LblList again for the current LangId and raises
        /// a callback for each; does nothing before initialization.
        /// </summary>
        internal void OnLanguageChange()
        {
            if (m_UIData != null)
            {
                foreach (enumVarAttribute attribute in m_LblList)
                {
                    TriggerLabelObserver(attribute);
                }
            }
        }

        /// <summary>
        /// Raises the callback for every handled type, even when the fetched text is unchanged.
        /// Without a localisation source it does nothing.
        /// </summary>
        private void TriggerLabelObserver(enumVarAttribute lbltype)
        {
            if (m_UIData.DianavLoc == null)
            {
                // Without a localisation source the texts keep their empty defaults.
                return;
            }
            enumVarAttribute? eUpdateType = null;
            switch (lbltype)
            {
                case enumVarAttribute.Label:
                    // For a variable named Speed the third argument is "#Speed#".
                    Label = m_UIData.DianavLoc.GetLabel(VariableName, m_UIData.LangId,"#" + VariableName + "#",Scope);
                    eUpdateType = enumVarAttribute.Label;
                    break;
                case enumVarAttribute.EnumItemList:
                    List<Language.DianavLocEnumItem> elst = m_UIData.DianavLoc.GetEnumItems(VariableName, m_UIData.LangId, Scope);
                    // Joins entries as id=text with '|' between them, e.g. items (1, On) and (0,
                    // Off) give "1=On|0=Off", the format the list properties parse; setting
                    // EnumItems then drops the cached list.
                    string enumitems = "";
                    foreach (Language.DianavLocEnumItem ei in elst)
                    {
                        if (enumitems.Length > 0)
                        {
                            enumitems += "|";
                        }
                        enumitems += ei.Id.ToString() + "=" + ei.Text;
                    }
                    EnumItems = enumitems;
                    eUpdateType = enumVarAttribute.EnumItemList;
                    break;
                case enumVarAttribute.ValidEnumItemList:
                    List<Language.DianavLocEnumItem> elst1 = m_UIData.DianavLoc.GetEnumItems(VariableName, m_UIData.LangId, Scope);
                    string validenumitems = "";
                    // Without reported ids, every localised item counts as valid. Otherwise only
                    // items whose Id appears in m_ValidEnumIds are kept, in localisation order,
                    // e.g. ids [0] with items (1, On) and (0, Off) give "0=Off".
                    if (m_ValidEnumIds == null)
                    {
                        foreach (Language.DianavLocEnumItem ei in elst1)
                        {
                            if (validenumitems.Length > 0)
                            {
                                validenumitems += "|";
                            }
                            validenumitems += ei.Id.ToString() + "=" + ei.Text;
                        }
                    }
                    else
                    {
                        foreach (Language.DianavLocEnumItem ei in elst1)
                        {
                            foreach (int allowedid in m_ValidEnumIds)
                            {
                                if (ei.Id==allowedid)
                                {
                                    if (validenumitems.Length > 0)
                                    {
                                        validenumitems += "|";
                                    }
                                    validenumitems += ei.Id.ToString() + "=" + ei.Text;
                                    // Stops at the first match, so an id listed twice still adds
                                    // its item once.
                                    break;
                                }
                            }
                        }
                    }
                    ValidEnumItems = validenumitems;
                    eUpdateType = enumVarAttribute.ValidEnumItemList;
                    break;
            }            
            if (eUpdateType != null && Callback != null)
            {
                Callback.Invoke(this, (enumVarAttribute)eUpdateType);
            }
        }

        /// <summary>
        /// Writes through the control only when value differs from the cached Value and returns the
        /// control's result; an unchanged value returns true without writing. Value is updated
        /// before the write, so a later SDK report of the same value raises no Value callback.
        /// </summary>
        public bool WriteValue(GenericControl.BaseControl ctrl, Object value)
        {
            bool rVal = false;
            if (Value == null || !Value.Equals(value))
            {
                Value = value;
                rVal = ctrl.WriteVariable(Dataset, VariableName, value);
            }
            else
            {
                rVal = true;
            }
            return rVal;
        }
        #endregion
    }

    /// <summary>
    /// Pairs an SDK observer with the handle its Attach returned, because Dispose needs both to
    /// disable and detach it.
    /// </summary>
    internal class ObserverItem
    {
        public ObserverItem(SDKTYPELIBLib.ISDKObserver observer,int hdl) {
                Observer = observer;
                Hdl = hdl;
            }
        public SDKTYPELIBLib.ISDKObserver Observer { get; private set; }
        public int Hdl { get; private set; }
    }
}
