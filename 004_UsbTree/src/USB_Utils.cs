using System;
using System.Collections.Generic;
using System.Windows.Forms;

using fiberbyte_com.usb;
using System.Runtime.CompilerServices;

namespace UsbTree
{
  /// <summary>
  /// Wraps the fiberbyte_com.usb system object. It lists hubs and devices, links them into trees by
  /// driver key, and merges bursts of plug and unplug events into one callback.
  /// </summary>
  public class USB_Utils:IEvent
  {
    private const int VID_Fiberbyte = 0xED5;
    private const int PID_MasterHub  = 0xFB11;

    private ISystem usbSystem;
    private IMonitor usbMonitor;

    private Timer updateTimer;

    public delegate void UsbEventDelegate(Object sender);
    UsbEventDelegate eventDelegate;



    public USB_Utils()
    {
      usbSystem = new SystemClass();   
    }

    ~USB_Utils()
    {
      if (updateTimer != null)
      {
        updateTimer.Stop();
      }
    }


    /// <summary>
    /// return a list of USB device and USB hub present
    /// </summary>
    /// <returns></returns>
    public  List<UsbDevice> ListUsbDevices()
    {
      List<UsbDevice> devices = new List<UsbDevice>();
      AddUsbDev(devices, usbSystem.Device, BaseUsbType.Device);
      AddUsbDev(devices, usbSystem.Hub, BaseUsbType.Hub);
      return devices;
    }

    private bool AddUsbDev(List<UsbDevice> devices, Guid guid, BaseUsbType theType)
    {
      ISet set = this.usbSystem.GetSet(guid);
      UInt32 index = 0;

      // Enumeration ends at the first index that returns null. Devices are added in enumeration
      // order.
      while (true)
      {
        IDevice dev = set.EnumDevices(index);
        if (dev == null)
          break;

        UsbDevice usb = new UsbDevice();
        usb.driver = dev.Driver;
        usb.desc = dev.DeviceDesc;
        usb.usbType = theType;
        IInterface iface = dev.EnumInterfaces(guid, 0);
        usb.path = iface.Path;

        // CreateHub or the descriptor query throws for anything that is not a hub. The catch
        // leaves ports null, and the tree code reads that as a leaf.
        try
        {
          IHub hub = usbSystem.CreateHub(dev);

          int nbPorts = hub.GetNodeInformation().Hub.HubDescriptor.bNumberOfPorts;
          usb.ports = new Port[nbPorts];
          // Hub ports are numbered from 1, so port i goes in slot i-1. Slots for ports with
          // nothing connected stay null, so the array length always matches the hub's port count.
          for (UInt32 i = 1; i <= nbPorts; i++)
          {
            IPort port = hub.GetPort(i);
            NodeConnectionInformation connectionInformation = port.GetNodeConnectionInformation();
            if (connectionInformation.ConnectionStatus == ConnectionStatus.DeviceConnected)
            {
              usb.ports[i - 1] = new Port(port, connectionInformation);
            }
          }
        }
        catch (System.Exception ex)
        {
          //"The device is not a hub
        }
        devices.Add(usb);
        index++;
      }
      return true;
    }

    /// <summary>
    /// generate a tree out of the list of device
    /// </summary>
    /// <param name="theList"></param>
    /// <returns></returns>
    public List<UsbDevice> TreeFromList(List<UsbDevice> theList)
    {
      List<UsbDevice> theTreeList = new List<UsbDevice>();

      //identify the root node of the tree
      for (int i = 0; i < theList.Count; i++)
      {
        // A device is a root only if its driver key appears on no port of any listed device. For
        // example, a host controller's root hub is never on a port, so it is a root.
        bool isRoot = true;
        for (int j = 0; j < theList.Count; j++)
        {
          { 
            if(theList[j].ports != null)
            {
              for (int k = 0; k < theList[j].ports.Length; k++)
              {
                if (theList[j].ports[k] != null)
                {
                  if (theList[j].ports[k].driver == theList[i].driver)
                  {
                    isRoot = false;
                  }
                }
              }
            }
          }
        }
        if (isRoot)
        {
          // Roots never get vid, pid or a serial number, because those values come from the
          // parent's port. They keep vid -1 and so never match the vendor test themselves.
          theList[i].parent = null;
          theList[i].children = new List<UsbDevice>();
          theTreeList.Add(theList[i]);
        }
      }


      for (int i = 0; i < theTreeList.Count; i++)
      {
        AddChildDevice(theTreeList[i], theList);
      }

      return theTreeList;
    }

    /// <summary>
    /// add child device having parentDevice as parent
    /// </summary>
    /// <param name="parentDevice"></param>
    /// <param name="devices"></param>
    private void AddChildDevice(UsbDevice parentDevice, List<UsbDevice> devices)
    {
      if (parentDevice.ports == null)
      {
        return;
      }
      for (int i = 0; i < parentDevice.ports.Length; i++)
      {
        if (parentDevice.ports[i] != null)
        {
          // Each port adds exactly one entry to children, null when the port is empty or no listed
          // device has its driver key. This keeps children[i] lined up with ports[i].
          bool childFound = false;
          for (int j = 0; j < devices.Count; j++)
          {
            if (parentDevice.ports[i].driver == devices[j].driver)
            {
              childFound = true;
              devices[j].vid = parentDevice.ports[i].vid;
              devices[j].pid = parentDevice.ports[i].pid;
              devices[j].connSpeed = parentDevice.ports[i].connSpeed;
              // descriptorList always holds at least one entry, because Port falls back to a
              // single language 0. Index 0 is therefore present.
              devices[j].serialNum = parentDevice.ports[i].descriptorList[0].serialNumber;
              devices[j].parent = parentDevice;
              devices[j].children = new List<UsbDevice>();
              parentDevice.children.Add(devices[j]);
              // This recurses depth first. A device reached from two ports would be attached
              // twice, each time with a fresh children list.
              AddChildDevice(devices[j], devices);
              break;
            }
          }
          if (!childFound)
          {
            parentDevice.children.Add(null);
          }
        }
        else
        {
          parentDevice.children.Add(null);
        }
      }
    }

    /// <summary>
    /// Remove device trees that do not contain the target vendor from a USB tree list
    /// </summary>
    /// <param name="theTreeList"></param>
    /// <returns></returns>
    public List<UsbDevice> RemoveNonFiberbyte(List<UsbDevice> theTreeList)
    {
      for (int i = 0; i < theTreeList.Count; )
      { 
        bool targetPresence = false;
        // ContainsFiberbyte only ever sets the flag to true, so it must start false for each tree.
        ContainsFiberbyte(theTreeList[i], ref targetPresence);
        if (! targetPresence)
        {//the tree does not contain the target vendor id
          // RemoveAt shifts the later trees down, so i only moves on when the tree is kept. The
          // list passed in is changed in place and also returned.
          theTreeList.RemoveAt(i);
        }
        else
        {
          i++;
        }
      }
      return theTreeList;
    }

    /// <summary>
    /// tests if a USB tree contains the fixed value for vendor ID, sets isPresent to true 
    /// </summary>
    /// <param name="targetDev"></param>
    /// <param name="isPresent"></param>
    /// <returns></returns>
    private bool ContainsFiberbyte(UsbDevice targetDev, ref bool isPresent)
    {
      if (targetDev == null)
      {
        return true;
      }

      if (targetDev.vid == VID_Fiberbyte)
      {
        isPresent = true;
      }
      for (int i = 0; i < targetDev.children.Count; i++)
      {
        ContainsFiberbyte(targetDev.children[i], ref isPresent);
      }

      // This always returns true. The result is carried in isPresent.
      return true;
    }

    /// <summary>
    /// Shift an eventual master hub to make it appear between the computer and the analyzer it is connected to.
    /// effect is that it is easier to read the tree topology when a hub creates an additional connection step
    /// </summary>
    /// <param name="theTreeList"></param>
    /// <returns></returns>
    public List<UsbDevice> ShiftMasterHubs(List<UsbDevice> theTreeList)
    {
      for (int i = 0; i < theTreeList.Count; i++)
      {
        UsbDevice dev = theTreeList[i];
        // ref lets a master hub replace the root itself, so the changed node is written back into
        // the list.
        ShiftMasterHub(ref dev);
        theTreeList[i] = dev;
      }
      return theTreeList;
    }

    /// <summary>
    /// Shift an eventual master hub to make it appear between the computer and the analyzer it is connected to.
    /// </summary>
    /// <param name="targetDev"></param>
    private void ShiftMasterHub(ref UsbDevice targetDev)
    {
      if (targetDev == null)
      {
        return;
      }

      //look if one child is a master hub, if found merge the two nodes
      for (int i = 0; i < targetDev.children.Count; i++)
      {
        UsbDevice child = targetDev.children[i];
        // Only the first master hub among the children is merged. The break ends the search at
        // that level.
        if (child != null && child.pid == PID_MasterHub )
        {
          if (targetDev.ports.Length > 0)
          {
            // The hub takes the parent's ports minus the last one. For example, a parent with 4
            // ports gives the hub ports 0 to 2, and its other 3 children move under the hub.
            child.ports = new Port[targetDev.ports.Length - 1];
            for (int j = 0; j < child.ports.Length; j++)
            {
              child.ports[j] = targetDev.ports[j];
            }
          }
          else
          {
            child.ports = null;
          }
          child.children.Clear();
          for (int j = 0; j < targetDev.children.Count; j++)
          {
            if (j != i)
            {
              if (targetDev.children[j] != null)
              {
                targetDev.children[j].parent = child;
              }
              child.children.Add(targetDev.children[j]);
            }
          }
          // The hub takes the parent's place under the grandparent. The old parent node drops out
          // of the tree.
          child.parent = targetDev.parent;
          targetDev = child;
          break;
        }
      }

      //move down one step and shift child master hub if needed
      for (int i = 0; i < targetDev.children.Count; i++)
      {
        UsbDevice dev = targetDev.children[i];
        ShiftMasterHub(ref dev);
        targetDev.children[i] = dev;
      }

      return;
    }


    /// <summary>
    /// Enable monitoring for usb on the system tree, 
    /// the parameter is a reference to a callback function
    /// </summary>
    /// <param name="newEventDelegate"></param>
    public void EnableEvents(UsbEventDelegate newEventDelegate)
    {
      // The timer is created but not started here. Only a library callback starts it.
      usbMonitor = usbSystem.CreateMonitor();
      usbMonitor.Event = this;   //call back when event is forwarded by the system
      updateTimer = new System.Windows.Forms.Timer();
      updateTimer.Interval = 1000;
      // Each event restarts the 1000 ms timer, so a burst of events triggers the delegate only
      // once, about one second after the last event. The Windows Forms timer ticks on the UI
      // thread.
      updateTimer.Tick += new EventHandler(this.TimerEventProcessor);  //gather all event and call delegate only once
      eventDelegate = newEventDelegate;
    }

    /// <summary>
    /// disable USB monitoring
    /// </summary>
    public void DisableEvents()
    {
      // This assumes EnableEvents ran first. Otherwise updateTimer and usbMonitor are null.
      updateTimer.Stop();
      usbMonitor.Event = null;
      usbMonitor = null;
    }

    /// <summary>
    /// called back by fiberbyte_com.usb library
    /// </summary>
    void IEvent.CallBack()
    {
      updateTimer.Stop();
      updateTimer.Start();
    }

    /// <summary>
    /// this timer callback allows gathering events 
    /// </summary>
    /// <param name="myObject"></param>
    /// <param name="myEventArgs"></param>
    private void TimerEventProcessor(Object myObject, EventArgs myEventArgs)
    {
      // Stopping first makes each burst fire only once, until the next library callback restarts
      // the timer.
      updateTimer.Stop();
      if (eventDelegate != null)
      {
        eventDelegate(this);
      }
    }


    public enum BaseUsbType
    {
      Hub = 0,
      Device
    }

    public class Port
    {
      public string driver;
      public ushort vid;
      public ushort pid;
      public byte connSpeed;
      public Descriptor[] descriptorList;

      public Port(IPort port, NodeConnectionInformation connectionInformation)
      {
        this.pid = connectionInformation.DeviceDescriptor.idProduct;
        this.vid = connectionInformation.DeviceDescriptor.idVendor;
        this.connSpeed = connectionInformation.LowSpeed;
        this.driver = port.GetNodeConnectionDriverkeyName();

        ushort[] languageList = null;
        try
        {
          languageList = port.GetLanguageList();
        }
        catch (Exception ex)
        {
          // A failed or empty language query falls back to language 0, so descriptorList is never
          // empty.
          ushort[] languageList2 = { 0 };
          languageList = languageList2;
        }
        if (languageList == null || languageList.Length == 0)
        {
          ushort[] languageList2 = { 0 };
          languageList = languageList2;
        }
        this.descriptorList = new Descriptor[languageList.Length];

        for (int i = 0; i < languageList.Length; i++)
        {
          this.descriptorList[i] = new Descriptor(port, connectionInformation.DeviceDescriptor, languageList[i]);
        }
      }

      public class Descriptor
      {
        public ushort languageId;
        public string serialNumber;
        public string manufacturer;
        public string product;

        public Descriptor(IPort port, DeviceDescriptor deviceDescriptor, ushort languageId)
        {
          this.languageId = languageId;

          this.serialNumber = GetDescriptorFromNodeConnection(port, deviceDescriptor.iSerialNumber);
          this.manufacturer = GetDescriptorFromNodeConnection(port, deviceDescriptor.iManufacturer);
          this.product = GetDescriptorFromNodeConnection(port, deviceDescriptor.iProduct);
        }

        private string GetDescriptorFromNodeConnection(IPort port, byte index)
        {
          // A string index of 0 means the device has no such string, so no query is sent.
          if (index == 0) return null;
          try
          {
            return port.GetDescriptorFromNodeConnection(index, languageId);
          }
          catch (Exception ex)
          {
            return null;
          }
        }
      }
    }

    public class UsbDevice
    {
      public string driver;
      public string desc;
      public BaseUsbType usbType;

      /// <summary>
      /// -1 marks values that were never filled from a parent port. Real vid and pid values are
      /// 16-bit, so they never collide with -1.
      /// </summary>
      public int vid = -1;
      public int pid = -1;
      public int index = -1;
      public string serialNum = "";
      public string path;
      public byte connSpeed;

      public Port[] ports;

      public UsbDevice parent;
      public List<UsbDevice> children;
    }
  }
}
