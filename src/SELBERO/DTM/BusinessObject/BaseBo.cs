/*
 * Holds the data items of a device DTM, the commands that read and write them, cyclic readers,
 * functions and print menus. It also answers the frame's calls for information, functions,
 * documentation and function invocation. InitNew picks a device descriptor and lets the subclass
 * build the dataset through AddDataItem, AddCmd and the other Add methods. When the connection is
 * set, IsOnline turns true, cyclic readers start and all upload commands run as one Connect block;
 * responses are matched to their commands through m_BlockCmds, and a finished Connect or Upload
 * block compares DTM and device values. A DTM value change of a device variable marks it to be
 * written and, online, writes it at once; a successful write copies the DTM values into the online
 * values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using CWBaseDefinitions;
using CWGenericBase;
using SELBERO.DTM.Communication;
using SELBERO.DTM.DataItems;
using SELBERO.DTM.DeviceDescription;
using SELBERO.DTM.Functions;
using SELBERO.DTM.General;
using SELBERO.DTM.Printing;
using SELBERO.Language;

namespace SELBERO.DTM.BusinessObject
{
    public enum enumCommunicationType
    {
        CAN
    }

    /// <summary>A bus category (protocol) the DTM supports.</summary>
    public class DeviceBusCategory
    {
        public DeviceBusCategory(string id, string name, enumCommunicationType type)
        {
            Id = id;
            Name = name;
        }
        public string Id { get; private set; }
        public string Name { get; private set; }
    }

    /// <summary>
    /// Business object of a device DTM: its data items with their data objects, the commands that
    /// read and write them, the cyclic readers, functions, print tree and language data.
    /// </summary>
    public abstract class BaseBo : CWBaseBO, ITransactionCallback
    {
        /// <summary>
        /// Combined with the data path in the constructor; a null path leaves just this relative
        /// file name.
        /// </summary>
        public const string CLANGUAGEFILE = "Language.xml";

        /// <summary>
        /// Both hold every registered item: the list keeps registration order for name searches and
        /// loops, the dictionary finds items by Id. A second item with the same Id replaces the
        /// first in the dictionary only.
        /// </summary>
        private readonly List<DataItem> m_DataItemList = new List<DataItem>();
        private readonly Dictionary<int, DataItem> m_DataItems = new Dictionary<int, DataItem>();
        private readonly List<BaseCmd> m_CmdList = new List<BaseCmd>();
        private readonly List<CyclicCmdReader> m_CyclicReaders = new List<CyclicCmdReader>();
        private readonly List<BaseFunction> m_Functions = new List<BaseFunction>();
        private readonly List<PrintRootMenu> m_PrintMenus = new List<PrintRootMenu>();
        /// <summary>
        /// Maps each queued transaction to the command that built it and its block type, so
        /// OnTransactionResponse can find the command; entries are removed when answered, and every
        /// access locks the dictionary.
        /// </summary>
        private readonly Dictionary<BaseTransactionInfo, Tuple<BaseCmd, enumBaseBlockType>> m_BlockCmds = new Dictionary<BaseTransactionInfo, Tuple<BaseCmd, enumBaseBlockType>>();
        /// <summary>
        /// Ids of the items that receive validation results; until SetValidationVariables is called
        /// they are -1, and SetValue then writes nothing unless an item has that Id.
        /// </summary>
        private int m_ValidateVariable = -1;
        private int m_LastValidationFailVariable = -1;
        /// <summary>
        /// Set while a successful write response copies values, so any OfflineItemChanged raised
        /// meanwhile returns at once instead of marking items and starting writes.
        /// </summary>
        private bool m_SuppressWrite;

        protected BaseBo(string datapath, bool supportonlinevariables)
        {
            DataPath = datapath;
            SupportOnlineVariables = supportonlinevariables;
            Language = new DianavLoc(Path.Combine(datapath ?? "", CLANGUAGEFILE));
        }

        #region Properties
        public CWBaseDTM DTMModule { get; set; }
        public string DataPath { get; private set; }
        public DianavLoc Language { get; private set; }
        public DeviceDescriptor DeviceDescriptor { get; private set; }
        public DeviceDescriptorList DeviceDescriptorList { get; private set; }
        public IEnumerable<DataItem> DataItemList { get { return m_DataItemList; } }
        public IEnumerable<BaseCmd> CmdList { get { return m_CmdList; } }
        /// <summary>True from a validated connect until the connection is released.</summary>
        public bool IsOnline { get; private set; }
        /// <summary>Raised when IsOnline changes.</summary>
        public event EventHandler OnlineChanged;

        protected abstract string DtmDescription { get; }
        protected abstract string DtmName { get; }
        protected abstract string DtmVendorName { get; }
        protected abstract string DtmMainVersion { get; }
        protected abstract string DtmVersion { get; }
        protected abstract DateTime DtmVersionDate { get; }
        protected abstract IList<DeviceBusCategory> DtmBusCategoryList { get; }
        #endregion

        protected abstract DeviceDescriptorList GetDeviceDescriptorList();
        protected abstract void OnInitializeDataset(DeviceDescriptor devdesc);

        /// <summary>
        /// Loads the device list and builds the dataset for deviceType (the first device when it
        /// is empty or unknown). A missing or unreadable list is reported, not thrown.
        /// </summary>
        public override bool InitNew(string deviceType)
        {
            try
            {
                // Any exception from the subclass ends up as an error message and a false result.
                DeviceDescriptorList = GetDeviceDescriptorList();
            }
            catch (Exception ex)
            {
                ErrorMessage("The device list could not be read: " + ex.Message);
                return false;
            }
            DeviceDescriptor = DeviceDescriptorList.GetDescriptionByName(deviceType) ?? DeviceDescriptorList.FirstOrDefault();
            if (DeviceDescriptor == null)
            {
                ErrorMessage("The device list holds no device.");
                return false;
            }
            // DTMModule must be set before InitNew, as it is used here without a check.
            DTMModule.DtmDeviceName = DeviceDescriptor.DeviceName;
            // The subclass registers its items here, so the OnPersistentDataLoaded call below
            // reaches all of them.
            OnInitializeDataset(DeviceDescriptor);
            // The initial values take effect as loaded ones do (e.g. what the log mode shows).
            OnPersistentDataLoaded();
            return true;
        }

        /// <summary>Name, vendor, version and bus categories of the DTM as FDT-like XML.</summary>
        public override string GetInformation()
        {
            var sb = new StringBuilder("<FDT><DtmInfo");
            // Texts are escaped, so &, <, >, " and ' in names cannot break the attributes.
            sb.Append(" name=\"" + Esc(DtmName) + "\" vendor=\"" + Esc(DtmVendorName) + "\" description=\"" + Esc(DtmDescription) + "\"");
            sb.Append(" mainVersion=\"" + Esc(DtmMainVersion) + "\" version=\"" + Esc(DtmVersion) + "\" date=\"" + DtmVersionDate.ToString("yyyy-MM-dd") + "\">");
            foreach (DeviceBusCategory cat in DtmBusCategoryList)
            {
                sb.Append("<BusCategory busCategory=\"" + cat.Id + "\" name=\"" + Esc(cat.Name) + "\"/>");
            }
            return sb.Append("</DtmInfo></FDT>").ToString();
        }
        private static string Esc(string text)
        {
            // Null becomes ""; e.g. "A & B" becomes "A &amp; B".
            return System.Security.SecurityElement.Escape(text ?? "");
        }

        #region Data items
        /// <summary>Registers the item and creates its data objects at once.</summary>
        public void AddDataItem(DataItem item)
        {
            m_DataItemList.Add(item);
            m_DataItems[item.Id] = item;
            // The data objects are created on registration; the change handler is attached after
            // them, and registering an item twice attaches it twice.
            item.CreateGenericDataObject(this);
            item.OfflineItemChanged += OnOfflineItemChanged;
        }
        public DataItem GetDataItem(Enum var)
        {
            // The enum's numeric value is used as the item Id, so enum members stand for items.
            return GetDataItem(Convert.ToInt32(var));
        }
        public DataItem GetDataItem(int id)
        {
            DataItem item;
            // An unknown Id leaves item null.
            m_DataItems.TryGetValue(id, out item);
            return item;
        }
        public DataItem GetDataItem(string name)
        {
            // Linear search; the first item with the name in registration order wins, null when
            // none.
            foreach (DataItem item in m_DataItemList)
            {
                if (item.Name == name)
                {
                    return item;
                }
            }
            return null;
        }
        public DataItem<T> GetDataItem<T>(Enum var)
        {
            // Null both for an unknown Id and for an item that is not a DataItem of T.
            return GetDataItem(var) as DataItem<T>;
        }
        public DataItem GetExtensionVar(enumExtensionVariable extension)
        {
            foreach (DataItem item in m_DataItemList)
            {
                if (item.ExtensionVariable == extension)
                {
                    return item;
                }
            }
            return null;
        }
        public void SetValidationVariables(int validatevariable, int lastvalidationfailvariable)
        {
            m_ValidateVariable = validatevariable;
            m_LastValidationFailVariable = lastvalidationfailvariable;
        }
        public void SetDeviceParameterToBeWrittenState(DataItem item, bool state)
        {
            item.SetToBeWrittenState(state);
        }

        /// <summary>
        /// A changed DTM value of a device variable is to be written; online it is written to the
        /// device at once. A value equal to the device's needs no writing.
        /// </summary>
        private void OnOfflineItemChanged(DataItem item)
        {
            // Only device variables are written, and nothing happens while a write response is
            // applied.
            if (!item.IsDeviceVariable || m_SuppressWrite)
            {
                return;
            }
            // Online, a value equal to the device's clears the mark; offline every change is
            // marked, as the device value is only compared online.
            if (IsOnline && Equals(item.ValueObject, item.ValueObjectOnline))
            {
                item.SetToBeWrittenState(false);
                return;
            }
            item.SetToBeWrittenState(true);
            if (IsOnline)
            {
                List<BaseCmd> cmds = new List<BaseCmd>();
                // Each download command that covers the item is run, so the other variables of
                // those commands are written with it.
                foreach (BaseCmd cmd in m_CmdList)
                {
                    if (cmd.Download && cmd.VarIds.Contains(item.Id))
                    {
                        cmds.Add(cmd);
                    }
                }
                RunBlock(enumBaseBlockType.WriteValue, cmds, true);
            }
        }

        /// <summary>Sets every resettable item to its default after the user agreed to msgid.</summary>
        public void ResetAllValuesToDefault(string msgid)
        {
            // Without a label the message text is msgid itself.
            string msg = GetLangStringMsg(msgid, "");
            // Only an explicit Yes goes on; Yes is the default button.
            if (DTMModule.Dialog.FdtMessageBox(msg, MSGBOXTYPE.MSGBOX_TYPE_QUESTION, MSGBOXBTNGROUP.MSGBOXGROUP_YESNO, MSGBOXBTN.MSGBOXBTN_YES) != MSGBOXBTN.MSGBOXBTN_YES)
            {
                return;
            }
            foreach (DataItem item in m_DataItemList)
            {
                // Only items that both support a reset and are persistent get their default.
                if (item.SupportResetToDefault && item.IsPersistent)
                {
                    item.ValueObject = item.DefaultValueObject;
                }
            }
        }

        /// <summary>
        /// Compares the DTM and device values of the device variables that have a validated
        /// command; the names that differ go into the validation variable ("" when equal), and
        /// their DTM values are to be written.
        /// </summary>
        public bool ValidateOnlineOfflineData()
        {
            var differing = new List<string>();
            if (IsOnline)
            {
                // Online only, and only for commands with Validate set; an item in several such
                // commands is listed once.
                foreach (BaseCmd cmd in m_CmdList)
                {
                    foreach (int id in cmd.VarIds)
                    {
                        DataItem item = GetDataItem(id);
                        if (cmd.Validate && item != null && item.IsDeviceVariable && !Equals(item.ValueObject, item.ValueObjectOnline) && !differing.Contains(item.Name))
                        {
                            differing.Add(item.Name);
                            item.SetToBeWrittenState(true);
                        }
                    }
                }
            }
            // Example: A and B differ gives "A;B"; offline or with no difference the variable
            // becomes "" and true is returned.
            SetValue(m_ValidateVariable, string.Join(";", differing));
            if (differing.Count > 0)
            {
                // Only the first differing name is kept; with none the last-fail variable keeps
                // its previous value.
                SetValue(m_LastValidationFailVariable, differing[0]);
            }
            return differing.Count == 0;
        }
        private void SetValue(int id, string value)
        {
            // An unknown Id is ignored.
            DataItem item = GetDataItem(id);
            if (item != null)
            {
                item.ValueObject = value;
            }
        }

        public override void OnUIWrite(CWGenericDataType obj)
        {
            // The data object's name identifies the item; unknown names are ignored.
            DataItem item = GetDataItem(obj.Name);
            if (item != null)
            {
                item.OnUIItemChanged();
            }
        }

        protected override void OnPersistentDataLoaded()
        {
            foreach (DataItem item in m_DataItemList)
            {
                // Also called from InitNew, so the initial values pass through the same change
                // handling as loaded ones.
                item.OnItemChanged(true);
            }
        }
        #endregion

        #region Language, messages, dialogs
        public string GetLangString(string key, string defaultvalue)
        {
            // Language 0 is used while no DTM module is set; labels come from the GLOBAL section.
            return Language.GetLabel(key, DTMModule != null ? DTMModule.LanguageId : 0, defaultvalue, "GLOBAL");
        }
        /// <summary>The message text of key with %1, %2 … replaced by the '|'-separated info.</summary>
        public string GetLangStringMsg(string key, string info)
        {
            // The default text is the key, with ": %1" added when info is not empty, so the info
            // still shows when no label exists.
            return ToolFunctions.GetLabel(Language, "GLOBAL", key, key + (string.IsNullOrEmpty(info) ? "" : ": %1"), info, false);
        }
        public void ErrorMessage(string message)
        {
            DTMModule.Events.OnErrorMessage(message);
        }
        /// <summary>Asks the frame to open the user interface of a function as a modal dialog.</summary>
        public void OpenModalDialog(int functionid)
        {
            // When the frame container does not take these events, nothing is opened; true asks
            // for a modal dialog.
            var events = ((IBaseDtmAccess)DTMModule).FDTContainer as Jigfdt.Fdt100.IDtmEvents;
            if (events != null)
            {
                events.OnOpenFunction(DTMModule.SystemTag, functionid, true);
            }
        }
        #endregion

        #region Functions and printing
        public void AddFunction(object function)
        {
            // The cast throws for an object that is not a BaseFunction.
            m_Functions.Add((BaseFunction)function);
        }
        public void AddPrintMenu(PrintRootMenu menu)
        {
            m_PrintMenus.Add(menu);
        }
        /// <summary>The functions as XML: one Function element with id, label, progId, visibility and type each.</summary>
        public override string GetFunctions()
        {
            var sb = new StringBuilder("<FDT><Functions>");
            foreach (BaseFunction f in m_Functions)
            {
                // Visibility is written as "1" or "0", the type as its enum name.
                sb.Append("<Function functionId=\"" + f.Id + "\" label=\"" + Esc(f.GetLabel(this)) + "\" progId=\"" + Esc(f.ProgId) +
                    "\" visible=\"" + (f.IsVisible ? "1" : "0") + "\" type=\"" + f.FunctionType + "\"/>");
            }
            return sb.Append("</Functions></FDT>").ToString();
        }
        /// <summary>
        /// The printed document of a function: its print tree as HTML, a heading per menu and a
        /// table row per variable with its label and value (value-list text, unit when asked).
        /// </summary>
        public override string GetDocumentation(int functionId)
        {
            // Only a UIStandardFunction with a PrintVariable has a document; its print menu is the
            // first one whose name equals the variable's text, and with none the result is "".
            var function = FindFunction(functionId) as UIStandardFunction;
            PrintRootMenu root = null;
            if (function != null && function.PrintVariable != null)
            {
                foreach (PrintRootMenu menu in m_PrintMenus)
                {
                    if (menu.Name == function.PrintVariable.ToString())
                    {
                        root = menu;
                        break;
                    }
                }
            }
            if (root == null)
            {
                return "";
            }
            // The device name, escaped, becomes the page title.
            var sb = new StringBuilder("<html><head><meta charset=\"utf-8\"><title>" + Esc(DTMModule.DtmDeviceName) + "</title></head><body>\n");
            PrintNode(sb, root, 1);
            return sb.Append("</body></html>\n").ToString();
        }
        private void PrintNode(StringBuilder sb, PrintMenu menu, int level)
        {
            sb.Append("<h" + level + ">" + Esc(GetLangString(menu.Name, menu.Name)) + "</h" + level + ">\n");
            // A menu's variables come first as one table, then its submenus in order, whatever
            // their order in SubNodes.
            var variables = menu.SubNodes.OfType<PrintVariable>().ToList();
            if (variables.Count > 0)
            {
                sb.Append("<table>\n");
                foreach (PrintVariable v in variables)
                {
                    // An explicit label wins over the language label, which falls back to the
                    // variable name.
                    sb.Append("<tr><td>" + Esc(v.Label != "" ? v.Label : GetLangString(v.Name, v.Name)) + "</td><td>" + Esc(PrintValue(v)) + "</td></tr>\n");
                }
                sb.Append("</table>\n");
            }
            foreach (PrintMenu sub in menu.SubNodes.OfType<PrintMenu>())
            {
                // Heading levels stop at 6, HTML's deepest, so menus nested deeper all use h6.
                PrintNode(sb, sub, Math.Min(level + 1, 6));
            }
        }
        private string PrintValue(PrintVariable v)
        {
            DataItem item = GetDataItem(v.Name);
            if (item == null)
            {
                return "";
            }
            // The value comes from the data object of the dataset the print entry names; a missing
            // object gives "".
            CWGenericDataType obj = GetObject(v.Dataset, item.Id);
            string text = (obj != null ? obj.String : null) ?? "";
            // A value-list entry whose Id text equals the raw value replaces it, e.g. raw "2" with
            // entry 2 "High" prints "High".
            foreach (DianavLocEnumItem entry in Language.GetEnumItems(item.Name, DTMModule.LanguageId, "GLOBAL"))
            {
                if (entry.Id.ToString() == text)
                {
                    text = entry.Text;
                    break;
                }
            }
            // The unit follows after a space only when asked for and not empty.
            return v.WithUnit && obj != null && !string.IsNullOrEmpty(obj.Unit) ? text + " " + obj.Unit : text;
        }

        public override bool InvokeFunction(int functionId)
        {
            BaseFunction f = FindFunction(functionId);
            // An unknown Id gives false without executing anything.
            return f != null && f.Execute();
        }
        private BaseFunction FindFunction(int functionId)
        {
            foreach (BaseFunction f in m_Functions)
            {
                if (f.Id == functionId)
                {
                    return f;
                }
            }
            return null;
        }
        #endregion

        #region Commands and communication
        protected void AddCmd(BaseCmd cmd)
        {
            m_CmdList.Add(cmd);
        }
        public void AddCyclicDataReader(CyclicCmdReader reader)
        {
            m_CyclicReaders.Add(reader);
        }

        /// <summary>The connection is validated: items go online, readers start, the device is read.</summary>
        public virtual void OnCommunicationSet()
        {
            // IsOnline is set first because RunBlock sends nothing while offline, and items and
            // handlers should see the new state.
            IsOnline = true;
            foreach (DataItem item in m_DataItemList)
            {
                item.OnCommunicationSet();
            }
            EventHandler handler = OnlineChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
            foreach (CyclicCmdReader reader in m_CyclicReaders)
            {
                reader.Start();
            }
            RunBlock(enumBaseBlockType.Connect, m_CmdList.FindAll(IsUploadCmd), false);
        }
        public virtual void OnCommunicationReleased()
        {
            // Release runs in reverse: readers stop first, items are told next, and IsOnline drops
            // last.
            foreach (CyclicCmdReader reader in m_CyclicReaders)
            {
                reader.Stop();
            }
            foreach (DataItem item in m_DataItemList)
            {
                item.OnCommunicationReleased();
            }
            IsOnline = false;
            EventHandler handler = OnlineChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>Reads every command with upload into the online values.</summary>
        public void PerformUpload()
        {
            RunBlock(enumBaseBlockType.Upload, m_CmdList.FindAll(IsUploadCmd), false);
        }
        /// <summary>Writes every changed device parameter that has a download command.</summary>
        public void PerformDownload()
        {
            RunBlock(enumBaseBlockType.Download, m_CmdList.FindAll(IsChangedDownloadCmd), true);
        }
        private static bool IsUploadCmd(BaseCmd cmd)
        {
            // A static predicate so FindAll can take it directly.
            return cmd.Upload;
        }
        /// <summary>A download command with a value to be written.</summary>
        private bool IsChangedDownloadCmd(BaseCmd cmd)
        {
            if (!cmd.Download)
            {
                return false;
            }
            // One marked variable is enough; the whole command is then written, including its
            // unmarked variables.
            foreach (int id in cmd.VarIds)
            {
                DataItem item = GetDataItem(id);
                if (item != null && item.HasToBeWritten)
                {
                    return true;
                }
            }
            return false;
        }

        private void RunBlock(enumBaseBlockType type, IEnumerable<BaseCmd> cmds, bool write)
        {
            // Offline nothing is sent; marks stay set for a later download.
            if (!IsOnline)
            {
                return;
            }
            var queue = new TransactionQueue();
            string commref = DTMModule.CommModule.CommunicationReference;
            // The commands are listed once before locking, and each transaction is registered
            // before the block is requested, so no response can arrive for an unknown transaction.
            lock (m_BlockCmds)
            {
                foreach (BaseCmd cmd in cmds.ToList())
                {
                    BaseTransactionInfo info = write ? cmd.MakeDownloadTransaction(commref) : cmd.MakeUploadTransaction(commref);
                    m_BlockCmds[info] = Tuple.Create(cmd, type);
                    queue.Enqueue(info);
                }
            }
            // The block type's name labels the block; write blocks use the write transaction type,
            // all at normal priority.
            DTMModule.CommModule.TransactionBlockRequest(new BaseTransactionBlock(type, queue, this,
                write ? TRANSACTION_TYPE.TRANSACTION_WRITE : TRANSACTION_TYPE.TRANSACTION_READ, TRANSACTION_PRIORITY.PRIORITY_NORMAL,
                TBLOCK_ATTRIBUTES.TBLOCK_NONE, type.ToString(), type.ToString()));
        }

        public void OnTransactionResponse(BaseTransactionInfo TInfo)
        {
            Tuple<BaseCmd, enumBaseBlockType> entry;
            lock (m_BlockCmds)
            {
                // A transaction that is unknown or already answered is ignored; an answered one is
                // removed so it is handled once.
                if (!m_BlockCmds.TryGetValue(TInfo, out entry))
                {
                    return;
                }
                m_BlockCmds.Remove(TInfo);
            }
            BaseCmd cmd = entry.Item1;
            // HandleResponse runs only when there is neither a communication error nor error text,
            // and must itself accept the answer.
            if (TInfo.CommError == CommunicationError.COMMUNICATIONERROR_NONE && string.IsNullOrEmpty(TInfo.ErrorInfo) && cmd.HandleResponse(TInfo))
            {
                if (cmd.IsWrite(TInfo))
                {
                    // After a write, each variable of the command takes its DTM value as online
                    // value and loses its mark.
                    m_SuppressWrite = true;
                    foreach (int id in cmd.VarIds)
                    {
                        DataItem item = GetDataItem(id);
                        item.ValueObjectOnline = item.ValueObject;
                        item.SetToBeWrittenState(false);
                    }
                    m_SuppressWrite = false;
                }
                return;
            }
            // Any failure reports all variables of the command by language label, e.g. "Speed,
            // Mode", with the error text or else the communication error's name.
            List<string> names = new List<string>();
            foreach (int id in cmd.VarIds)
            {
                DataItem item = GetDataItem(id);
                if (item != null)
                {
                    names.Add(GetLangString(item.Name, item.Name));
                }
            }
            string name = string.Join(", ", names);
            ReportCmdError(entry.Item2, name, TInfo.ErrorInfo != "" ? TInfo.ErrorInfo : TInfo.CommError.ToString());
        }

        /// <summary>Reports a failed read or write of the variables named.</summary>
        protected abstract void ReportCmdError(enumBaseBlockType blocktype, string variables, string error);

        public void OnTransactionBlockStateChange(TransactionBlock TBlock, TBLOCK_STATE blockState)
        {
            var block = TBlock as BaseTransactionBlock;
            // Only finished Connect and Upload blocks lead to a comparison; write blocks do not.
            if (block != null && blockState == TBLOCK_STATE.TBLOCK_STATE_FINISHED &&
                (block.BlockType == enumBaseBlockType.Connect || block.BlockType == enumBaseBlockType.Upload))
            {
                bool equal = ValidateOnlineOfflineData();
                // The first BeforeOnline function opens as a modal dialog only after a Connect
                // with differences; an Upload with differences only updates the validation
                // variables and marks.
                BaseFunction check = m_Functions.Find(IsBeforeOnline);
                if (!equal && block.BlockType == enumBaseBlockType.Connect && check != null)
                {
                    OpenModalDialog(check.Id);
                }
            }
        }
        private static bool IsBeforeOnline(BaseFunction f)
        {
            return f.FunctionType == enumFunctionType.BeforeOnline;
        }
        #endregion
    }
}
