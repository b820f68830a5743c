using System;
using SELBERO.DTM.BusinessObject;

namespace SELBERO.DTM.Functions
{
    public enum enumUIStandardType
    {
        /// <summary>The DTM's main user interface, named after the device.</summary>
        DisplayName
    }

    public enum enumFunctionType
    {
        Standard,
        /// <summary>Runs when going online, before the DTM counts as online.</summary>
        BeforeOnline
    }

    /// <summary>A function the frame lists: a user interface (ProgId) or an action.</summary>
    public abstract class BaseFunction
    {
        protected BaseFunction(int id, string progid)
        {
            Id = id;
            ProgId = progid ?? "";
        }
        public int Id { get; private set; }
        public string ProgId { get; private set; }
        public bool IsVisible { get; set; } = true;
        public enumFunctionType FunctionType { get; set; } = enumFunctionType.Standard;

        public abstract string GetLabel(BaseBo bo);
        /// <summary>Runs an action function; a user interface function is opened by the frame instead.</summary>
        public virtual bool Execute()
        {
            return false;
        }
    }

    public class UIStandardFunction : BaseFunction
    {
        public UIStandardFunction(int id, string progid, enumUIStandardType type) : base(id, progid)
        {
        }
        /// <summary>The root of the print tree that printing this function uses.</summary>
        public Enum PrintVariable { get; set; }
        public override string GetLabel(BaseBo bo)
        {
            return bo.DTMModule.DtmDeviceName;
        }
    }

    public class UIUserFunction : BaseFunction
    {
        private readonly Enum m_LabelVar;
        public UIUserFunction(int id, string progid, Enum labelvar) : base(id, progid)
        {
            m_LabelVar = labelvar;
        }
        public override string GetLabel(BaseBo bo)
        {
            return bo.GetLangString(m_LabelVar.ToString(), m_LabelVar.ToString());
        }
    }

    /// <summary>Opens the help file that the help file variable names.</summary>
    public class ActionShowHelp : BaseFunction
    {
        private readonly BaseBo m_Bo;
        private readonly Enum m_LabelVar;
        private readonly Enum m_HelpFileVar;
        public ActionShowHelp(int id, BaseBo bo, Enum labelvar, Enum helpfilevar) : base(id, "")
        {
            m_Bo = bo;
            m_LabelVar = labelvar;
            m_HelpFileVar = helpfilevar;
        }
        public override string GetLabel(BaseBo bo)
        {
            return bo.GetLangString(m_LabelVar.ToString(), m_LabelVar.ToString());
        }
        public override bool Execute()
        {
            System.Windows.Forms.Help.ShowHelp(null, m_Bo.GetDataItem(m_HelpFileVar).ValueString);
            return true;
        }
    }
}
