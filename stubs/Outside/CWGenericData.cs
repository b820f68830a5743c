// Stand-in for the outside library CWGenericBase (the generic FDT DTM base): data objects, the
// business object's object store, tracer, language delegates and the DTM's dialog and event helpers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using CWBaseDefinitions;

namespace CWGenericBase
{
    public delegate void ObjectChanged(CWGenericDataType dataobject);
    public delegate void DelegateLanguageChanged(int languageid);

    /// <summary>Which attribute of a data object changed; observers (the SDK) watch these.</summary>
    public enum CWObjectAttribute { Value, Handling, Validity, Unit, Status, ValidEnums }

    /// <summary>
    /// One value of a DTM variable in one dataset. The value keeps the type of the initial value
    /// (a string written to an int object is parsed); each real change is reported.
    /// </summary>
    public class CWGenericDataType
    {
        private object m_Value;
        private HANDLING m_Handling = HANDLING.READWRITEENABLED;
        private OBJECT_STATUS m_Status = OBJECT_STATUS.OBJ_VALID_ONLINE;
        private bool m_Validity = true;
        private string m_Unit;
        private int[] m_ValidEnums;

        public CWGenericDataType(string name, object initvalue, string unit, PERSISTENT persistent)
        {
            Name = name;
            Persistent = persistent;
            m_Unit = unit ?? "";
            DataType = initvalue is float || initvalue is double ? DATATYPES.DT_FLOAT
                : initvalue is int ? DATATYPES.DT_INT
                : initvalue is byte ? DATATYPES.DT_BYTE
                : initvalue is short ? DATATYPES.DT_SHORT
                : initvalue is ushort ? DATATYPES.DT_USHORT
                : initvalue is uint ? DATATYPES.DT_UINT
                : DATATYPES.DT_STRING;
            m_Value = Convert(initvalue);
            InitValue = m_Value;
        }

        public string Name { get; private set; }
        public DATATYPES DataType { get; private set; }
        public DATASET DataSet { get; set; } = DATASET.DATASET1;
        public PERSISTENT Persistent { get; private set; }
        public object InitValue { get; set; }

        public event ObjectChanged Changed;
        public event Action<CWGenericDataType, CWObjectAttribute> AttributeChanged;

        public object Value
        {
            get { return m_Value; }
            set
            {
                object v = Convert(value);
                if (!Equals(m_Value, v))
                {
                    m_Value = v;
                    Changed?.Invoke(this);
                    AttributeChanged?.Invoke(this, CWObjectAttribute.Value);
                }
            }
        }
        public float Float { get { return System.Convert.ToSingle(m_Value, CultureInfo.InvariantCulture); } }
        public int Int { get { return System.Convert.ToInt32(m_Value, CultureInfo.InvariantCulture); } }
        public string String { get { return System.Convert.ToString(m_Value, CultureInfo.InvariantCulture); } }

        public HANDLING Handling
        {
            get { return m_Handling; }
            set { if (m_Handling != value) { m_Handling = value; Raise(CWObjectAttribute.Handling); } }
        }
        public OBJECT_STATUS Status
        {
            get { return m_Status; }
            set { if (m_Status != value) { m_Status = value; Raise(CWObjectAttribute.Status); } }
        }
        public bool Validity
        {
            get { return m_Validity; }
            set { if (m_Validity != value) { m_Validity = value; Raise(CWObjectAttribute.Validity); } }
        }
        public string Unit
        {
            get { return m_Unit; }
            set { if (m_Unit != value) { m_Unit = value ?? ""; Raise(CWObjectAttribute.Unit); } }
        }
        public int[] ValidEnums { get { return m_ValidEnums; } }
        public void SetValidEnums(params int[] validenums)
        {
            m_ValidEnums = validenums;
            Raise(CWObjectAttribute.ValidEnums);
        }

        /// <summary>Sets the value without reporting it (used when loading persistent data).</summary>
        public void SetValueSilent(object value)
        {
            m_Value = Convert(value);
        }

        private void Raise(CWObjectAttribute attribute)
        {
            AttributeChanged?.Invoke(this, attribute);
        }

        private object Convert(object value)
        {
            CultureInfo ci = CultureInfo.InvariantCulture;
            if (value is string s && DataType != DATATYPES.DT_STRING)
            {
                s = s.Trim();
                if (s == "") s = "0";
            }
            else
            {
                s = null;
            }
            object v = s ?? value;
            switch (DataType)
            {
                case DATATYPES.DT_FLOAT: return System.Convert.ToSingle(v, ci);
                case DATATYPES.DT_INT: return System.Convert.ToInt32(v, ci);
                case DATATYPES.DT_BYTE: return System.Convert.ToByte(v, ci);
                case DATATYPES.DT_SHORT: return System.Convert.ToInt16(v, ci);
                case DATATYPES.DT_USHORT: return System.Convert.ToUInt16(v, ci);
                case DATATYPES.DT_UINT: return System.Convert.ToUInt32(v, ci);
                default: return value == null ? "" : System.Convert.ToString(value, ci);
            }
        }
    }

    public class PacDelegates
    {
        public DelegateLanguageChanged DelegateLanguageChanged;
    }

    /// <summary>Trace output of the DTM; written to the trace listeners.</summary>
    public class CWTracer
    {
        public void TraceIn() { }
        public void TraceOut() { }
        public void Exception(TRACE_MODULE module, Exception ex)
        {
            System.Diagnostics.Trace.WriteLine(module + ": " + ex);
        }
    }

    /// <summary>
    /// The business object's store of data objects: the offline object of every variable and, when
    /// online variables are supported, its online twin.
    /// </summary>
    public class CWBaseBO
    {
        private readonly Dictionary<int, CWGenericDataType> m_Offline = new Dictionary<int, CWGenericDataType>();
        private readonly Dictionary<int, CWGenericDataType> m_Online = new Dictionary<int, CWGenericDataType>();

        public CWTracer Tracer { get; } = new CWTracer();
        public bool SupportOnlineVariables { get; protected set; }

        public void AddObject(int id, CWGenericDataType obj, ObjectChanged callback)
        {
            obj.DataSet = DATASET.DATASET1;
            obj.Changed += callback;
            m_Offline[id] = obj;
            if (SupportOnlineVariables)
            {
                var online = new CWGenericDataType(obj.Name, obj.InitValue, obj.Unit, PERSISTENT.PERSISTENT_NONE) { DataSet = DATASET.DATASET0 };
                online.Changed += callback;
                m_Online[id] = online;
            }
        }
        public CWGenericDataType GetObject(DATASET dataset, int id)
        {
            CWGenericDataType obj;
            (dataset == DATASET.DATASET1 ? m_Offline : m_Online).TryGetValue(id, out obj);
            return obj;
        }
        public CWGenericDataType GetObject(DATASET dataset, string name)
        {
            return (dataset == DATASET.DATASET1 ? m_Offline : m_Online).Values.FirstOrDefault(o => o.Name == name);
        }

        public virtual bool InitNew(string deviceType) { return true; }
        public virtual string GetFunctions() { return "<FDT/>"; }
        public virtual string GetInformation() { return "<FDT/>"; }
        public virtual string GetDocumentation(int functionId) { return ""; }
        public virtual bool InvokeFunction(int functionId) { return false; }

        /// <summary>The persistent offline values as XML: one Object element with Name and Value each.</summary>
        public virtual string SaveToXml()
        {
            var doc = new XmlDocument();
            XmlElement root = doc.CreateElement("DtmData");
            doc.AppendChild(root);
            foreach (var obj in m_Offline.Values.Where(o => o.Persistent == PERSISTENT.PERSISTENT_TO_XML))
            {
                XmlElement e = doc.CreateElement("Object");
                e.SetAttribute("Name", obj.Name);
                e.SetAttribute("Value", obj.String);
                root.AppendChild(e);
            }
            return doc.OuterXml;
        }
        /// <summary>Loads the values without change reports, then calls OnPersistentDataLoaded.</summary>
        public virtual bool LoadFromXml(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            foreach (XmlElement e in doc.SelectNodes("/DtmData/Object"))
            {
                CWGenericDataType obj = GetObject(DATASET.DATASET1, e.GetAttribute("Name"));
                if (obj != null && obj.Persistent == PERSISTENT.PERSISTENT_TO_XML)
                {
                    obj.SetValueSilent(e.GetAttribute("Value"));
                }
            }
            OnPersistentDataLoaded();
            return true;
        }
        protected virtual void OnPersistentDataLoaded() { }
        /// <summary>The user interface wrote the object (an action runs even on an equal value).</summary>
        public virtual void OnUIWrite(CWGenericDataType obj) { }
    }

    /// <summary>Reports the DTM's errors to the frame.</summary>
    public class CWDtmEvents
    {
        private readonly CWBaseDTM m_Dtm;
        public CWDtmEvents(CWBaseDTM dtm) { m_Dtm = dtm; }
        public void OnErrorMessage(string message)
        {
            var events = m_Dtm.FDTContainer as Jigfdt.Fdt100.IDtmEvents;
            if (events != null)
            {
                events.OnErrorMessage(m_Dtm.SystemTag, message);
            }
            else
            {
                System.Diagnostics.Trace.WriteLine(message);
            }
        }
    }

    /// <summary>Message boxes through the frame; without a frame the default button is the answer.</summary>
    public class CWDialog
    {
        private readonly CWBaseDTM m_Dtm;
        public CWDialog(CWBaseDTM dtm) { m_Dtm = dtm; }
        public MSGBOXBTN FdtMessageBox(string message, MSGBOXTYPE type, MSGBOXBTNGROUP group, MSGBOXBTN defaultbutton)
        {
            var events = m_Dtm.FDTContainer as Jigfdt.Fdt100.IDtmEvents;
            if (events == null)
            {
                return defaultbutton;
            }
            return (MSGBOXBTN)events.OnMessageBox(m_Dtm.SystemTag, message, (int)type, (int)group, (int)defaultbutton);
        }
    }

    /// <summary>Named components of a DTM; a component that wants its DTM gets it on adding.</summary>
    public class DtmComponents
    {
        private readonly CWBaseDTM m_Dtm;
        private readonly Dictionary<string, object> m_Components = new Dictionary<string, object>();
        public DtmComponents(CWBaseDTM dtm) { m_Dtm = dtm; }
        public void AddComponent(string name, object component)
        {
            m_Components[name] = component;
            (component as IDtmComponent)?.SetDtm(m_Dtm);
        }
        public object GetComponent(string name)
        {
            object c;
            m_Components.TryGetValue(name, out c);
            return c;
        }
    }
    public interface IDtmComponent
    {
        void SetDtm(CWBaseDTM dtm);
    }

    public interface IBaseDtmAccess
    {
        object FDTContainer { get; }
    }

    public struct ParameterInfo
    {
        public bool UseUserDefinedBus;
        public string UserDefinedBus;
    }
}
