/*
 * Pairs a display text with a separate value string for list-style controls. ToString returns only
 * the text, so a control that shows the object displays ItemText while code reads ItemValue.
 */
using System.Runtime.InteropServices;
using SELBERO.DDExplorer;
using SELBERO.BaseUI.General;

namespace SELBERO.BaseUI.Classes
{
    [ComVisible(false)]
    public class ComboItem
    {
        private string m_ItemText = "";
        private string m_ItemValue = "";
        public ComboItem(string itemtext, string itemvalue)
        {
            m_ItemText = itemtext;
            m_ItemValue = itemvalue;
        }
        public override string ToString()
        {
            return m_ItemText;
        }
        public string ItemText
        {
            get {return m_ItemText;}
            set {m_ItemText = value;}
        }
            
        public string ItemValue
        {
            get { return m_ItemValue; }
        }
    

    }
}
