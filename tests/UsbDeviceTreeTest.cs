/*
 * Hosts FbUsbTree on a Form over a simulated bus of a GPS master hub with a Legato and a DAQ, and
 * follows its node events as the bus list is rewritten. All three devices are added, one is
 * removed, and it is then re-added with an index no other device holds. The same test checks next
 * and previous module navigation. A second test checks that the message window keeps its list and
 * only hides on Close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Com.Ixtabex;
using Modules;
using Xunit;

namespace Tests
{
    /// <summary>The USB tree control as MainForm hosts it, on the simulated bus.</summary>
    public class UsbDeviceTreeTest
    {
        [Fact]
        public void TreeShowsTheBusAndFollowsPlugging()
        {
            string[] all = { "MH0007GS FB11 - 1", "LG0007 FB12 MH0007GS 2", "DQ0007 FB13 MH0007GS 3" };
            using (DeviceList list = new DeviceList(all))
            using (Form host = new Form())
            {
                List<string> added = new List<string>(), deleted = new List<string>();
                FbUsbTree tree = new FbUsbTree();
                // Events may arrive in any order, so each is recorded as serial plus four-digit
                // hex product id and the list is sorted before comparing.
                tree.FiberbyteNodeAdded += (s, dev) => added.Add(dev.SerialNum() + "/" + dev.Pid().ToString("X4"));
                tree.FiberbyteNodeDeleted += (s, dev) => deleted.Add(dev.SerialNum());
                host.Controls.Add(tree);
                host.Show();
                // Init gets a message delegate that drops every message; the three additions are
                // then awaited with DeviceList.Pump.
                tree.Init(new MessageForm.MessageDelegate((s, m) => { }));

                Assert.True(DeviceList.Pump(() => added.Count == 3, 20), "added: " + string.Join(",", added));
                Assert.Equal(new[] { "DQ0007/FB13", "LG0007/FB12", "MH0007GS/FB11" }, added.OrderBy(a => a));
                // root hub -> master hub -> the modules on its ports
                TreeNode root = tree.Controls.OfType<TreeView>().Single().Nodes.Cast<TreeNode>().Single();
                TreeNode hub = root.Nodes.Cast<TreeNode>().Single();
                Assert.Equal("Master Hub", hub.Text);
                Assert.Equal(new[] { "DAQ-2500X GII", "Legato" }, hub.Nodes.Cast<TreeNode>().Select(n => n.Text).OrderBy(t => t));

                // the two-module view takes the next or previous module in tree order
                FbUsbTree.IUsbDev lg = Enumerable.Range(0, tree.FbUsbDevCount).Select(tree.FbUsbDev).Single(d => d.SerialNum() == "LG0007");
                FbUsbTree.IUsbDev dq = Enumerable.Range(0, tree.FbUsbDevCount).Select(tree.FbUsbDev).Single(d => d.SerialNum() == "DQ0007");
                lg.SetRefObject(new module_base());
                dq.SetRefObject(new module_base());
                // first is whichever module holds the lower Index, so the assertions hold whatever
                // numbers the tree hands out; next of the last and previous of the first are both
                // null, with no wrap-around.
                FbUsbTree.IUsbDev first = lg.Index() < dq.Index() ? lg : dq, second = first == lg ? dq : lg;
                Assert.Same(second, tree.NextFiberByteDevice(first));
                Assert.Same(first, tree.PrevFiberByteDevice(second));
                Assert.Null(tree.NextFiberByteDevice(second));
                Assert.Null(tree.PrevFiberByteDevice(first));

                // Rewriting the list without the third entry unplugs the DAQ; added is cleared
                // before plugging it back, so the earlier DQ0007 entry cannot satisfy the wait.
                list.Write(all[0], all[1]);
                Assert.True(DeviceList.Pump(() => deleted.Contains("DQ0007"), 20), "no NodeDeleted");
                added.Clear();
                list.Write(all);
                Assert.True(DeviceList.Pump(() => added.Contains("DQ0007/FB13"), 20), "no NodeAdded after plugging back");
                // and it takes a number that no other module holds
                int[] numbers = Enumerable.Range(0, tree.FbUsbDevCount).Select(tree.FbUsbDev).Select(d => d.Index()).ToArray();
                // A distinct count equal to the array length means no two devices share an Index.
                Assert.Equal(numbers.Length, numbers.Distinct().Count());
            }
        }

        [Fact]
        public void MessagesWindowListsItsMessagesAndHidesOnClose()
        {
            using (MessageForm messages = new MessageForm())
            {
                messages.AddMessage("first");
                messages.AddMessage("second");
                Assert.Equal(new object[] { "first", "second" }, messages.ListMessages.Items.Cast<object>());
                Assert.Equal(2, messages.MessageCount);
                messages.Show();
                // After Close the form is neither disposed nor visible, so closing hides it rather
                // than ending it.
                messages.Close();
                Assert.False(messages.IsDisposed);
                Assert.False(messages.Visible);
            }
        }
    }
}
