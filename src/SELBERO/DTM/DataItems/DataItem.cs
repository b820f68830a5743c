/*
 * Wraps one numbered, named device variable as a pair of generic data objects. The offline object
 * is created and registered with the business object; the online object is fetched from it when
 * online variables are supported. Visibility, read-only handling, unit and valid enums set before
 * creation are held in fields and replayed once the objects exist; after that, setters write
 * through directly. Read-only handling toggles objects between protected and enabled as
 * communication is set and released, and a release can reset values to their defaults. Object
 * changes come back through one callback that runs virtual hooks and raises offline or online
 * events. The typed subclass and the action items build on this, each action running one
 * business-object operation from OnUIItemChanged.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using SELBERO.DTM.General;
using SELBERO.DTM.BusinessObject;
using SELBERO.DTM.Dtm;
using CWGenericBase;
using CWBaseDefinitions;

namespace SELBERO.DTM.DataItems
{
    public abstract class DataItem
    {
        /// <summary>
        /// Valid enums given before the offline object exists. They stay null when none or an empty
        /// set was given, and are applied once in CreateGenericDataObject.
        /// </summary>
        private List<int> m_InitialValidEnums = null;
        /// <summary>
        /// Nullable so that "never set" differs from an explicit 1. The getter then returns 1, and
        /// SetDefaultValue scales only when a factor was set.
        /// </summary>
        private float? m_DefaultScaleFactor = null;
        /// <summary>
        /// True from OnCommunicationSet until OnCommunicationReleased. The read-only setters read
        /// it to decide whether ReadOnlyOffline means protected.
        /// </summary>
        private bool m_IsCommunicationSet = false;

        private string m_Unit = "";
        private bool m_IsVisible = true;
        private enumReadOnlyHandling m_ReadOnlyOffline = enumReadOnlyHandling.ReadWrite;
        /// <summary>
        /// The online default means protected while no communication is set, once the object
        /// exists.
        /// </summary>
        private enumReadOnlyHandling m_ReadOnlyOnline = enumReadOnlyHandling.ReadOnlyOffline;

        public string ApplicationDomain
        {
            get;
            set;
        } = "";
        public enumExtensionVariable ExtensionVariable
        {
            get;
            set;
        } = enumExtensionVariable.None;
        public bool SupportResetToDefault
        {
            get;
            set;
        } = true;
        public string SemanticId
        {
            get;
            set;
        } = "";
        public bool ResetOnlineValueOnDisconnect
        {
            get;
            set;
        } = true;

        /// <summary>
        /// Persistent items also accept external default values; both constructors tie
        /// SupportExternalDefaultValue to persistence.
        /// </summary>
        public DataItem(int id, string varname, object defaultvalue, bool ispersistent, object defaultvalueonline)
        {
            DefaultValueObject = defaultvalue;
            DefaultValueOnlineObject = defaultvalueonline;
            Id = id;
            IsPersistent = ispersistent;
            Name = varname;
            SupportExternalDefaultValue = ispersistent;
        }

        public DataItem(Enum enumitem, object defaultvalue, bool ispersistent, object defaultvalueonline)
        {
            DefaultValueObject = defaultvalue;
            DefaultValueOnlineObject = defaultvalueonline;
            // The id is the enum member's numeric value and the name its identifier, so a member
            // valued 5 registers under id 5.
            Id = Convert.ToInt32(enumitem);
            IsPersistent = ispersistent;
            Name = enumitem.ToString();
            SupportExternalDefaultValue = ispersistent;
        }
        public float DefaultScaleFactor
        {
            get
            {
                if (m_DefaultScaleFactor.HasValue)
                {
                    return m_DefaultScaleFactor.Value;
                }
                return 1;
            }
            set
            {
                m_DefaultScaleFactor = value;
            }
        }
        public bool IsDefaultScaleFactorSet
        {
            get
            {
                return m_DefaultScaleFactor.HasValue;
            }
        }
        public object DefaultValueObject
        {
            get;
            private set;
        }
        public object DefaultValueOnlineObject
        {
            get;
            private set;
        }
        internal CWGenericDataType GenericDataObject
        {
            get;
            private set;
        }
        internal CWGenericDataType GenericDataObjectOnline
        {
            get;
            private set;
        }
        /// <summary>
        /// False before CreateGenericDataObject. Otherwise it reads the status that
        /// SetToBeWrittenState writes.
        /// </summary>
        public bool HasToBeWritten
        {
            get
            {
                return ((GenericDataObject != null) && (GenericDataObject.Status == OBJECT_STATUS.OBJ_TO_WRITE));
            }
        }
        public int Id
        {
            get;
            private set;
        }
        public bool IsDeviceVariable
        {
            get;
            set;
        }
        /// <summary>
        /// Every item may be written to the device unless a derived item overrides this.
        /// </summary>
        public virtual bool IsValidForDeviceWrite
        {
            get
            {
                return true;
            }
        }
        public bool IsPersistent
        {
            get;
            set;
        }
        public bool IsVisible
        {
            get
            {
                return m_IsVisible;
            }
            set
            {
                // Stored first so that CreateGenericDataObject can replay it, then mirrored to the
                // Validity of whichever objects exist.
                m_IsVisible = value;
                if (GenericDataObject != null)
                {
                    GenericDataObject.Validity = m_IsVisible;
                }
                if (GenericDataObjectOnline != null)
                {
                    GenericDataObjectOnline.Validity = m_IsVisible;
                }
            }
        }
        public bool IsCommunicationSet
        {
            get
            {
                return m_IsCommunicationSet;
            }
        }
        /// <summary>
        /// Unlike ReadOnlyOffline, a value set here before the object exists is lost, and the
        /// getter reports false.
        /// </summary>
        public bool IsEnabledOffline
        {
            get
            {
                var returnvalue = false;
                if (GenericDataObject != null)
                {
                    returnvalue = GenericDataObject.Handling == HANDLING.READWRITEENABLED;
                }
                return returnvalue;
            }
            set
            {
                if (GenericDataObject != null)
                {
                    if (value)
                    {
                        GenericDataObject.Handling = HANDLING.READWRITEENABLED;
                    }
                    else
                    {
                        GenericDataObject.Handling = HANDLING.READWRITEPROTECTED;
                    }
                }
            }
        }
        public bool IsEnabledOnline
        {
            get
            {
                var returnvalue = false;
                if (GenericDataObjectOnline != null)
                {
                    returnvalue = GenericDataObjectOnline.Handling == HANDLING.READWRITEENABLED;
                }
                return returnvalue;
            }
            set
            {
                if (GenericDataObjectOnline != null)
                {
                    if (value)
                    {
                        GenericDataObjectOnline.Handling = HANDLING.READWRITEENABLED;
                    }
                    else
                    {
                        GenericDataObjectOnline.Handling = HANDLING.READWRITEPROTECTED;
                    }
                }
            }
        }
        public enumReadOnlyHandling ReadOnlyOffline
        {
            get
            {
                return m_ReadOnlyOffline;
            }
            set
            {
                m_ReadOnlyOffline = value;
                if (GenericDataObject != null)
                {
                    // Protected for ReadOnly, or for ReadOnlyOffline while no communication is
                    // set. Every other value, ReadOnlyOnline included, enables the object. For
                    // example, a ReadOnlyOffline item is protected before connecting.
                    if ((value == enumReadOnlyHandling.ReadOnly) || ((value == enumReadOnlyHandling.ReadOnlyOffline) && !m_IsCommunicationSet))
                    {
                        GenericDataObject.Handling = HANDLING.READWRITEPROTECTED;
                    }
                    else
                    {
                        GenericDataObject.Handling = HANDLING.READWRITEENABLED;
                    }
                }
            }
        }
        public enumReadOnlyHandling ReadOnlyOnline
        {
            get
            {
                return m_ReadOnlyOnline;
            }
            set
            {
                m_ReadOnlyOnline = value;
                if (GenericDataObjectOnline != null)
                {
                    // Same rule as the offline setter, applied to the online object.
                    if ((value == enumReadOnlyHandling.ReadOnly) || ((value == enumReadOnlyHandling.ReadOnlyOffline) && !m_IsCommunicationSet))
                    {
                        GenericDataObjectOnline.Handling = HANDLING.READWRITEPROTECTED;
                    }
                    else
                    {
                        GenericDataObjectOnline.Handling = HANDLING.READWRITEENABLED;
                    }
                }
            }
        }
        public enumSingleDataAccess SingleDataAccess
        {
            get;
            set;
        }
        public enumSingleDataAccess SingleDeviceDataAccess
        {
            get;
            set;
        }
        public bool SupportExternalDefaultValue
        {
            get;
            set;
        }
        public string Name
        {
            get;
            internal set;
        }
        public bool ResetOfflineValueOnDisconnect
        {
            get;
            set;
        }
        public string Unit
        {
            get
            {
                return m_Unit;
            }
            set
            {
                m_Unit = value;
                // Before creation only the field changes; CreateGenericDataObject passes it to the
                // new object's constructor.
                if (GenericDataObject != null)
                {
                    GenericDataObject.Unit = value;
                }
            }
        }
        /// <summary>
        /// Requires CreateGenericDataObject to have run, since there is no null check here.
        /// </summary>
        public object ValueObject
        {
            get
            {
                return GenericDataObject.Value;
            }
            set
            {
                GenericDataObject.Value = value;
            }
        }
        public object ValueObjectOnline
        {
            get
            {
                // Null when online variables are not supported; a set is then ignored.
                if (GenericDataObjectOnline != null)
                {
                    return GenericDataObjectOnline.Value;
                }
                return null;
            }
            set
            {
                if (GenericDataObjectOnline != null)
                {
                    GenericDataObjectOnline.Value = value;
                }
            }
        }
        /// <summary>
        /// Import and export use the same text as ValueString unless a derived item overrides this.
        /// </summary>
        public virtual string ExportValueString
        {
            get
            {
                return ValueString;
            }
            set
            {
                ValueString = value;
            }
        }
        public virtual string ValueString
        {
            get
            {
                string value = "";
                if (GenericDataObject != null)
                {
                    // Floats are written with the invariant culture, so 1.5 always reads "1.5".
                    // Every other type uses the object's own string form. Before creation the
                    // result is "".
                    if (GenericDataObject.DataType == DATATYPES.DT_FLOAT)
                    {
                        value = GenericDataObject.Float.ToString(CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        value = GenericDataObject.String;
                    }
                }
                return value;
            }
            set
            {
                // Unparsable float text is swallowed and leaves the value unchanged; other types
                // receive the string as is.
                if (GenericDataObject.DataType == DATATYPES.DT_FLOAT)
                {
                    try
                    {
                        GenericDataObject.Value = Convert.ToSingle(value, CultureInfo.InvariantCulture);
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    GenericDataObject.Value = value;
                }
            }
        }

        internal void SetToBeWrittenState(bool value)
        {
            // True marks the item for writing, which is what HasToBeWritten tests. False marks it
            // valid online.
            GenericDataObject.Status = value ? OBJECT_STATUS.OBJ_TO_WRITE : OBJECT_STATUS.OBJ_VALID_ONLINE;
        }

        protected byte[] GetBytes(int value)
        {
            return new byte[] { value.HighByte(), value.LowByte() };
        }
        protected byte[] GetBytes(byte value)
        {
            return new byte[] { value };
        }

        /// <summary>
        /// DATASET1 selects the offline object and any other dataset the online one, which must
        /// exist.
        /// </summary>
        public object GetValue(DATASET dataset)
        {
            if (dataset == DATASET.DATASET1)
            {
                return GenericDataObject.Value;
            }
            else
            {
                return GenericDataObjectOnline.Value;
            }
        }
        /// <summary>
        /// Returns 0 for a null or empty response; otherwise the first byte widened, so {0xFF}
        /// gives 255.
        /// </summary>
        protected int GetValueByte(byte[] response)
        {
            var newValue = 0;
            if ((response != null) && (response.Length >= 1))
            {
                newValue = response[0];
            }
            return newValue;
        }
        protected int GetValueWord(byte[] response, int startindex = 0)
        {
            var newValue = 0;
            // Needs startindex + 2 bytes. For example, a 3-byte response with startindex 2 needs 4
            // bytes and gives 0.
            if ((response != null) && (response.Length >= (startindex + 2)))
            {
                newValue = response[startindex].MakeWord(response[startindex + 1]);
            }
            return newValue;
        }
        /// <summary>
        /// Must run exactly once; a second call throws. The offline object takes the default value,
        /// unit and persistence, and is registered under Id with the change callback. When online
        /// variables exist, the online object is fetched by the same Id and gets its own default
        /// only when that default is non-null.
        /// </summary>
        internal void CreateGenericDataObject(BaseBo bo)
        {
            if (GenericDataObject != null)
            {
                throw new Exception("GenericDataObject " + Name + " already created");
            }

            GenericDataObject = new CWGenericDataType(Name, DefaultValueObject, Unit, IsPersistent ? PERSISTENT.PERSISTENT_TO_XML : PERSISTENT.PERSISTENT_NONE);
            bo.AddObject(Id, GenericDataObject, new ObjectChanged(OnGenericDataObjectChanged));
            if (bo.SupportOnlineVariables)
            {
                GenericDataObjectOnline = bo.GetObject(DATASET.DATASET0, Id);
                if (DefaultValueOnlineObject != null)
                {
                    GenericDataObjectOnline.Value = DefaultValueOnlineObject;
                }
            }
            // Replays the stored settings through their setters, which skipped the objects before
            // they existed. This turns the read-only handling into Handling flags for the current
            // communication state.
            IsVisible = m_IsVisible;
            ReadOnlyOffline = m_ReadOnlyOffline;
            ReadOnlyOnline = m_ReadOnlyOnline;
            if (m_InitialValidEnums != null)
            {
                GenericDataObject.SetValidEnums(m_InitialValidEnums.ToArray());
            }
            // Runs last, so derived items see fully configured objects.
            OnInitialized();
        }
        public virtual void OnCommunicationSet()
        {
            // The flag is set first so later read-only setter calls see the connected state.
            // ReadOnly and ReadWrite items keep their Handling; only the two state-dependent
            // values switch.
            m_IsCommunicationSet = true;
            if (GenericDataObject != null)
            {
                if (ReadOnlyOffline == enumReadOnlyHandling.ReadOnlyOnline)
                {
                    GenericDataObject.Handling = HANDLING.READWRITEPROTECTED;
                }
                else if (ReadOnlyOffline == enumReadOnlyHandling.ReadOnlyOffline)
                {
                    GenericDataObject.Handling = HANDLING.READWRITEENABLED;
                }
            }
            if (GenericDataObjectOnline != null)
            {
                if (ReadOnlyOnline == enumReadOnlyHandling.ReadOnlyOnline)
                {
                    GenericDataObjectOnline.Handling = HANDLING.READWRITEPROTECTED;
                }
                else if (ReadOnlyOnline == enumReadOnlyHandling.ReadOnlyOffline)
                {
                    GenericDataObjectOnline.Handling = HANDLING.READWRITEENABLED;
                }
            }
        }
        public virtual void OnCommunicationReleased()
        {
            // The reverse of OnCommunicationSet. A ReadOnlyOnline item becomes editable and a
            // ReadOnlyOffline item becomes protected again.
            m_IsCommunicationSet = false;
            if (GenericDataObject != null)
            {
                if (ReadOnlyOffline == enumReadOnlyHandling.ReadOnlyOnline)
                {
                    GenericDataObject.Handling = HANDLING.READWRITEENABLED;
                }
                else if (ReadOnlyOffline == enumReadOnlyHandling.ReadOnlyOffline)
                {
                    GenericDataObject.Handling = HANDLING.READWRITEPROTECTED;
                }
                // ResetOfflineValueOnDisconnect starts false, while the online reset starts true,
                // so by default only online values return to their defaults.
                if (ResetOfflineValueOnDisconnect)
                {
                    ValueObject = DefaultValueObject;
                }
            }
            if (GenericDataObjectOnline != null)
            {
                if (ReadOnlyOnline == enumReadOnlyHandling.ReadOnlyOnline)
                {
                    GenericDataObjectOnline.Handling = HANDLING.READWRITEENABLED;
                }
                else if (ReadOnlyOnline == enumReadOnlyHandling.ReadOnlyOffline)
                {
                    GenericDataObjectOnline.Handling = HANDLING.READWRITEPROTECTED;
                }
                if (ResetOnlineValueOnDisconnect)
                {
                    ValueObjectOnline = DefaultValueOnlineObject;
                }
            }
        }
        private void OnGenericDataObjectChanged(CWGenericDataType dataobject)
        {
            // DATASET1 is the offline data set, matching the object built in
            // CreateGenericDataObject. In each branch the virtual hook runs before the event
            // subscribers.
            if (dataobject.DataSet == DATASET.DATASET1)
            {
                // False tells the hook that the change did not come from persistent data.
                OnItemChanged(false);

                if (OfflineItemChanged != null)
                {
                    OfflineItemChanged(this);
                }
            }
            else
            {
                OnOnlineItemChanged();
                if (OnlineItemChanged != null)
                {
                    OnlineItemChanged(this);
                }
            }
        }
        public event Action<DataItem> OfflineItemChanged;
        public event Action<DataItem> OnlineItemChanged;

        protected virtual void OnInitialized()
        {
        }
        public virtual void OnItemChanged(bool frompersistentdata)
        {
        }
        public virtual void OnOnlineItemChanged()
        {
        }
        public virtual void OnUIItemChanged()
        {
        }
        public virtual void OnLanguageChanged()
        {
        }
        /// <summary>
        /// Returning true lets communication be released; derived items can veto.
        /// </summary>
        public virtual bool PrepareToReleaseCommunication()
        {
            return true;
        }
        /// <summary>
        /// Uses the same data set mapping as GetValue; the online object must exist for any data
        /// set other than DATASET1.
        /// </summary>
        public void SetValue(DATASET dataset, object value)
        {
            if (dataset == DATASET.DATASET1)
            {
                GenericDataObject.Value = value;
            }
            else
            {
                GenericDataObjectOnline.Value = value;
            }
        }
        public virtual void SetDefaultValue(object value)
        {
            // String defaults are converted to the object's data type. Other data types keep the
            // string, and non-string values are stored unconverted and unscaled.
            if (value is string)
            {
                switch (GenericDataObject.DataType)
                {
                    case CWBaseDefinitions.DATATYPES.DT_FLOAT:
                        value = ((string)value).ToFloatCommaOrPoint();
                        // Scales only when a factor was explicitly set. For example, a parsed 2.5
                        // with a factor of 10 stores 25.
                        if (IsDefaultScaleFactorSet)
                        {
                            value = DefaultScaleFactor * (float)value;
                        }
                        break;
                    case CWBaseDefinitions.DATATYPES.DT_INT:
                        value = ((string)value).ToInt();
                        break;
                    case CWBaseDefinitions.DATATYPES.DT_BYTE:
                        value = ((string)value).ToByte();
                        break;
                    case CWBaseDefinitions.DATATYPES.DT_SHORT:
                        value = ((string)value).ToShort();
                        break;
                    case CWBaseDefinitions.DATATYPES.DT_USHORT:
                        value = ((string)value).ToUShort();
                        break;
                }
            }
            // Updates both the item's default, which later disconnect resets use, and the object's
            // initial value. The object must already exist.
            DefaultValueObject = value;
            GenericDataObject.InitValue = value;
        }
        public void SetValidEnums(params int[] validenums)
        {
            if (GenericDataObject == null)
            {
                // Before creation, a null or empty set is ignored and a later call replaces an
                // earlier one. After creation, the set goes straight to the object.
                if ((validenums != null) && (validenums.Length > 0))
                {
                    m_InitialValidEnums = new List<int>(validenums);
                }
            }
            else
            {
                GenericDataObject.SetValidEnums(validenums);
            }
        }
    }
    /// <summary>
    /// Typed access over the object-based members. The casts are unboxing conversions, so the
    /// stored object must be exactly T, or null for reference types.
    /// </summary>
    public class DataItem<T> : DataItem
    {
        public DataItem(int id, string varname, T defaultvalue, bool ispersistent, T defaultvalueonline)
            : base(id, varname, defaultvalue, ispersistent, defaultvalueonline)
        {
        }
        /// <summary>
        /// Persistent by default, and the online default equals the offline default.
        /// </summary>
        public DataItem(int id, string varname, T defaultvalue, bool ispersistent = true)
            : base(id, varname, defaultvalue, ispersistent, defaultvalue)
        {
        }
        public DataItem(Enum enumitem, T defaultvalue, bool ispersistent)
            : base(enumitem, defaultvalue, ispersistent, defaultvalue)
        {
        }
        /// <summary>
        /// Action items: the default value of T, not persistent.
        /// </summary>
        public DataItem(Enum enumitem)
            : this(enumitem, default(T), false)
        {
        }
        public DataItem(Enum enumitem, T defaultvalue, bool ispersistent, T defaultvalueonline)
            : base(enumitem, defaultvalue, ispersistent, defaultvalueonline)
        {
        }
        public T DefaultValue
        {
            get
            {
                return (T)DefaultValueObject;
            }
        }
        public T DefaultValueOnline
        {
            get
            {
                return (T)DefaultValueOnlineObject;
            }
        }
        public T Value
        {
            get
            {
                return (T)ValueObject;
            }
            set
            {
                ValueObject = value;
            }
        }
        public T ValueOnline
        {
            get
            {
                // For a value-type T this requires online variables, since a null online value
                // cannot be cast.
                return (T)ValueObjectOnline;
            }
            set
            {
                ValueObjectOnline = value;
            }
        }
    }
    //------------------------------------------------------------------
    //
    // Common DataType Objects for FdtDTMs
    // 
    //------------------------------------------------------------------
    public class DataItemExportDataWithFilename : DataItem<string>
    {
        private BaseBo m_Bo = null;

        public bool OnlyExportVariablesWithAssociatedCmd
        {
            get;
            private set;
        } = true;
        /// <summary>
        /// Not persistent, default "". On a UI change it exports to a semicolon-separated CSV file
        /// named by the item's own Value.
        /// </summary>
        public DataItemExportDataWithFilename(Enum enumitem, BaseBo bo, bool onlyexportvariableswithassociatedcmd) : base(enumitem, "", false)
        {
            m_Bo = bo;
            OnlyExportVariablesWithAssociatedCmd = onlyexportvariableswithassociatedcmd;
        }
        public override void OnUIItemChanged()
        {
            base.OnUIItemChanged();
            ExportImportDeviceData edata = new ExportImportDeviceData(m_Bo);
            edata.OnlyExportVariablesWithAssociatedCmd = OnlyExportVariablesWithAssociatedCmd;
            edata.CSVSeparator = ";";
            edata.ExportToFile(Value, enumExportType.Csv, "");
        }
    }

    public class DataItemWebSite : DataItem<int>
    {
        private string m_WEBLink = "";
        /// <summary>
        /// The link goes through the WEBLink setter, so the read-only state is set during
        /// construction.
        /// </summary>
        public DataItemWebSite(Enum enumitem, BaseBo bo, string weblink) : base(enumitem, 0, false)
        {
            WEBLink = weblink;
        }
        public override void OnUIItemChanged()
        {
            base.OnUIItemChanged();
            try
            {
                // Start failures are swallowed, so a bad link does nothing visible.
                System.Diagnostics.Process.Start(m_WEBLink);
            }
            catch
            {
            }
        }
        public string WEBLink
        {
            get
            {
                return m_WEBLink;
            }
            set
            {
                m_WEBLink = value;
                // The item is disabled offline when no link is given, also before its object exists.
                ReadOnlyOffline = string.IsNullOrEmpty(m_WEBLink) ? enumReadOnlyHandling.ReadOnly : enumReadOnlyHandling.ReadWrite;
            }
        }
    }
    public class DataItemLabel<T> : DataItem<T>
    {
        /// <summary>
        /// Read-only offline and online, with both settings replayed when the object is created.
        /// </summary>
        public DataItemLabel(Enum enumitem, T defvalue) : base(enumitem, defvalue, false)
        {
            ResetOnlineValueOnDisconnect = true;
            ReadOnlyOnline = enumReadOnlyHandling.ReadOnly;
            ReadOnlyOffline = enumReadOnlyHandling.ReadOnly;
        }
    }


    public class DataItemHelpFileName : DataItem<string>
    {
        private BaseBo m_Bo = null;

        public DataItemHelpFileName(Enum enumitem, BaseBo bo) : base(enumitem, "", false)
        {
            m_Bo = bo;
        }
        /// <summary>
        /// Subscribes by combining onto the DTM's language delegate chain, then sets the value at
        /// once for the current language. This runs after object creation, so the Value setter has
        /// an object to write to.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();
            PacDelegates delegates = m_Bo.DTMModule.Delegates;
            delegates.DelegateLanguageChanged = (DelegateLanguageChanged)
                Delegate.Combine(delegates.DelegateLanguageChanged,
                                            new DelegateLanguageChanged(OnLanguageChanged));
            OnLanguageChanged(m_Bo.DTMModule.LanguageId);
        }
        private void OnLanguageChanged(int languageid)
        {
            // The language id replaces the placeholder in uppercase hex; for example, 255 turns
            // "help_$(LCID)" into "help_FF".
            string hlpfilename = m_Bo.DeviceDescriptor.HelpFilename.Replace("$(LCID)", languageid.ToString("X"));
            if (!System.IO.File.Exists(hlpfilename))
            {
                // Falls back to the default help file name when the language-specific file is
                // missing; the fallback's existence is not checked.
                hlpfilename = m_Bo.DeviceDescriptor.DefHelpFilename.Replace("$(LCID)", languageid.ToString("X"));
            }
            Value = hlpfilename;
        }
    }
    public class DataItemHelp : DataItem<int>
    {
        private DataItem m_HelpfileName = null;
        public DataItemHelp(Enum enumitem, BaseBo bo, Enum varhelpfile) : base(enumitem, 0, false)
        {
            // The help-file item is looked up once, here, by its enum key.
            m_HelpfileName = bo.GetDataItem(varhelpfile);
        }
        public override void OnUIItemChanged()
        {
            base.OnUIItemChanged();
            // Opens help with no parent window, using the file name item's current text.
            System.Windows.Forms.Help.ShowHelp(null, m_HelpfileName.ValueString);
        }
    }
    public class DataItemDownload : DataItem<int>
    {
        private BaseBo m_Bo = null;
        public DataItemDownload(Enum enumitem, BaseBo bo) : base(enumitem, 0, false)
        {
            // ReadOnlyOffline keeps the action protected until communication is set, then enables
            // it.
            ReadOnlyOffline = enumReadOnlyHandling.ReadOnlyOffline;
            m_Bo = bo;
        }
        public override void OnUIItemChanged()
        {
            base.OnUIItemChanged();
            m_Bo.PerformDownload();
        }
    }
    public class DataItemSetDefaultValues : DataItem<int>
    {
        BaseBo m_Bo = null;
        string m_MsgId;

        public DataItemSetDefaultValues(Enum enumitem, string msgid, BaseBo bo) : base(enumitem, 0, false)
        {
            m_Bo = bo;
            m_MsgId = msgid;
        }
        public override void OnUIItemChanged()
        {
            base.OnUIItemChanged();
            // Resets all values through the business object, passing this item's message id.
            m_Bo.ResetAllValuesToDefault(m_MsgId);
        }
    }
    public class DataItemOnlineValidation : DataItem<string>
    {
        BaseBo m_Bo = null;

        public DataItemOnlineValidation(Enum enumitem, BaseBo bo) : base(enumitem, "", false)
        {
            m_Bo = bo;
        }
        public override void OnUIItemChanged()
        {
            base.OnUIItemChanged();
            // Text that does not parse gives None, which falls to the default branch and
            // disconnects like Disconnect.
            enumOnlineValidationAction action = Value.ParseEnum(enumOnlineValidationAction.None);
            switch (action)
            {
                case enumOnlineValidationAction.Upload:
                    foreach (var item in m_Bo.DataItemList)
                    {
                        // Upload copies online values into offline ones for device variables that
                        // differ, and clears their write state so they are not written back.
                        if (item.IsDeviceVariable && (item.ValueObject != item.ValueObjectOnline))
                        {
                            item.ValueObject = item.ValueObjectOnline;
                            m_Bo.SetDeviceParameterToBeWrittenState(item, false);
                        }
                    }
                    break;
                case enumOnlineValidationAction.Download:
                    m_Bo.PerformDownload();
                    break;
                case enumOnlineValidationAction.Disconnect:
                default:
                    m_Bo.DTMModule.CommModule.DisconnectRequest();
                    break;
            }
        }
    }
    public class DataItemPrint : DataItem<int>
    {
        BaseBo m_Bo = null;
        int m_PrintFunctionId = -1;
        public DataItemPrint(Enum enumitem, BaseBo bo, int printfunctionid) : base(enumitem, 0, false)
        {
            m_Bo = bo;
            m_PrintFunctionId = printfunctionid;
        }
        public override void OnUIItemChanged()
        {
            base.OnUIItemChanged();
            // The request names the configured print function id and is passed to the container
            // together with the DTM's system tag.
            string printMessage = "<?xml version=\"1.0\"?>\n" +
                "<FDT xmlns=\"x-schema:DTMFunctionCallSchema.xml\" xmlns:func=\"x-schema:DTMFunctionsSchema.xml\">\n" +
                " <FDTFunctionCall func:functionId=\"" + m_PrintFunctionId + "\" />\n" +
                "</FDT>";

            var container = (Jigfdt.Fdt100.IDtmEvents)((IBaseDtmAccess)m_Bo.DTMModule).FDTContainer;
            container.OnPrint(m_Bo.DTMModule.SystemTag, printMessage);
        }
    }
    public class DataItemImportData : DataItem<int>
    {
        private BaseBo m_Bo = null;
        public DataItemImportData(Enum enumitem, BaseBo bo) : base(enumitem, 0, false)
        {
            m_Bo = bo;
        }
        public override void OnUIItemChanged()
        {
            base.OnUIItemChanged();
            ExportImportDeviceData edata = new ExportImportDeviceData(m_Bo);
            edata.CSVSeparator = ";";
            // Online and offline data are checked again only after a successful import.
            if (edata.ImportFromFile("", "", ""))
            {
                m_Bo.ValidateOnlineOfflineData();
            }
        }
    }
    public class DataItemExportData : DataItem<int>
    {
        private BaseBo m_Bo = null;

        public bool OnlyExportVariablesWithAssociatedCmd
        {
            get;
            private set;
        } = true;
        public DataItemExportData(Enum enumitem, BaseBo bo, bool onlyexportvariableswithassociatedcmd) : base(enumitem, 0, false)
        {
            m_Bo = bo;
            OnlyExportVariablesWithAssociatedCmd = onlyexportvariableswithassociatedcmd;
        }
        public override void OnUIItemChanged()
        {
            base.OnUIItemChanged();
            ExportImportDeviceData edata = new ExportImportDeviceData(m_Bo);
            edata.OnlyExportVariablesWithAssociatedCmd = OnlyExportVariablesWithAssociatedCmd;
            edata.CSVSeparator = ";";
            // Exports as semicolon-separated data, honouring the filter chosen at construction.
            edata.ExportToFile("");
        }
    }
    public class DataItemUpload : DataItem<int>
    {
        private BaseBo m_Bo = null;
        public DataItemUpload(Enum enumitem, BaseBo bo) : base(enumitem, 0, false)
        {
            // ReadOnlyOffline keeps upload protected until communication is set.
            ReadOnlyOffline = enumReadOnlyHandling.ReadOnlyOffline;
            m_Bo = bo;
        }
        public override void OnUIItemChanged()
        {
            base.OnUIItemChanged();
            m_Bo.PerformUpload();
        }
    }
}
