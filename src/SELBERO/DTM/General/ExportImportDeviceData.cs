using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SELBERO.DTM.BusinessObject;
using SELBERO.DTM.DataItems;

namespace SELBERO.DTM.General
{
    /// <summary>
    /// Saves variables to a CSV file (one "name;value" line each) and loads them back. Without a
    /// variable name, all device data is taken: the variables of commands, or, when
    /// OnlyExportVariablesWithAssociatedCmd is off, every persistent or device variable.
    /// </summary>
    public class ExportImportDeviceData
    {
        private readonly BaseBo m_Bo;
        /// <summary>The dialogs start in the user's documents (a folder that exists on every platform).</summary>
        private static readonly string CDEFAULTFOLDER = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

        public ExportImportDeviceData(BaseBo bo)
        {
            m_Bo = bo;
        }

        public bool OnlyExportVariablesWithAssociatedCmd { get; set; } = true;
        public string CSVSeparator { get; set; } = ";";

        private List<DataItem> Items(string variablename)
        {
            var ids = new HashSet<int>();
            foreach (BaseCmd cmd in m_Bo.CmdList)
            {
                if (cmd.Download)
                {
                    ids.UnionWith(cmd.VarIds);
                }
            }
            var items = new List<DataItem>();
            foreach (DataItem item in m_Bo.DataItemList)
            {
                if (!string.IsNullOrEmpty(variablename) ? item.Name == variablename :
                    OnlyExportVariablesWithAssociatedCmd ? ids.Contains(item.Id) : item.IsDeviceVariable || item.IsPersistent)
                {
                    items.Add(item);
                }
            }
            return items;
        }

        /// <summary>Asks for the file, then saves.</summary>
        public void ExportToFile(string variablename)
        {
            using (var dialog = new SaveFileDialog { Filter = "CSV (*.csv)|*.csv|*.*|*.*", DefaultExt = "csv", InitialDirectory = CDEFAULTFOLDER })
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    ExportToFile(dialog.FileName, enumExportType.Csv, variablename);
                }
            }
        }

        public void ExportToFile(string filename, enumExportType type, string variablename)
        {
            var lines = new List<string>();
            foreach (DataItem item in Items(variablename))
            {
                lines.Add(item.Name + CSVSeparator + item.ExportValueString);
            }
            File.WriteAllLines(filename, lines);
        }

        /// <summary>Asks for the file, then loads.</summary>
        public bool ImportFromFile(string variablename, string requiredvariable, string errormessage)
        {
            using (var dialog = new OpenFileDialog { Filter = "CSV (*.csv)|*.csv|*.*|*.*", InitialDirectory = CDEFAULTFOLDER })
            {
                return dialog.ShowDialog() == DialogResult.OK && ImportFromFile(dialog.FileName, variablename, requiredvariable, errormessage);
            }
        }

        /// <summary>
        /// Loads the values of the file (of variablename only, when given). A file without
        /// requiredvariable, or unreadable, changes nothing and reports errormessage.
        /// </summary>
        public bool ImportFromFile(string filename, string variablename, string requiredvariable, string errormessage)
        {
            var values = new Dictionary<string, string>();
            try
            {
                foreach (string line in File.ReadAllLines(filename))
                {
                    int sep = line.IndexOf(CSVSeparator);
                    if (sep > 0)
                    {
                        values[line.Substring(0, sep)] = line.Substring(sep + CSVSeparator.Length);
                    }
                }
            }
            catch (IOException)
            {
                values.Clear();
            }
            if (values.Count == 0 || (!string.IsNullOrEmpty(requiredvariable) && !values.ContainsKey(requiredvariable)))
            {
                m_Bo.ErrorMessage(string.IsNullOrEmpty(errormessage) ? "Invalid file: " + filename : errormessage);
                return false;
            }
            foreach (DataItem item in Items(variablename))
            {
                string value;
                if (values.TryGetValue(item.Name, out value))
                {
                    item.ExportValueString = value;
                }
            }
            return true;
        }
    }
}
