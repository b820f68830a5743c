/*
 * The constructor reads Language.xml once into two dictionaries keyed by each element's Name
 * attribute, and every lookup afterwards reads only those dictionaries. A missing file leaves both
 * dictionaries empty, so every label lookup returns its default.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace SELBERO.Language
{
    /// <summary>
    /// One entry of a value list: a numeric value and the text shown for it.
    /// </summary>
    public class DianavLocEnumItem
    {
        public DianavLocEnumItem(int id, string text)
        {
            Id = id;
            Text = text;
        }
        public int Id { get; private set; }
        public string Text { get; private set; }
    }

    /// <summary>
    /// The DTM's language data (Language.xml): Label elements give the text of a name, ValueList
    /// elements the texts of a variable's values. One language; a missing file gives no texts.
    /// </summary>
    public class DianavLoc
    {
        private readonly Dictionary<string, string> m_Labels = new Dictionary<string, string>();
        private readonly Dictionary<string, List<DianavLocEnumItem>> m_ValueLists = new Dictionary<string, List<DianavLocEnumItem>>();

        public DianavLoc(string filename)
        {
            if (!File.Exists(filename))
            {
                return;
            }
            // With no resolver, references to external resources such as a DTD are not fetched.
            var doc = new XmlDocument { XmlResolver = null };
            doc.Load(filename);
            foreach (XmlElement e in doc.SelectNodes("/Language/Label"))
            {
                // If two labels share a Name, the later one wins, and an element without a Name is
                // stored under "".
                m_Labels[e.GetAttribute("Name")] = e.InnerText;
            }
            foreach (XmlElement e in doc.SelectNodes("/Language/ValueList"))
            {
                var items = new List<DianavLocEnumItem>();
                foreach (XmlElement i in e.SelectNodes("Item"))
                {
                    // int.Parse throws on a missing or non-integer Id, so that file fails to load.
                    items.Add(new DianavLocEnumItem(int.Parse(i.GetAttribute("Id")), i.InnerText));
                }
                m_ValueLists[e.GetAttribute("Name")] = items;
            }
        }

        public string GetLabel(string name, int langid, string defaultlabel, string scope)
        {
            string text;
            return m_Labels.TryGetValue(name ?? "", out text) ? text : defaultlabel;
        }

        public List<DianavLocEnumItem> GetEnumItems(string name, int langid, string scope)
        {
            List<DianavLocEnumItem> items;
            // Gives a new list, so a caller that changes it doesn't change the stored one; an
            // unknown name gives an empty list, not null.
            return m_ValueLists.TryGetValue(name ?? "", out items) ? new List<DianavLocEnumItem>(items) : new List<DianavLocEnumItem>();
        }
    }
}
