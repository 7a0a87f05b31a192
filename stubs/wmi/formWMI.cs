// Stand-in for the WMI viewer library (namespace WMI_Library), which on Windows reads the machine's
// hardware through WMI. This replacement reads the USB host controllers from Linux sysfs: the PCI
// devices whose class is 0x0c03xx, each named by its vendor and device id as "PCI\VEN_xxxx&DEV_xxxx".
// SIM_SYSFS points it at another sysfs root (default /sys).
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace WMI_Library
{
    public class formWMI : Form
    {
        private readonly ListView controllerList;     // a row a controller: name, PCI address

        public formWMI()
        {
            Text = "WMI: USB host controllers";
            ClientSize = new Size(420, 200);
            controllerList = new ListView();
            controllerList.Name = "controllerList";
            controllerList.Dock = DockStyle.Fill;
            controllerList.View = View.Details;
            controllerList.Columns.Add("Host controller", 260);
            controllerList.Columns.Add("PCI address", 140);
            Controls.Add(controllerList);
        }

        private static string PciDir
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("SIM_SYSFS");
                return Path.Combine(string.IsNullOrEmpty(root) ? "/sys" : root, "bus/pci/devices");
            }
        }

        /// <summary>Reads the controllers again; "" or the error text.</summary>
        public string RebuildAll()
        {
            controllerList.Items.Clear();
            try
            {
                string[] devices = Directory.GetDirectories(PciDir);
                Array.Sort(devices, StringComparer.Ordinal);
                foreach (string dev in devices)
                {
                    if (!Id(dev, "class").StartsWith("0c03"))
                        continue;
                    string[] row = { "PCI\\VEN_" + Id(dev, "vendor").ToUpperInvariant() + "&DEV_" + Id(dev, "device").ToUpperInvariant(), Path.GetFileName(dev) };
                    controllerList.Items.Add(new ListViewItem(row));
                }
            }
            catch (Exception ex)
            {
                return "Could not read the PCI devices in " + PciDir + ": " + ex.Message;
            }
            return "";
        }

        /// <summary>A sysfs id file's hex value without its 0x, lower case.</summary>
        private static string Id(string dev, string file)
        {
            string text = File.ReadAllText(Path.Combine(dev, file)).Trim().ToLowerInvariant();
            return text.StartsWith("0x") ? text.Substring(2) : text;
        }

        public bool HasHostController(string name)
        {
            foreach (ListViewItem row in controllerList.Items)
                if (string.Equals(row.Text, name.Trim(), StringComparison.OrdinalIgnoreCase))
                    return true;
            return false;
        }

        /// <summary>Adds WMI/HostControllers/HostController (Name, Address) under the element.</summary>
        public void ExportToXML(XmlDocument xDoc, XmlElement xElement)
        {
            XmlElement list = (XmlElement)xElement.AppendChild(xDoc.CreateElement("WMI")).AppendChild(xDoc.CreateElement("HostControllers"));
            foreach (ListViewItem row in controllerList.Items)
            {
                XmlElement controller = (XmlElement)list.AppendChild(xDoc.CreateElement("HostController"));
                controller.AppendChild(xDoc.CreateElement("Name")).InnerText = row.Text;
                controller.AppendChild(xDoc.CreateElement("Address")).InnerText = row.SubItems[1].Text;
            }
        }
    }
}
