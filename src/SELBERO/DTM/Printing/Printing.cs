using System.Collections.Generic;
using CWBaseDefinitions;
using CWGenericBase;

namespace SELBERO.DTM.Printing
{
    /// <summary>A node of the print tree, named by its language key.</summary>
    public abstract class PrintNode
    {
        protected PrintNode(CWTracer tracer, string name)
        {
            Name = name;
        }
        public string Name { get; private set; }
    }

    /// <summary>A section of the printed document.</summary>
    public class PrintMenu : PrintNode
    {
        private readonly List<PrintNode> m_SubNodes = new List<PrintNode>();
        public PrintMenu(CWTracer tracer, string name) : base(tracer, name)
        {
        }
        public IList<PrintNode> SubNodes { get { return m_SubNodes; } }
        public void AddSubNode(PrintNode node)
        {
            m_SubNodes.Add(node);
        }
    }

    public class PrintRootMenu : PrintMenu
    {
        public PrintRootMenu(CWTracer tracer, string name) : base(tracer, name)
        {
        }
    }

    /// <summary>
    /// A printed variable: its value from Dataset (the DTM's offline values unless given), with its
    /// unit when withunit is set; label overrides the language label when not empty.
    /// </summary>
    public class PrintVariable : PrintNode
    {
        public PrintVariable(CWTracer tracer, string name, DATASET dataset, string label, bool withunit, object tag)
            : base(tracer, name)
        {
            Dataset = dataset;
            Label = label;
            WithUnit = withunit;
        }
        public PrintVariable(CWTracer tracer, string name, string label, bool withunit, object tag, string unused)
            : this(tracer, name, DATASET.OFFLINE, label, withunit, tag)
        {
        }
        public DATASET Dataset { get; private set; }
        public string Label { get; private set; }
        public bool WithUnit { get; private set; }
    }
}
