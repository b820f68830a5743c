/*
 * Data items for the device DTM; each one reacts when its value changes from the UI or from loaded
 * data, mostly by reaching other items through the shared DtmBo. The factory reset sends a
 * confirmed CAN SDO write when online and resets local defaults when offline. The echo items start
 * and stop the cyclic echo reader and move echo data to and from files. The log items switch field
 * visibility by mode and snapshot the log settings: DataItemLogSettings saves them,
 * DataItemLogCancel restores them, and DataItemLogOK discards the snapshot.
 */
using CWBaseDefinitions;
using CWGenericBase;
using FenviRa;
using SELBERO.DTM.BusinessObject;
using SELBERO.DTM.DataItems;
using SELBERO.DTM.DeviceDescription;
using SELBERO.DTM.General;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Resources;
using System.Windows.Forms;

namespace SELBERO.PF.MWC25M.Dtm.DataItems
{
    class DataItemCmdRestoreFactorySettings : DataItem<int>, ITransactionCallback
    {
        private DtmBo m_Bo;

        public DataItemCmdRestoreFactorySettings(Enum enumitem, DtmBo bo)
            : base(enumitem)
        {
            m_Bo = bo;
        }

        /// <summary>
        /// Online, the user must answer Yes to a question whose default button is No. Only then is
        /// the one-byte value 1 sent as an SDO download, with this item as the callback, and the
        /// result arrives later in OnTransactionResponse. Offline, no device is touched and all DTM
        /// values are reset to their defaults.
        /// </summary>
        public override void OnUIItemChanged()
        {
            base.OnUIItemChanged();

            if (m_Bo.IsOnline)
            {
              String msg = m_Bo.GetLangStringMsg(VAR.MsgRestoreFactorySettings.ToString(), "");
              if(m_Bo.DTMModule.Dialog.FdtMessageBox(msg, MSGBOXTYPE.MSGBOX_TYPE_QUESTION, MSGBOXBTNGROUP.MSGBOXGROUP_YESNO, MSGBOXBTN.MSGBOXBTN_NO) == MSGBOXBTN.MSGBOXBTN_YES)
              {                              
                byte[] data = new byte[] { 1 };
                m_Bo.DTMModule.CommModule.TransactionRequest(CanSDODownloadTransactionInfo.MakeTransaction(m_Bo.DTMModule.CommModule.CommunicationReference, 0x5011, 0x01, data), this);
              }              
           }
            else
            {              
              m_Bo.ResetAllValuesToDefault(VAR.MsgRestoreDTMFactorySettings.ToString());             
            }
        }


        /// <summary>
        /// Block state changes need no handling here; the member is required by
        /// ITransactionCallback.
        /// </summary>
        public void OnTransactionBlockStateChange(TransactionBlock TBlock, TBLOCK_STATE blockState)
        {
        }

        /// <summary>
        /// Other transaction types are ignored. Success needs both no communication error and an
        /// empty ErrorInfo. Otherwise the detail text combines the two: a code with ErrorInfo "E"
        /// gives "&lt;code&gt; ErrorInfo: E", ErrorInfo alone gives "ErrorInfo: E", and a code
        /// alone gives just the code.
        /// </summary>
        public void OnTransactionResponse(BaseTransactionInfo TInfo)
        {
            if (TInfo is CanSDODownloadTransactionInfo)
            {
                CanSDODownloadTransactionInfo transactioninfo = TInfo as CanSDODownloadTransactionInfo;
                if (transactioninfo.CommError == CommunicationError.COMMUNICATIONERROR_NONE && string.IsNullOrEmpty(transactioninfo.ErrorInfo))
                {
                    String msg = m_Bo.GetLangStringMsg(VAR.MsgRestoreFactorySettingsSucceeded.ToString(), "");
                    m_Bo.DTMModule.Dialog.FdtMessageBox(msg, MSGBOXTYPE.MSGBOX_TYPE_INFO, MSGBOXBTNGROUP.MSGBOXGROUP_OK, MSGBOXBTN.MSGBOXBTN_OK);
                }
                else
                {
                    string info = "";
                    if (!string.IsNullOrEmpty(transactioninfo.ErrorInfo))
                        info = "ErrorInfo: " + transactioninfo.ErrorInfo;
                    if (transactioninfo.CommError != CommunicationError.COMMUNICATIONERROR_NONE )
                        info = transactioninfo.CommError.ToString() + (info != "" ? " " : "") + info;

                    String msg = m_Bo.GetLangStringMsg(VAR.MsgRestoreFactorySettingsFail.ToString(), info);
                    m_Bo.ErrorMessage(msg);
                }
            }
        }
    }

    class DataItemJ1939AddressInfo : DataItem<string>
    {
        private DtmBo m_Bo;

        public DataItemJ1939AddressInfo(Enum enumitem, DtmBo bo, string address)
            : base(enumitem, address, true)
        {
            m_Bo = bo;
            // The address string is left out of reset to default and stays editable while offline.
            SupportResetToDefault = false;
            ExtensionVariable = enumExtensionVariable.FlatDevice_UserdefinedBusinformation;
            ReadOnlyOffline = enumReadOnlyHandling.Never;
        }

        /// <summary>
        /// Called after the value of the corresponding PersistantData has been changed or loaded.
        /// </summary>
        /// <param name="frompersistentdata">true, if the Value change is a result of a load from persistent data.</param>
        public override void OnItemChanged(bool frompersistentdata)
        {
            base.OnItemChanged(frompersistentdata);

            // Only changes that do not come from a load copy the identity number. Loading
            // persistent data therefore leaves VarNodeIdentityNumber as it was stored.
            if (!frompersistentdata)
            {
                CanJ1939AddressInfo info = new CanJ1939AddressInfo(Value);
                m_Bo.GetDataItem<int>(VAR.VarNodeIdentityNumber).Value = (int)info.IdentityNumber;
            }
        }
    }

    class DataItemCmdWebLink : DataItem<int>
    {
        private DtmBo m_Bo;
        private string m_WebLink = "";

        public DataItemCmdWebLink(Enum enumitem, DtmBo bo, string weblink)
            : base(enumitem)
        {
            m_Bo = bo;
            m_WebLink = weblink;
        }

        public override void OnUIItemChanged()
        {
            base.OnUIItemChanged();

            // Failures to open the link are swallowed so that the UI call does not throw. Where
            // the shell cannot open a link (Mono), the desktop's opener is asked.
            try
            {
                Process.Start(m_WebLink);
            }
            catch
            {
                try { Process.Start("xdg-open", m_WebLink); } catch { }
            }
        }
    }

    class DataItemEchoSampleStart : DataItem<int>
    {
        private DtmBo m_Bo;

        public DataItemEchoSampleStart(Enum variable, DtmBo bo)
            : base(variable)
        {
            m_Bo = bo;
            // Sampling reads from the device, so the start button is read-only while offline.
            ReadOnlyOffline = enumReadOnlyHandling.Always;
        }

        public override void OnUIItemChanged()
        {
            base.OnUIItemChanged();

            int delay = 0;
            // Modes 0 and 1 start the reader after a delay of 1 and 50 and leave the buttons as
            // they are. Any other mode uses delay 0 and shows Stop in place of Start, so
            // DataItemEchoSampleStop can end the sampling.
            switch (m_Bo.GetDataItem<int>(VAR.VarEchoSampleMode).Value)
            {
                case 0:
                    delay = 1; break;
                case 1:
                    delay = 50; break;
                default:
                    m_Bo.GetDataItem(VAR.ButtonEchoSampleStop).IsVisible = true;
                    m_Bo.GetDataItem(VAR.ButtonEchoSampleStart).IsVisible = false;
                    break;
            }

            // The old echo data is cleared before the reader is enabled, so sampling starts from
            // an empty echo list.
            m_Bo.GetDataItem<string>(VAR.VarEchoArray).ValueOnline = "";
            m_Bo.CyclicEchoArrayReader.StartCountDownRead(delay);
            m_Bo.CyclicEchoArrayReader.Enabled = true;
        }
    }

    class DataItemEchoSampleStop : DataItem<int>
    {
        private DtmBo m_Bo;

        public DataItemEchoSampleStop(Enum variable, DtmBo bo)
            : base(variable)
        {           
            m_Bo = bo;
            IsEnabledOffline = false;            
            IsVisible = false;
        }

        public override void OnUIItemChanged()
        {
            base.OnUIItemChanged();
            // Disables the cyclic reader, then brings back the Start button.
            m_Bo.CyclicEchoArrayReader.Enabled = false;
            m_Bo.GetDataItem(VAR.ButtonEchoSampleStop).IsVisible = false;
            m_Bo.GetDataItem(VAR.ButtonEchoSampleStart).IsVisible = true;
        }
        
        /// <summary>
        /// When communication is released, only the buttons are reset, so Start is offered again on
        /// the next connection.
        /// </summary>
        public override void OnCommunicationReleased()
        {
            base.OnCommunicationReleased();

            m_Bo.GetDataItem(VAR.ButtonEchoSampleStop).IsVisible = false;
            m_Bo.GetDataItem(VAR.ButtonEchoSampleStart).IsVisible = true;
        }
    }

    public class DataItemExportEchoData : DataItem<int>
    {
        private BaseBo m_Bo;

        public DataItemExportEchoData(Enum enumitem, BaseBo bo) : base(enumitem)
        {
            m_Bo = bo;
        }

        public override void OnUIItemChanged()
        {
            base.OnUIItemChanged();

            // The echo data is written under the VarEchoArray name with ";" as CSV separator and
            // is then cleared from the item.
            var helper = new ExportImportDeviceData(m_Bo);
            helper.CSVSeparator = ";";
            helper.ExportToFile(VAR.VarEchoArray.ToString());
            m_Bo.GetDataItem<string>(VAR.VarEchoArray).Value = "";
        }
    }

    public class DataItemImportEchoData : DataItem<int>
    {
        private BaseBo m_Bo;

        public DataItemImportEchoData(Enum enumitem, BaseBo bo) : base(enumitem)
        {
            m_Bo = bo;
            ReadOnlyOffline = enumReadOnlyHandling.Inverted;
        }

        public override void OnUIItemChanged()
        {
            base.OnUIItemChanged();

            var helper = new ExportImportDeviceData(m_Bo);
            helper.CSVSeparator = ";";

            // Clearing first means the item afterwards holds only what this import wrote, if
            // anything. The localized message, with "Invalid File" as fallback, is passed for a
            // file that has no echo information.
            m_Bo.GetDataItem<string>(VAR.VarEchoArray).Value = "";
            helper.ImportFromFile(VAR.VarEchoArray.ToString(), VAR.VarEchoArray.ToString(), m_Bo.GetLangString(VAR.MsgDataFileLoadErrorNoEchoInformation.ToString(), "Invalid File"));
        }
    }

    class DataItemLogActive : DataItem<int>
    {
        private DtmBo m_Bo;

        public DataItemLogActive(Enum variable, DtmBo bo)
            : base(variable)
        {
            ResetOfflineValueOnDisconnect = true;
            m_Bo = bo;
        }

        public override void OnItemChanged(bool frompersistentdata)
        {
            base.OnItemChanged(frompersistentdata);

            // Any nonzero value counts as active: Start is hidden, Stop is shown, and the log
            // settings button stays editable offline. At 0 the button falls back to its default
            // read-only handling.
            bool active = (Value != 0);

            m_Bo.GetDataItem(VAR.ButtonLogStart).IsVisible = !active;
            m_Bo.GetDataItem(VAR.ButtonLogStop).IsVisible = active;

            m_Bo.GetDataItem(VAR.ButtonLogSettings).ReadOnlyOffline = active ? enumReadOnlyHandling.Never : enumReadOnlyHandling.Default;
        }
    }

    class DataItemLogCancel : DataItem<int>
    {
        private DataItemLogSettings m_LogSettings;

        public DataItemLogCancel(Enum variable, DataItemLogSettings logsettings)
            : base(variable)
        {
            m_LogSettings = logsettings;
        }

        public override void OnUIItemChanged()
        {
            base.OnUIItemChanged();

            // Writes back the values saved when the settings dialog was opened.
            m_LogSettings.Restore();
        }
    }

    class DataItemLogMode : DataItem<int>
    {
        private DtmBo m_Bo;

        public DataItemLogMode(Enum variable, DtmBo bo)
            : base(variable, 0, true)
        {
            m_Bo = bo;
            // Value 2 is not among the valid values.
            SetValidEnums(new int[] { 0, 1, 3, 4 });
        }

        public override void OnItemChanged(bool frompersistentdata)
        {
            base.OnItemChanged(frompersistentdata);

            // Example: Value 3 shows the tolerance mode, value and unit plus before and after, and
            // hides the time interval and the limit fields. Value 0 hides all of them. A value
            // outside the cases keeps only before and after visible.
            bool beforeafter = true;
            bool time = false;
            bool tolerance = false;
            bool limit = false;

            switch (Value)
            {
                case 0: // Off
                    beforeafter = false;
                    break;
                case 1: // Continuous
                    time = true;
                    break;
                case 3: // Tolerance
                    tolerance = true;
                    break;
                case 4: // Limit
                    limit = true;
                    break;
                default:
                    break;
            }

            m_Bo.GetDataItem(VAR.VarLogTimeInterval).IsVisible = time;
            m_Bo.GetDataItem(VAR.VarLogToleranceMode).IsVisible = tolerance;
            m_Bo.GetDataItem(VAR.VarLogToleranceValue).IsVisible = tolerance;
            m_Bo.GetDataItem(VAR.VarLogToleranceUnit).IsVisible = tolerance;

            m_Bo.GetDataItem(VAR.VarLogLimitMode).IsVisible = limit;
            m_Bo.GetDataItem(VAR.VarLogLimitTrigger).IsVisible = limit;
            m_Bo.GetDataItem(VAR.VarLogLimitValue).IsVisible = limit;

            m_Bo.GetDataItem(VAR.VarLogBefore).IsVisible = beforeafter;
            m_Bo.GetDataItem(VAR.VarLogAfter).IsVisible = beforeafter;
        }
    }

    class DataItemLogOK : DataItem<int>
    {
        private DataItemLogSettings m_LogSettings;

        public DataItemLogOK(Enum variable, DataItemLogSettings logsettings)
            : base(variable)
        {
            m_LogSettings = logsettings;
        }

        public override void OnUIItemChanged()
        {
            base.OnUIItemChanged();

            // Keeps the edited settings by dropping the snapshot, so a later cancel restores
            // nothing.
            m_LogSettings.Reset();
        }
    }

    class DataItemLogSettings : DataItem<int>
    {
        private DtmBo m_Bo;
        private Dictionary<VAR, object> m_SavedLogSettingList;

        public DataItemLogSettings(Enum variable, DtmBo bo)
            : base(variable)
        {
            m_Bo = bo;
        }

        /// <summary>
        /// Null until the dialog is opened, and again after Restore or Reset.
        /// </summary>
        public Dictionary<VAR, object> SavedLogSettingList { get { return m_SavedLogSettingList; } }

        /// <summary>
        /// Writes each saved value back and then drops the snapshot, so a second call does nothing.
        /// With no snapshot it returns at once.
        /// </summary>
        public void Restore()
        {
            if (m_SavedLogSettingList != null)
            {
                foreach (var item in m_SavedLogSettingList)
                {
                    m_Bo.GetDataItem(item.Key).ValueObject = item.Value;
                }
                m_SavedLogSettingList = null;
            }
        }

        public void Reset()
        {
            m_SavedLogSettingList = null;
        }

        public override void OnUIItemChanged()
        {
            base.OnUIItemChanged();

            // A fresh dictionary on each open keeps Add free of duplicate keys. All 13 log values
            // are saved before the modal dialog opens, so Cancel can restore them.
            m_SavedLogSettingList = new Dictionary<VAR, object>();
            m_SavedLogSettingList.Add(VAR.VarLogFilename, m_Bo.GetDataItem(VAR.VarLogFilename).ValueObject);
            m_SavedLogSettingList.Add(VAR.VarLogMode, m_Bo.GetDataItem(VAR.VarLogMode).ValueObject);
            m_SavedLogSettingList.Add(VAR.VarLogTimeInterval, m_Bo.GetDataItem(VAR.VarLogTimeInterval).ValueObject);
            m_SavedLogSettingList.Add(VAR.VarLogBefore, m_Bo.GetDataItem(VAR.VarLogBefore).ValueObject);
            m_SavedLogSettingList.Add(VAR.VarLogAfter, m_Bo.GetDataItem(VAR.VarLogAfter).ValueObject);
            m_SavedLogSettingList.Add(VAR.VarLogToleranceMode, m_Bo.GetDataItem(VAR.VarLogToleranceMode).ValueObject);
            m_SavedLogSettingList.Add(VAR.VarLogToleranceValue, m_Bo.GetDataItem(VAR.VarLogToleranceValue).ValueObject);
            m_SavedLogSettingList.Add(VAR.VarLogToleranceUnit, m_Bo.GetDataItem(VAR.VarLogToleranceUnit).ValueObject);
            m_SavedLogSettingList.Add(VAR.VarLogLimitMode, m_Bo.GetDataItem(VAR.VarLogLimitMode).ValueObject);
            m_SavedLogSettingList.Add(VAR.VarLogLimitTrigger, m_Bo.GetDataItem(VAR.VarLogLimitTrigger).ValueObject);
            m_SavedLogSettingList.Add(VAR.VarLogLimitValue, m_Bo.GetDataItem(VAR.VarLogLimitValue).ValueObject);
            m_SavedLogSettingList.Add(VAR.VarLogOutput1, m_Bo.GetDataItem(VAR.VarLogOutput1).ValueObject);
            m_SavedLogSettingList.Add(VAR.VarLogOutput2, m_Bo.GetDataItem(VAR.VarLogOutput2).ValueObject);
            m_Bo.OpenModalDialog(DtmConsts.CFUNCID_LOGSETTINGS);
        }
    }

}
