// Example program of the USB tree helper (UsbTree.USB_Utils): lists the USB hubs and devices, links
// them into trees, keeps the trees that hold a device of the maker (vid 0x0ED5), moves each Master Hub
// into its hub's place and prints the result. With --watch it prints the tree again after each
// plug or unplug, until Ctrl+C.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using UsbTree;

namespace UsbTreeExample
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            USB_Utils usb = new USB_Utils();
            PrintTree(usb);
            if (Array.IndexOf(args, "--watch") < 0)
                return 0;

            // The library's debounce timer and the USB callbacks run on this thread's message loop.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            usb.EnableEvents(sender => PrintTree(usb));
            Console.WriteLine("Watching for USB changes, Ctrl+C to quit.");
            Application.Run();
            return 0;
        }

        private static void PrintTree(USB_Utils usb)
        {
            List<USB_Utils.UsbDevice> trees = usb.TreeFromList(usb.ListUsbDevices());
            usb.RemoveNonFiberbyte(trees);
            usb.ShiftMasterHubs(trees);
            Console.WriteLine("USB tree, {0} root(s) holding a device of the maker:", trees.Count);
            foreach (USB_Utils.UsbDevice root in trees)
            {
                Print(root, 1);
            }
            Console.WriteLine();
        }

        private static void Print(USB_Utils.UsbDevice dev, int depth)
        {
            string ids = dev.vid < 0
                ? "root"
                : string.Format("vid {0:X4} pid {1:X4} serial {2}", dev.vid, dev.pid, string.IsNullOrEmpty(dev.serialNum) ? "-" : dev.serialNum);
            Console.WriteLine("{0}{1}  ({2})", new string(' ', 2 * depth), ids, dev.desc);
            foreach (USB_Utils.UsbDevice child in dev.children)
            {
                if (child != null)
                    Print(child, depth + 1);
            }
        }
    }
}
