using System.Runtime.InteropServices;
using System.Windows.Forms;
using SELBERO.BaseUI;
using SELBERO.BaseUI.Container;
using SELBERO.PF.MWC25M.Dtm;
using SELBERO.PF.MWC25M.UI.Display;

namespace SELBERO.PF.MWC25M.UI
{
    /// <summary>
    /// The connect data validation (function 500), which the DTM opens as a modal dialog when the
    /// DTM and device values differ after connecting. It shows the display
    /// DisplayConnectUpDownload.
    /// </summary>
    [ComVisible(true)]
    [Guid(DtmConsts.CGUI_CLASSID_CONNECTDATAVALIDATION)]
    [ProgId(DtmConsts.CGUI_PROGID_CONNECTDATAVALIDATION)]
    public class ctrlConnectDataValidation : FDTCWSDKGuiContainer
    {
        private readonly ctrlDisplayConnectUpDownload m_Display;

        public ctrlConnectDataValidation()
        {
            Name = "ctrlConnectDataValidation";
            m_Display = new ctrlDisplayConnectUpDownload { Dock = DockStyle.Fill };
            Controls.Add(m_Display);
        }

        protected override void OnInitialised()
        {
            base.OnInitialised();
            ((IBaseVariableManager)m_Display).InitializeControl(this);
            ((IBaseVariableManager2)m_Display).OnConnectionStatusChange(Connected);
            ((IBaseVariableManager2)m_Display).OnLanguageIdChange(CurrentLanguageId);
        }

        protected override void OnConnectionStatusChange(bool connected)
        {
            base.OnConnectionStatusChange(connected);
            ((IBaseVariableManager2)m_Display).OnConnectionStatusChange(connected);
        }
    }
}
