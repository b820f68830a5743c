/*
 * Constants that identify the DTM and its user interfaces. They cover the COM class and program
 * IDs, the function IDs with the program and class IDs of their controls, the display colors, and
 * device information strings.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using CWBaseDefinitions;
using System.Drawing.Imaging;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.InteropServices;
using Jigfdt.Fdt100;
using SELBERO.DTM.General;
using SELBERO.DTM.BusinessObject;
using CWGenericBase;

namespace SELBERO.PF.MWC25M.Dtm
{
    [ComVisible(false)]
    class DtmConsts
    {
        /// <summary>
        /// DtmMain uses this as its COM Guid and for registration. CPROGID prefixes DtmMain's
        /// ProgId, which gives "PFMWC25MJ1939Dtm.DtmMain".
        /// </summary>
        public const string CCLASSID = "E4EA0663-0B83-4458-B333-E8C67C9C2531";
        public const string CPROGID = "PFMWC25MJ1939Dtm";

        public static readonly string CDEV_ICON = "PF.ICO";
        public static readonly DateTime CDEV_DATE = new DateTime(2024, 09, 01);

        public const int CFUNCID_CONFIGURATION                    = 100;
 
        public const string CGUI_PROGID_CONFIGURATION = "PFMWC25MJ1939Dtm.ConfigurationControl";
        public const string CGUI_CLASSID_CONFIGURATION = "2EE3EF14-1A76-4857-A548-FB188DFAD52E";

        public const int CFUNCID_HELP = 190;

        /// <summary>
        /// DataItemLogSettings passes this ID to OpenModalDialog to open the log settings control.
        /// </summary>
        public const int CFUNCID_LOGSETTINGS = 400;
        public const string CGUI_PROGID_LOGSETTINGS = "PFMWC25MJ1939Dtm.LogSettingsControl";
        public const string CGUI_CLASSID_LOGSETTINGS = "991BF8CE-D53D-4F2A-83A2-F0FCB6B67908";

        public static readonly Color CCOLOR_DEFBACKCOLOR        = Color.FromArgb(255, 255, 255);
        /// <summary>
        /// RGB 70, 167, 150. The default back color above is white.
        /// </summary>
        public static readonly Color CCOLOR_PFCOLOR             = Color.FromArgb(70, 167, 150);
        public const int CFUNCID_CONNECTDATAVALIDATION          = 500;
        public const string CGUI_PROGID_CONNECTDATAVALIDATION = "PFMWC25MJ1939Dtm.ConnectDataValidation";
        public const string CGUI_CLASSID_CONNECTDATAVALIDATION = "52889FA6-A0FD-4403-8F13-EF23D5900E12";
        public const string CDEV_MODULE = "MWC25M-L2M-B16-V15";
        public const string CREGBASE = "SOFTWARE\\SELBERO\\DORDEVEL+QUADALIO\\DTMS\\PFMWC25MJ1939Dtm";
        public const string CDEV_DTMVERSION = "0.1.0";
        public const string CDEV_VERSION = "0.1.0.3";
        public const string CDEV_COMPANY = "Dordevel+Quadalio";
        public const string CDEV_COPYRIGHT = "© 2024 Dordevel+Quadalio";
    }
}
