/*
 * Shows each module's function values, taken from Legato data blocks, in a tree with checkboxes.
 * NewData runs on the acquisition thread and stores the newest block per serial under a lock.
 * TimerTick runs on the UI thread and rewrites each module's child nodes from those blocks.
 * UpdateTree rebuilds the top-level nodes, tagging each with its serial. untickedSerials keeps
 * tick state across rebuilds and through project XML, and SetIgnoreUpdates(true) makes UpdateTree
 * leave the tree alone.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Modules;
using LegatoBlock = Modules.Legato.module_legato.LegatoDataBlock_1_1;

namespace Com.Ixtabex
{
    /// <summary>
    /// The main function window: under each module of the device tree, the functions its latest
    /// data block computes (a Legato's input functions), with their values. A module ticked off
    /// shows none. The acquisition thread hands in the blocks; the timer shows them.
    /// </summary>
    public class MainFunctionForm : Form
    {
        private MessageForm.MessageDelegate messDelegate;
        /// <summary>
        /// Keyed by SerialString, so a later block for a module replaces the earlier one; it is
        /// shared between threads, so every access locks it.
        /// </summary>
        private readonly Dictionary<string, LegatoBlock> latestBlocks = new Dictionary<string, LegatoBlock>();
        /// <summary>
        /// Only modules ticked off are recorded, so a module not listed here comes up ticked.
        /// </summary>
        private readonly List<string> untickedSerials = new List<string>();
        private bool ignoreUpdates;
        private TreeView functionTree;

        public MainFunctionForm(MessageForm.MessageDelegate newMessDelegate)
        {
            messDelegate = newMessDelegate;
            InitializeComponent();
        }

        /// <summary>Keeps a module's latest block; called on the acquisition thread.</summary>
        public bool NewData(object theData)
        {
            LegatoBlock block = theData as LegatoBlock;
            // A block of another type, or one without functions, is refused with false and leaves
            // the stored block in place.
            if (block == null || block.functions == null) return false;
            lock (latestBlocks) { latestBlocks[block.SerialString] = block; }
            return true;
        }

        /// <summary>Shows the latest functions under each ticked module.</summary>
        public void TimerTick()
        {
            try
            {
                foreach (TreeNode moduleNode in functionTree.Nodes)
                {
                    LegatoBlock block = null;
                    // Tag holds the serial set in UpdateTree; a module without a block yet gets
                    // null.
                    lock (latestBlocks) { latestBlocks.TryGetValue((string)moduleNode.Tag, out block); }
                    List<string> lines = new List<string>();
                    // An unticked module or one with no block yields no lines, so the loop below
                    // removes all its children.
                    if (moduleNode.Checked && block != null)
                    {
                        foreach (LegatoBlock.InputFuncStruct_1_1 func in block.functions)
                            lines.Add(func.userName + " " + func.caption + ": " + func.dispString + " " + func.dispUnits);
                    }
                    // Existing children are reused, and text is rewritten only where it changed;
                    // extras are trimmed afterwards. For example, 5 children and 3 lines update
                    // the first 3 and remove the last 2.
                    for (int i = 0; i < lines.Count; i++)
                    {
                        if (i < moduleNode.Nodes.Count)
                        {
                            if (moduleNode.Nodes[i].Text != lines[i]) moduleNode.Nodes[i].Text = lines[i];
                        }
                        else moduleNode.Nodes.Add(lines[i]);
                    }
                    while (moduleNode.Nodes.Count > lines.Count) moduleNode.Nodes.RemoveAt(lines.Count);
                    // Expands only when there is something to show, so empty modules stay
                    // collapsed.
                    if (lines.Count > 0 && !moduleNode.IsExpanded) moduleNode.Expand();
                }
            }
            catch (Exception e)
            {
                if (messDelegate != null) messDelegate(this, "MainFunction:-" + e.ToString());
            }
        }

        /// <summary>One node a module of the tree, ticked unless the project unticked it.</summary>
        public void UpdateTree(Modules.FbUsbTree theTree)
        {
            if (ignoreUpdates) return;
            functionTree.BeginUpdate();
            // This also drops every function node; the next TimerTick rebuilds them from
            // latestBlocks.
            functionTree.Nodes.Clear();
            for (int i = 0; i < theTree.FbUsbDevCount; i++)
            {
                // Tree entries whose object is not a module_base get no node.
                module_base module = theTree.FbUsbDev(i).RefObject() as module_base;
                if (module == null) continue;
                TreeNode node = functionTree.Nodes.Add(module.UserName + " (" + module.ShortTypeDescriptor + ")");
                node.Tag = module.SerialString;
                // Where this changes the tick, AfterCheck runs; it leaves untickedSerials as it
                // was and calls TimerTick.
                node.Checked = !untickedSerials.Contains(module.SerialString);
            }
            functionTree.EndUpdate();
        }

        /// <summary>Forgets the values of the last run.</summary>
        public void PrepareToRun()
        {
            // Clearing the blocks and child nodes keeps values from the previous run off screen
            // until new blocks arrive.
            lock (latestBlocks) { latestBlocks.Clear(); }
            foreach (TreeNode moduleNode in functionTree.Nodes) moduleNode.Nodes.Clear();
        }

        public void SetIgnoreUpdates(bool theIgnore)
        {
            ignoreUpdates = theIgnore;
        }

        private void functionTree_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Function nodes also have checkboxes but carry no serial Tag.
            if (e.Node.Parent != null) return;      // only a module's tick counts
            string serial = (string)e.Node.Tag;
            // Removing before the conditional add keeps at most one entry per serial.
            untickedSerials.Remove(serial);
            if (!e.Node.Checked) untickedSerials.Add(serial);
            // Refreshes at once, so ticking a module off clears its functions without waiting for
            // the timer.
            TimerTick();
        }

        /// <summary>Keeps the modules ticked off, by serial.</summary>
        public bool SaveToXML(XmlDocument xDoc, XmlElement xRootElement)
        {
            // Only unticked modules are written, each as Module with SerialNum and Enabled
            // "False"; ticked ones are implied by their absence.
            foreach (string serial in untickedSerials)
            {
                XmlElement moduleElement = (XmlElement)xRootElement.AppendChild(xDoc.CreateElement("Module"));
                moduleElement.AppendChild(xDoc.CreateElement("SerialNum")).InnerText = serial;
                moduleElement.AppendChild(xDoc.CreateElement("Enabled")).InnerText = false.ToString();
            }
            return true;
        }

        public bool LoadFromXML(XmlDocument xDoc, XmlElement xRootElement)
        {
            untickedSerials.Clear();
            // false.ToString() gives "False", which this XPath matches; any other Enabled value
            // counts as ticked.
            foreach (XmlNode moduleElement in xRootElement.SelectNodes("Module[Enabled='False']"))
            {
                XmlNode serial = moduleElement.SelectSingleNode("SerialNum");
                if (serial != null) untickedSerials.Add(serial.InnerText);
            }
            foreach (TreeNode moduleNode in functionTree.Nodes)
                moduleNode.Checked = !untickedSerials.Contains((string)moduleNode.Tag);
            return true;
        }

        private void InitializeComponent()
        {
            this.functionTree = new TreeView();
            this.SuspendLayout();
            //
            // functionTree
            //
            this.functionTree.CheckBoxes = true;
            this.functionTree.Dock = DockStyle.Fill;
            this.functionTree.Name = "functionTree";
            this.functionTree.AfterCheck += new TreeViewEventHandler(this.functionTree_AfterCheck);
            //
            // MainFunctionForm
            //
            this.ClientSize = new Size(420, 320);
            this.Controls.Add(this.functionTree);
            this.Name = "MainFunctionForm";
            this.Text = "Control Center Functions";
            this.ResumeLayout(false);
        }
    }
}
