// Stand-in for the outside observer SDK: the COM type library SDKTYPELIBLib and the DTM component
// XPComponent.CustomSDK1Manager.XPCustomManager. The user interface finds a DTM data object by
// dataset and variable name, watches its attributes through observers and writes its value.
using System;
using System.Collections.Generic;
using System.Threading;
using CWBaseDefinitions;
using CWGenericBase;

namespace SDKTYPELIBLib
{
    public enum enumSDKStdAttributeObserver { C_SDK_VALUE, C_SDK_HANDLING, C_SDK_VISIBLE, C_SDK_UNIT, C_SDK_HAS_TO_BE_WRITTEN, C_SDK_VALID_ENUM_ITEM_IDS }
    public enum enumSDKObserverStatusType { C_SDK_STATUS_OFF, C_SDK_STATUS_ON }
    public enum enumSDKAccessType { C_SDK_ACCESS_ONLINE, C_SDK_ACCESS_OFFLINE }

    public interface ISDKObserverCallback
    {
        void Update(int hObserver, object value);
    }
    public interface ISDKDDObjectID
    {
    }
    public interface ISDKObserver
    {
        /// <summary>Returns the handle; the callback hears the hObserver given here.</summary>
        int Attach(int hObserver, ISDKObserverCallback callback);
        /// <summary>Starts the reports, with the current value first.</summary>
        void Enable(int handle);
        void Disable(int handle);
        void Detach(int handle);
    }
    public interface ISDKObjectObserver
    {
        ISDKObserver GetStdAttributeObserver(enumSDKStdAttributeObserver attribute);
    }
    public interface ISDKManager
    {
        ISDKDDObjectID GetObjectID(enumSDKAccessType access, string name);
        ISDKObjectObserver GetObjectObserver(ISDKDDObjectID id);
        /// <summary>Writes the value as the user interface's; false when it does not fit the object.</summary>
        bool Write(ISDKDDObjectID id, object value);
    }
}

namespace XPComponent.CustomSDK1Manager
{
    using SDKTYPELIBLib;

    /// <summary>The DTM's "SDKManager" component over the business object's data objects.</summary>
    public class XPCustomManager : ISDKManager, IDtmComponent
    {
        private CWBaseDTM m_Dtm;

        public void SetDtm(CWBaseDTM dtm)
        {
            m_Dtm = dtm;
        }

        private class ObjectID : ISDKDDObjectID, ISDKObjectObserver
        {
            public CWGenericDataType Object;
            public ISDKObserver GetStdAttributeObserver(enumSDKStdAttributeObserver attribute)
            {
                return new AttributeObserver(Object, attribute);
            }
        }

        public ISDKDDObjectID GetObjectID(enumSDKAccessType access, string name)
        {
            CWGenericDataType obj = m_Dtm?.BOModule?.GetObject(access == enumSDKAccessType.C_SDK_ACCESS_ONLINE ? DATASET.DATASET0 : DATASET.DATASET1, name);
            return obj == null ? null : new ObjectID { Object = obj };
        }
        public ISDKObjectObserver GetObjectObserver(ISDKDDObjectID id)
        {
            return id as ObjectID;
        }
        public bool Write(ISDKDDObjectID id, object value)
        {
            var oid = id as ObjectID;
            if (oid == null || oid.Object.Handling == HANDLING.READWRITEPROTECTED)
            {
                return false;
            }
            try
            {
                oid.Object.Value = value;
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is InvalidCastException)
            {
                return false;
            }
            m_Dtm.BOModule.OnUIWrite(oid.Object);
            return true;
        }

        /// <summary>
    /// Reports one attribute of one data object to its attached callbacks, on the attaching thread
    /// (through its SynchronizationContext when the change comes from another thread).
    /// </summary>
        private class AttributeObserver : ISDKObserver
        {
            private readonly CWGenericDataType m_Object;
            private readonly enumSDKStdAttributeObserver m_Attribute;
            private readonly Dictionary<int, Entry> m_Entries = new Dictionary<int, Entry>();
            private static int s_Handle;

            private class Entry
            {
                public int HObserver;
                public ISDKObserverCallback Callback;
                public SynchronizationContext Context;
                public int ThreadId;
                public Action<CWGenericDataType, CWObjectAttribute> Handler;
            }

            public AttributeObserver(CWGenericDataType obj, enumSDKStdAttributeObserver attribute)
            {
                m_Object = obj;
                m_Attribute = attribute;
            }

            public int Attach(int hObserver, ISDKObserverCallback callback)
            {
                int handle = Interlocked.Increment(ref s_Handle);
                m_Entries[handle] = new Entry { HObserver = hObserver, Callback = callback, Context = SynchronizationContext.Current, ThreadId = Thread.CurrentThread.ManagedThreadId };
                return handle;
            }
            public void Enable(int handle)
            {
                Entry e;
                if (!m_Entries.TryGetValue(handle, out e) || e.Handler != null)
                {
                    return;
                }
                e.Handler = (obj, attribute) =>
                {
                    if (attribute == Watched())
                    {
                        if (e.Context != null && Thread.CurrentThread.ManagedThreadId != e.ThreadId)
                        {
                            e.Context.Post(_ => Report(e), null);
                        }
                        else
                        {
                            Report(e);
                        }
                    }
                };
                m_Object.AttributeChanged += e.Handler;
                Report(e);
            }
            public void Disable(int handle)
            {
                Entry e;
                if (m_Entries.TryGetValue(handle, out e) && e.Handler != null)
                {
                    m_Object.AttributeChanged -= e.Handler;
                    e.Handler = null;
                }
            }
            public void Detach(int handle)
            {
                Disable(handle);
                m_Entries.Remove(handle);
            }

            private CWObjectAttribute Watched()
            {
                switch (m_Attribute)
                {
                    case enumSDKStdAttributeObserver.C_SDK_HANDLING: return CWObjectAttribute.Handling;
                    case enumSDKStdAttributeObserver.C_SDK_VISIBLE: return CWObjectAttribute.Validity;
                    case enumSDKStdAttributeObserver.C_SDK_UNIT: return CWObjectAttribute.Unit;
                    case enumSDKStdAttributeObserver.C_SDK_HAS_TO_BE_WRITTEN: return CWObjectAttribute.Status;
                    case enumSDKStdAttributeObserver.C_SDK_VALID_ENUM_ITEM_IDS: return CWObjectAttribute.ValidEnums;
                    default: return CWObjectAttribute.Value;
                }
            }
            private void Report(Entry e)
            {
                if (e.Handler == null)
                {
                    return;
                }
                object value;
                switch (m_Attribute)
                {
                    case enumSDKStdAttributeObserver.C_SDK_HANDLING: value = (int)m_Object.Handling; break;
                    case enumSDKStdAttributeObserver.C_SDK_VISIBLE: value = m_Object.Validity; break;
                    case enumSDKStdAttributeObserver.C_SDK_UNIT: value = m_Object.Unit; break;
                    case enumSDKStdAttributeObserver.C_SDK_HAS_TO_BE_WRITTEN:
                        value = m_Object.Status == OBJECT_STATUS.OBJ_TO_WRITE ? enumSDKObserverStatusType.C_SDK_STATUS_ON : enumSDKObserverStatusType.C_SDK_STATUS_OFF;
                        break;
                    case enumSDKStdAttributeObserver.C_SDK_VALID_ENUM_ITEM_IDS: value = m_Object.ValidEnums; break;
                    default: value = m_Object.Value; break;
                }
                e.Callback.Update(e.HObserver, value);
            }
        }
    }
}
