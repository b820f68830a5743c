/*
 * Provides three data items for the device. The serial number item is a string that reverts on
 * disconnect and accepts read-only values both online and offline. The two trend items act when
 * their UI value changes by opening a file dialog, and both reach the string items VarTrendData
 * and VarTrendDataLoad through the business object they were given. Saving writes VarTrendData out
 * unchanged. Opening reads the file, normalises line ends and scans for one parsable trend record.
 * Only if it finds one does it store the whole text in VarTrendDataLoad.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SELBERO.DTM.BusinessObject;
using SELBERO.DTM.DataItems;

namespace SELBERO.PF.MWC25M.Dtm.DataItems
{
    /// <summary>The device's serial number as read from it; "-/-" until read.</summary>
    class DataItemSerialNumber : DataItem<string>
    {
        public DataItemSerialNumber(BaseBo bo, Enum variable)
            : base(variable, "-/-", false)
        {
            // The online value is reset when the connection drops, so the default "-/-" can show
            // again until the next read.
            ResetOnlineValueOnDisconnect = true;
            ReadOnlyOnline = enumReadOnlyHandling.AllowReadOnlyValue;
            ReadOnlyOffline = enumReadOnlyHandling.AllowReadOnlyValue;
        }
    }

    /// <summary>Saves the trend records the Observe page put into the offline VarTrendData.</summary>
    class DataItemTrendSave : DataItem<int>
    {
        private DtmBo m_Bo;

        public DataItemTrendSave(Enum variable, DtmBo bo)
            : base(variable)
        {
            m_Bo = bo;
        }

        public override void OnUIItemChanged()
        {
            base.OnUIItemChanged();
            // The filter has two pairs: "*.trd" files and all files. DefaultExt appends ".trd"
            // when the user types a name without an extension.
            using (var dialog = new SaveFileDialog { Filter = "Trend (*.trd)|*.trd|*.*|*.*", DefaultExt = "trd" })
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    SaveToFile(dialog.FileName);
                }
            }
        }

        public void SaveToFile(string filename)
        {
            // Writes the string exactly as held, with no check that it contains trend records.
            // File errors propagate to the caller.
            File.WriteAllText(filename, m_Bo.GetDataItem<string>(VAR.VarTrendData).Value);
        }
    }

    /// <summary>
    /// Opens a trend file into VarTrendDataLoad, which the Observe page shows; a file without a
    /// single trend record changes nothing and is reported.
    /// </summary>
    class DataItemTrendOpen : DataItem<int>
    {
        private DtmBo m_Bo;

        public DataItemTrendOpen(Enum variable, DtmBo bo)
            : base(variable)
        {
            m_Bo = bo;
        }

        public override void OnUIItemChanged()
        {
            base.OnUIItemChanged();
            using (var dialog = new OpenFileDialog { Filter = "Trend (*.trd)|*.trd|*.*|*.*" })
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    OpenFile(dialog.FileName);
                }
            }
        }

        public bool OpenFile(string filename)
        {
            // Removing '\r' lets CRLF and LF files split alike on '\n'. The text stored later
            // keeps LF line ends only.
            string text = File.ReadAllText(filename).Replace("\r", "");
            DateTime time;
            float number;
            bool valid = false;
            // A valid record as the page reads it: the time stamp, distance, velocity and signal quality.
            foreach (string line in text.Split('\n'))
            {
                string[] v = line.Split('|');
                // A line needs at least four '|' fields; extra fields are allowed. With the
                // invariant culture, '/' and ':' in the format match literally. A line such as
                // "a|b" fails on the length check.
                valid = v.Length >= 4 && DateTime.TryParseExact(v[0], "yyyy/MM/dd HH:mm:ss.fff", CultureInfo.InvariantCulture, DateTimeStyles.None, out time);
                for (int n = 1; valid && n < 4; n++)
                {
                    // Fields 1 to 3 must parse as invariant floats, and thousands separators are
                    // allowed, so "1,234.5" reads as 1234.5.
                    valid = float.TryParse(v[n], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out number);
                }
                if (valid)
                {
                    // The first valid line ends the scan, so later lines are never checked and the
                    // file is kept whole.
                    break;
                }
            }
            if (!valid)
            {
                // An empty file splits into one empty line, which fails the length check and ends
                // here.
                m_Bo.ErrorMessage(m_Bo.GetLangStringMsg(VAR.MsgDataFileLoadErrorNoTrendInformation.ToString(), ""));
                return false;
            }
            // The whole normalised text is stored, not only the valid lines.
            m_Bo.GetDataItem<string>(VAR.VarTrendDataLoad).Value = text;
            return true;
        }
    }
}
