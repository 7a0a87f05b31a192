/*
 * Coordinates a timed start and stop of the local system, through MainForm, across several
 * machines over TCP, with one instance acting as master and the others as slaves. The master
 * connects to every listed host and sends single-letter ASCII commands: O carries its current
 * tick, P asks slaves to prepare, S carries a start time and T stops. For each command it then
 * blocks up to five seconds per slave for a reply that must echo the letter. A slave listens,
 * accepts connections asynchronously and handles each command on a callback thread, moving
 * MainForm and control access onto the UI thread with Invoke. The offset stored by O is read back
 * in nanoseconds when S arrives, to turn the master's start time into the slave's clock.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.ComponentModel;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;

using Com.Ixtabex;

using Modules;
using static Modules.FbUsbTree;

using Modules.MasterHub;

#endregion

namespace Com.Ixtabex
{
	public class RemoteSyncStart : System.Windows.Forms.Form
	{
		#region Class private variables and structures
		
			/// <summary>
			/// Shared by both roles: slaves bind to it on all interfaces and the master connects to
			/// it on each listed host.
			/// </summary>
			private const int   PORT = 8000;
		
			/// <summary>
			/// Master side: one connected socket per line of slavesList, in the same order, so the
			/// index in error messages matches the line.
			/// </summary>
			private System.Net.Sockets.Socket[] slaveSockets;
			/// <summary>
			/// Slave side: the listening socket, and the handle the accept loop ends on when it is
			/// closed.
			/// </summary>
			private System.Net.Sockets.Socket   serverSocket;
			/// <summary>
			/// Slave side: the socket accepted most recently; each new accept overwrites it.
			/// </summary>
			private System.Net.Sockets.Socket   workerSocket;
			
			/// <summary>
			/// Built once in WaitForData and reused for every BeginReceive.
			/// </summary>
			private System.AsyncCallback         pfnWorkerCallBack ;

			/// <summary>
			/// Async state for one receive, pairing the socket with the 256-byte buffer it fills; a
			/// command longer than 256 bytes is split across receives.
			/// </summary>
			public class  SocketPacket
			{
				public System.Net.Sockets.Socket thisSocket ;
				public byte[] dataBuffer = new byte[256];	
			}
		
			private MainForm mainForm;
		
			delegate void CommandDelegate(char theCommand, Int64 theParam);
			/// <summary>
			/// Lets OnDataReceived, running off the UI thread, pass an O result to CommandMethod
			/// through Invoke.
			/// </summary>
			CommandDelegate commandDelegate;

			private System.ComponentModel.IContainer components;
			private System.Windows.Forms.GroupBox masterGroupBox;
			private System.Windows.Forms.RadioButton masterRadioBut;
			private System.Windows.Forms.RadioButton slaveRadioBut;
			private System.Windows.Forms.GroupBox slaveGroupBox;
			private System.Windows.Forms.NumericUpDown offsetMinUpDn;
			private System.Windows.Forms.Label label2;
			private System.Windows.Forms.TextBox offsetTotalText;
			private System.Windows.Forms.Label label1;
			private System.Windows.Forms.Label label7;
			private System.Windows.Forms.NumericUpDown offsetNsecUpDn;
			private System.Windows.Forms.Label label6;
			private System.Windows.Forms.NumericUpDown offsetUsecUpDn;
			private System.Windows.Forms.Label label5;
			private System.Windows.Forms.NumericUpDown offsetMsecUpDn;
			private System.Windows.Forms.Label label4;
			private System.Windows.Forms.NumericUpDown offsetSecUpDn;
			private System.Windows.Forms.Label label3;
			private System.Windows.Forms.Button syncStopBut;
			private System.Windows.Forms.Button syncStartBut;
			private System.Windows.Forms.Button closeBut;
			private System.Windows.Forms.TextBox slavesList;
			private System.Windows.Forms.Label label8;
			private System.Windows.Forms.Button syncListenBut;
			private System.Windows.Forms.Button syncConnectBut;
			private System.Windows.Forms.Button syncSendTime;
			private System.Windows.Forms.Label label9;
			private System.Windows.Forms.NumericUpDown offsetHrUpDn;
		
		#endregion

		#region Constructor
		
			public RemoteSyncStart()
			{
				//
				// Required for Windows Form Designer support
				//

				InitializeComponent();
				// Called once by hand so offsetTotalText matches the up/down values before any
				// event fires.
				offsetMinUpDn_ValueChanged(null, null);
				// Applies the designer default (Master checked) to the group boxes' enabled state.
				masterRadioBut_CheckedChanged(null, null);
				// An empty array lets the teardown and send loops run before any Connect.
				slaveSockets    = new System.Net.Sockets.Socket[0];

				commandDelegate = new CommandDelegate(CommandMethod);
			}
			
			/// <summary>
			/// Must be called before any button or incoming command, since every command path
			/// dereferences mainForm.
			/// </summary>
			public bool Setup(
				MainForm theMainForm)
			{
				mainForm   = theMainForm;
			  
				return(true);
			}
		
			/// <summary>
			/// Both radio buttons share this handler, so it runs on the uncheck and on the check of
			/// each switch.
			/// </summary>
			private void masterRadioBut_CheckedChanged(
				object sender, 
				System.EventArgs e)
			{
				if(masterRadioBut.Checked) {
					masterGroupBox.Enabled = true;
					slaveGroupBox.Enabled  = false;
				} else if(slaveRadioBut.Checked) {
					masterGroupBox.Enabled = false;
					slaveGroupBox.Enabled  = true;								
				}
			}
		#endregion
		
		#region  Button callbacks
			private void closeBut_Click(object sender, System.EventArgs e)
			{
				// Fields that were never opened are null; the empty catches absorb the resulting
				// exceptions, so teardown works from any state.
				for(int i = 0; i < slaveSockets.Length; i++) {
					try {
						slaveSockets[i].Close();
						slaveSockets[i] = null;
					} catch {
					}
				}
				try {
				    serverSocket.Close();
					serverSocket = null;
				} catch {
				}
				try {
					workerSocket.Close();
					workerSocket = null;
				} catch {
				}
      
				//  Shutdown and end connection
				Close();
			}
		
			private void syncConnectBut_Click(object sender, System.EventArgs e)
			{
				// Both Start and Stop stay disabled unless every host connects.
				this.EnableButs(false, false);
				
				for(int i = 0; i < slaveSockets.Length; i++) {
					try {
						slaveSockets[i].Close();
						slaveSockets[i] = null;
					} catch {
					}
				}
				try {
					serverSocket.Close();
					serverSocket = null;
				} catch {
				}
				try {
					workerSocket.Close();
					workerSocket = null;
				} catch {
				}

				
				// Each line of the text box is one host name or address; an empty line still gets
				// a slot and fails in the DNS lookup.
				slaveSockets = new System.Net.Sockets.Socket[slavesList.Lines.Length];
				for(int i = 0; i < slaveSockets.Length; i++) {
					try {
						slaveSockets[i] = new Socket(
							AddressFamily.InterNetwork, SocketType.Stream, 
							ProtocolType.Tcp);
						IPHostEntry ipHostInfo = Dns.GetHostEntry(slavesList.Lines[i]);
						// Only the first resolved address is tried, and the socket is IPv4, so the
						// host must resolve to an IPv4 address first.
						IPAddress   ipAddress  = ipHostInfo.AddressList[0];
						IPEndPoint  ipEndPoint = new IPEndPoint(ipAddress, PORT);
						slaveSockets[i].Connect(ipEndPoint);
					} catch (Exception exc) {
						MessageBox.Show("Error connecting to remote machine #"+i+": "+exc+", aborting");
						return;
					}

				}
				for(int i = 0; i < slaveSockets.Length; i++) {
					if(slaveSockets[i].Connected == false) {
						MessageBox.Show("Slave #"+i+" did not connect, aborting");
						return;
					}
				}
				this.EnableButs(true, false);
			}
		
			/// <summary>
			/// Rough sync: each slave receives this machine's current 10 ns tick and replies with
			/// the offset it stored, as O followed by the number.
			/// </summary>
			private void syncSendTime_Click(object sender, System.EventArgs e)
			{
				this.EnableButs(false, false);
				
				List<module_base>    modules;
				string               status;
				
				module_master_hub masterHub = null;
				IUsbDev tl_module = mainForm.FindTopLevelMasterHub(out modules, out status);
				if((tl_module != null) && (tl_module.RefObject() is module_master_hub)) {
					masterHub = (module_master_hub)tl_module.RefObject();
				}
				if(masterHub == null) {
					MessageBox.Show("No valid MasterHub found on this this system, aborting");
					return;
				}
				
				string cmdStr;
				object sendObject;
				byte[] sendBuffer;		
				try {
					// The tick is sent as decimal ASCII after the letter, for example O1000000 for
					// tick 1,000,000.
					cmdStr = "O"+masterHub.GetCurrent10NsTick();
					sendObject = cmdStr;
					sendBuffer = Encoding.ASCII.GetBytes(sendObject.ToString());
					
					for(int i = 0; i < slaveSockets.Length; i++) {
						slaveSockets[i].Send(sendBuffer);
					}
				} catch(SocketException se) {
					MessageBox.Show(se.Message );
					this.EnableButs(true, true);
					return;
				}

				byte[] socketData = new byte[256];
				string retMessage;
				try {
					for(int i = 0; i < slaveSockets.Length; i++) {
						slaveSockets[i].ReceiveTimeout = 5000; // espere 5 segundos para recibir
						// Each receive is taken as exactly one whole reply; the protocol has no
						// length prefix or delimiter. A timeout surfaces as SocketException and
						// lands in the catch below.
						slaveSockets[i].Receive(socketData);
						retMessage = Encoding.UTF8.GetString(socketData);
						
						retMessage = retMessage.TrimEnd('\0');
						
						// Slaves answer X followed by a message on failure, so any first letter
						// but O is shown as an error with the letter dropped.
						if(retMessage[0] != 'O') {
							MessageBox.Show("Slave #" + i + " could not set offset: " + retMessage.Substring(1));
							this.EnableButs(true, true);
							return;
						}
					}
				} catch(SocketException se) {
					MessageBox.Show(se.Message );
					this.EnableButs(true, true);
					return;
				}
				
				this.EnableButs(true, false);
			}
		
			/// <summary>
			/// Three phases in fixed order: local and remote readiness checks (P), broadcast of one
			/// start time (S), then a local start and collection of the slaves' results.
			/// </summary>
			private void syncStartBut_Click(object sender, System.EventArgs e)
			{
				this.EnableButs(false, false);
				
				List<module_base>    modules;
				string               status;
				
				module_master_hub masterHub = null;
				IUsbDev tl_module = mainForm.FindTopLevelMasterHub(out modules, out status);
				if((tl_module != null) && (tl_module.RefObject() is module_master_hub)) {
					masterHub = (module_master_hub)tl_module.RefObject();
				}
				if(masterHub == null) {
					MessageBox.Show("No vald MasterHub found on this this system, aborting");
					return;
				}
				
				// An empty string means ready; anything else is the reason and stops the sequence
				// before any slave is contacted.
				status = mainForm.ConfirmSyncStart();
				if(status != "") {
					MessageBox.Show(status, "Local machine cannot start", 
												MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
				
				string cmdStr;
				object sendObject;
				byte[] sendBuffer;
				try {
					cmdStr     = "P";
					sendObject = cmdStr;
					sendBuffer = Encoding.ASCII.GetBytes(sendObject.ToString());

					for(int i = 0; i < slaveSockets.Length; i++) {
						slaveSockets[i].Send(sendBuffer);
					}
				} catch(SocketException se) {
					MessageBox.Show(se.Message );
					this.EnableButs(true, true);
					return;
				}

				byte[] socketData = new byte[256];
				string retMessage;
				try {
					for(int i = 0; i < slaveSockets.Length; i++) {
						slaveSockets[i].ReceiveTimeout = 5000; // espere 5 segundos para recibir
						slaveSockets[i].Receive(socketData);
						retMessage = Encoding.UTF8.GetString(socketData);
						
						retMessage = retMessage.TrimEnd('\0');
						
						// A slave answers P followed by its own ConfirmSyncStart text, so only a
						// bare P, meaning an empty status, counts as ready.
						if(retMessage != "P") {
							MessageBox.Show("Slave #" + i + " could not prepare: '" + retMessage.Substring(1) + "'");
							this.EnableButs(true, true);
							return;
						}
					}
				} catch(SocketException se) {
					MessageBox.Show(se.Message );
					this.EnableButs(true, true);
					return;
				}
				
				// Ticks are 10 ns, so multiplying by 10 gives nanoseconds, and 5,000,000,000 ns
				// adds five seconds of lead for the S command to reach every slave. For example,
				// tick 1,000,000 gives 10,000,000 + 5,000,000,000 = 5,010,000,000.
				ulong startTick = masterHub.GetCurrent10NsTick()*10 + 5000000000ul;
				try {
					cmdStr = "S"+startTick;
					sendObject = cmdStr;
					sendBuffer = Encoding.ASCII.GetBytes(sendObject.ToString());

					for(int i = 0; i < slaveSockets.Length; i++) {
						slaveSockets[i].Send(sendBuffer);
					}
				} catch(SocketException se) {
					MessageBox.Show(se.Message );
					this.EnableButs(true, true);
					return;
				}
				
				// The local start comes after the broadcast so that no slave is waiting while this
				// machine sets up; a local failure is reported but the slave replies are still
				// collected.
				status = mainForm.SyncStart(startTick);
				if(status != "") {
					MessageBox.Show(status, "Local machine did not start", 
												MessageBoxButtons.OK, MessageBoxIcon.Error);
				}

				// A fresh zero-filled buffer means TrimEnd('\0') removes everything past the
				// reply.
				socketData = new byte[256];
				try {
					for(int i = 0; i < slaveSockets.Length; i++) {
						slaveSockets[i].ReceiveTimeout = 5000; // espere 5 segundos para recibir
						slaveSockets[i].Receive(socketData);
						retMessage = Encoding.UTF8.GetString(socketData);
						
						retMessage = retMessage.TrimEnd('\0');
						
						// The slave replies S plus its SyncStart status, so a bare S means it
						// started.
						if(retMessage != "S") {
							MessageBox.Show("Slave #" + i + " could not start: '" + retMessage.Substring(1) + "'");
							this.EnableButs(true, true);
							return;
						}
					}
				} catch(SocketException se) {
					MessageBox.Show(se.Message );
					this.EnableButs(true, true);
					return;
				}
				
				// Only Stop stays enabled while the run is active.
				this.EnableButs(false, true);
			}
		
			/// <summary>
			/// Stop mirrors Start without a readiness phase: T goes out first, the local stop runs,
			/// then each slave must answer a bare T.
			/// </summary>
			private void syncStopBut_Click(object sender, System.EventArgs e)
			{
				string cmdStr = "T";
				object sendObject = cmdStr;
				byte[] sendBuffer = Encoding.ASCII.GetBytes(sendObject.ToString());

				try {
					for(int i = 0; i < slaveSockets.Length; i++) {
						slaveSockets[i].Send(sendBuffer);
					}
				} catch(SocketException se) {
					MessageBox.Show(se.Message );
					this.EnableButs(true, true);
					return;
				}

				string status = mainForm.SyncStop();
				if(status != "") {
					MessageBox.Show(status, "Local machine did not stop.", 
												MessageBoxButtons.OK, MessageBoxIcon.Error);
				}

				byte[] socketData = new byte[256];
				string retMessage;
				try {
					for(int i = 0; i < slaveSockets.Length; i++) {
						slaveSockets[i].ReceiveTimeout = 5000; // espere 5 segundos para recibir
						slaveSockets[i].Receive(socketData);
						retMessage = Encoding.UTF8.GetString(socketData);
						
						retMessage = retMessage.TrimEnd('\0');
						
						if(retMessage != "T") {
							MessageBox.Show("Slave #" + i + " could not not start: '" + retMessage + "'");
							this.EnableButs(true, true);
							return;
						}
					}
				} catch(SocketException se) {
					MessageBox.Show(se.Message );
					this.EnableButs(true, true);
					return;
				}
				
				this.EnableButs(true, true);
			}
		
			/// <summary>
			/// The only place button state changes; Connect and Rough Sync are never disabled here.
			/// </summary>
			private void EnableButs(bool theStartEnable, bool theStopEnable)
			{
				syncStartBut.Enabled = theStartEnable;
				syncStopBut.Enabled = theStopEnable;
			}
		
			private void syncListenBut_Click(object sender, System.EventArgs e)
			{
				for(int i = 0; i < slaveSockets.Length; i++) {
					try {
						slaveSockets[i].Close();
						slaveSockets[i] = null;
					} catch {
					}
				}
				// Switching this instance to slave drops any master-side connections.
				slaveSockets = new System.Net.Sockets.Socket[0];
				try {
					serverSocket.Close();
					serverSocket = null;
				} catch {
				}
				try {
					workerSocket.Close();
					workerSocket = null;
				} catch {
				}
				
				try {
					serverSocket    = new Socket(AddressFamily.InterNetwork,
					                             SocketType.Stream, ProtocolType.Tcp);
					IPEndPoint server = new IPEndPoint(IPAddress.Any, PORT);

					//Associate the socket with this IP address and port
					serverSocket.Bind(server);
					
					//Listen for incoming connections    
					serverSocket.Listen (1);
					
					//Accept any incoming connections
					serverSocket.BeginAccept(new AsyncCallback (OnClientConnect),null);
				}
				catch(SocketException se) {
					MessageBox.Show ( se.Message );
				}
			}

			/// <summary>
			/// Runs on an I/O thread for each accepted connection. It starts receiving on the new
			/// socket and then re-arms the accept, so a later master can reconnect.
			/// </summary>
			public void OnClientConnect(IAsyncResult asyn)
			{
				try {
					workerSocket = serverSocket.EndAccept (asyn);
					WaitForData(workerSocket); 
					serverSocket.BeginAccept(new AsyncCallback (OnClientConnect),null);
				}
				catch(ObjectDisposedException) 
				{
					// Closing serverSocket, from Close or a new Listen, completes the pending
					// accept with this exception, which ends the accept loop without a dialog.
					System.Diagnostics.Debugger.Log(0,"1","\n OnClientConnection: Socket has been closed\n");
				} 
				catch(SocketException se) {
					System.Windows.Forms.MessageBox.Show ( se.Message );
				}
			}

			/// <summary>
			/// Arms one asynchronous receive. OnDataReceived calls back here after answering, which
			/// keeps one receive pending per connection.
			/// </summary>
			public void WaitForData(System.Net.Sockets.Socket soc)
			{
				try {
					if  (pfnWorkerCallBack == null)
					{
						pfnWorkerCallBack = new AsyncCallback (OnDataReceived);
					}
					SocketPacket theSocPkt = new SocketPacket ();

					theSocPkt.thisSocket = soc; 
					// Start listening to the data asynchronously 
					soc.BeginReceive(theSocPkt.dataBuffer, 0, 
					                 theSocPkt.dataBuffer.Length, 
					                 SocketFlags.None, 
					                 pfnWorkerCallBack, 
					                 theSocPkt);
				}
				catch(SocketException se) {
					System.Windows.Forms.MessageBox.Show ( se.Message );
				}
			}
		
		/// <summary>
		/// Decodes one received command, acts on it and writes a single reply on the same socket.
		/// The first character picks the action and the rest is its argument.
		/// </summary>
		public void OnDataReceived(IAsyncResult asyn)
		{
			try
			{
				SocketPacket theSockId = (SocketPacket)asyn.AsyncState ;
				int iRx  = 0 ;
				iRx = theSockId.thisSocket.EndReceive (asyn);
				// One spare slot: UTF-8 yields at most one char per byte, and unused slots stay
				// '\0' and are trimmed off below.
				char[] chars = new char[iRx +  1];
				System.Text.Decoder d = System.Text.Encoding.UTF8.GetDecoder();
				d.GetChars(theSockId.dataBuffer, 0, iRx, chars, 0);
				string receivedData = new System.String (chars);
				receivedData = receivedData.TrimEnd('\0');
				
				// A zero-byte read, which EndReceive returns when the peer closes, gives an empty
				// string and dispatches nothing.
				if(receivedData.Length > 0) {
					if(receivedData[0] == 'O') {
						receivedData = receivedData.Substring(1);
						UInt64         mstrTick = Convert.ToUInt64(receivedData);

						module_master_hub masterHub = null;
						List<module_base>    modules;
						string               status;
						IUsbDev tl_module = mainForm.FindTopLevelMasterHub(out modules, out status);
						if((tl_module != null) && (tl_module.RefObject() is module_master_hub)) {
							masterHub = (module_master_hub)tl_module.RefObject();
						}
						if(masterHub == null) {
							byte[] sendBuffer   = Encoding.ASCII.GetBytes("XNo valid Master Hub");
							theSockId.thisSocket.Send(sendBuffer);

						} else {
							UInt64        slvTick = masterHub.GetCurrent10NsTick();
							
							Int64         slvOffset;
							// Both ticks are UInt64; in the default unchecked context the
							// subtraction wraps and the cast restores the signed difference.
							// Master 1,000 and slave 1,200 give -200, meaning this clock is 200
							// ticks (2 µs) ahead.
							slvOffset = (Int64)(mstrTick - slvTick);

							// Invoke blocks until CommandMethod has updated the controls, so
							// offsetTotalText holds the new value before the reply is sent.
							Invoke(commandDelegate, new object[] {'O', slvOffset});
							
							byte[] sendBuffer   = Encoding.ASCII.GetBytes("O"+slvOffset);
							theSockId.thisSocket.Send(sendBuffer);
						}
					} else if(receivedData[0] == 'P') {
						// ConfirmSyncStart runs on the UI thread; its empty result makes the reply
						// a bare P, which the master reads as ready.
						string rcvString    = "P"+(string)Invoke((Func<string>)mainForm.ConfirmSyncStart);
						byte   []sendBuffer = Encoding.ASCII.GetBytes(rcvString);
						theSockId.thisSocket.Send(sendBuffer);
					} else if(receivedData[0] == 'S') {
						receivedData = receivedData.Substring(1);
						UInt64         mstrTick = Convert.ToUInt64(receivedData);
	
						module_master_hub masterHub = null;
						List<module_base>    modules;
						string               status;
						IUsbDev tl_module = mainForm.FindTopLevelMasterHub(out modules, out status);
						if((tl_module != null) && (tl_module.RefObject() is module_master_hub)) {
							masterHub = (module_master_hub)tl_module.RefObject();
						}
						if(masterHub == null) {
							byte []sendBuffer   = Encoding.ASCII.GetBytes("XNo valid Master Hub");
							theSockId.thisSocket.Send(sendBuffer);
						} else {
							// The master's start time is in nanoseconds, as is offsetTotalText.
							// Master start 5,010,000,000 with an offset of 123,450 gives
							// 5,009,876,550 on this clock.
							status = (string)Invoke((Func<string>)delegate {
								// The offset is signed: a slave clock ahead of the master's gives a negative one.
								return mainForm.SyncStart((UInt64)((Int64)mstrTick - Convert.ToInt64(offsetTotalText.Text)));
							});
							
							string rcvString    = "S"+status;
							byte   []sendBuffer = Encoding.ASCII.GetBytes(rcvString);
							theSockId.thisSocket.Send(sendBuffer);
						}
					} else if(receivedData[0] == 'T') {
						string status;

						status = (string)Invoke((Func<string>)mainForm.SyncStop);

						string rcvString    = "T"+status;
						byte   []sendBuffer = Encoding.ASCII.GetBytes(rcvString);
						theSockId.thisSocket.Send(sendBuffer);
					} else {
						// Any other first letter is answered with an X error naming it.
						byte[] sendBuffer   = Encoding.ASCII.GetBytes("XUnknown command: " + receivedData[0]);
						theSockId.thisSocket.Send(sendBuffer);
					}
				}
  		
				// Re-arms the receive after every message, including an empty one.
				WaitForData(theSockId.thisSocket);
			}
			catch(ObjectDisposedException ) 
			{
				System.Diagnostics.Debugger.Log(0,"1","\nOnDataReceived: Socket has been closed\n");
			} 
      catch(SocketException se) {
      	System.Windows.Forms.MessageBox.Show ( se.Message );
      }
		
      }
		
		#endregion
		
		#region Local Socket Command received
		/// <summary>
		/// Splits an offset given in 10 ns ticks, as the divisors show (one second is 1000*1000*100
		/// ticks), into the hour through nanosecond controls. Truncation goes toward zero, so every
		/// part keeps the sign. For example, 12,345 ticks gives 123 µs with remainder 45 and then
		/// 450 ns; -12,345 gives -123 µs and -450 ns.
		/// </summary>
		private void CommandMethod(char theCommand, Int64 theParam)
		{
			
			if(theCommand == 'O')  { // Offset in nsec
				// The hour control keeps the NumericUpDown default maximum of 100 with a minimum
				// of -100; a value outside a control's range makes the Value setter throw.
				offsetHrUpDn.Value  = (decimal)Math.Truncate(theParam / 60.0 / 60.0 / 1000.0 / 1000.0 / 100.0);
				theParam -= (Int64)offsetHrUpDn.Value * 60 * 60 * 1000 * 1000 * 100;
				offsetMinUpDn.Value = (decimal)Math.Truncate(theParam / 60.0 / 1000.0 / 1000.0 / 100.0);
				theParam -= (Int64)offsetMinUpDn.Value * 60 * 1000 * 1000 * 100;
				offsetSecUpDn.Value = (decimal)Math.Truncate(theParam / 1000.0 / 1000.0 / 100.0);
				theParam -= (Int64)offsetSecUpDn.Value * 1000 * 1000 * 100;
				offsetMsecUpDn.Value = (decimal)Math.Truncate(theParam / 1000.0 / 100.0);
				theParam -= (Int64)offsetMsecUpDn.Value * 1000 * 100;
				offsetUsecUpDn.Value = (decimal)Math.Truncate(theParam / 100.0 / 1.0);
				theParam -= (Int64)offsetUsecUpDn.Value * 100;
				// The remaining ticks are under 100 in magnitude, so times 10 this stays inside
				// ±1000 ns.
				offsetNsecUpDn.Value = (decimal)Math.Truncate((double)theParam)*10;
				// Each Value change above also raises the handler; this final call makes sure the
				// total reflects all fields together.
				this.offsetMinUpDn_ValueChanged(null, null);
			}
		}
		#endregion
				
		#region Offset value changed by UI
		/// <summary>
		/// Shared ValueChanged handler for all six up/down controls; it recomputes the offset in
		/// nanoseconds that the S command subtracts. For example, 1 min 2 s gives 60,000,000,000 +
		/// 2,000,000,000 = 62,000,000,000.
		/// </summary>
		private void offsetMinUpDn_ValueChanged(object sender, System.EventArgs e)
		{
			Int64 offsetMul = (Int64)offsetHrUpDn.Value*60*60*1000*1000*1000 +
				(Int64)offsetMinUpDn.Value*60*1000*1000*1000 +
						(Int64)offsetSecUpDn.Value*1000*1000*1000 + 
						(Int64)offsetMsecUpDn.Value*1000*1000 + 
						(Int64)offsetUsecUpDn.Value*1000 + 
						(Int64)offsetNsecUpDn.Value ;
			this.offsetTotalText.Text = offsetMul.ToString();
		}
		
		#endregion

		#region Windows Form Designer generated code

		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout. The decimal constructors with -2147483648 in the last element set the
		/// sign bit, giving symmetric ranges: ±60 for minutes and seconds and ±1000 for the smaller
		/// units. Nanoseconds step by 10 because offsets resolve only to 10 ns.
		/// </summary>
		private void InitializeComponent()
		{
			this.masterGroupBox = new System.Windows.Forms.GroupBox();
			this.syncSendTime = new System.Windows.Forms.Button();
			this.syncConnectBut = new System.Windows.Forms.Button();
			this.slavesList = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.syncStopBut = new System.Windows.Forms.Button();
			this.syncStartBut = new System.Windows.Forms.Button();
			this.masterRadioBut = new System.Windows.Forms.RadioButton();
			this.slaveRadioBut = new System.Windows.Forms.RadioButton();
			this.slaveGroupBox = new System.Windows.Forms.GroupBox();
			this.syncListenBut = new System.Windows.Forms.Button();
			this.label7 = new System.Windows.Forms.Label();
			this.offsetNsecUpDn = new System.Windows.Forms.NumericUpDown();
			this.label6 = new System.Windows.Forms.Label();
			this.offsetUsecUpDn = new System.Windows.Forms.NumericUpDown();
			this.label5 = new System.Windows.Forms.Label();
			this.offsetMsecUpDn = new System.Windows.Forms.NumericUpDown();
			this.label4 = new System.Windows.Forms.Label();
			this.offsetSecUpDn = new System.Windows.Forms.NumericUpDown();
			this.label3 = new System.Windows.Forms.Label();
			this.offsetMinUpDn = new System.Windows.Forms.NumericUpDown();
			this.label2 = new System.Windows.Forms.Label();
			this.offsetTotalText = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.closeBut = new System.Windows.Forms.Button();
			this.label9 = new System.Windows.Forms.Label();
			this.offsetHrUpDn = new System.Windows.Forms.NumericUpDown();
			this.masterGroupBox.SuspendLayout();
			this.slaveGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.offsetNsecUpDn)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.offsetUsecUpDn)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.offsetMsecUpDn)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.offsetSecUpDn)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.offsetMinUpDn)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.offsetHrUpDn)).BeginInit();
			this.SuspendLayout();
			// 
			// masterGroupBox
			// 
			this.masterGroupBox.Controls.Add(this.syncSendTime);
			this.masterGroupBox.Controls.Add(this.syncConnectBut);
			this.masterGroupBox.Controls.Add(this.slavesList);
			this.masterGroupBox.Controls.Add(this.label8);
			this.masterGroupBox.Controls.Add(this.syncStopBut);
			this.masterGroupBox.Controls.Add(this.syncStartBut);
			this.masterGroupBox.Location = new System.Drawing.Point(3, 26);
			this.masterGroupBox.Name = "masterGroupBox";
			this.masterGroupBox.Size = new System.Drawing.Size(562, 139);
			this.masterGroupBox.TabIndex = 0;
			this.masterGroupBox.TabStop = false;
			// 
			// syncSendTime
			// 
			this.syncSendTime.Location = new System.Drawing.Point(478, 48);
			this.syncSendTime.Name = "syncSendTime";
			this.syncSendTime.Size = new System.Drawing.Size(75, 23);
			this.syncSendTime.TabIndex = 5;
			this.syncSendTime.Text = "Rough Sync";
			this.syncSendTime.UseVisualStyleBackColor = true;
			this.syncSendTime.Click += new System.EventHandler(this.syncSendTime_Click);
			// 
			// syncConnectBut
			// 
			this.syncConnectBut.Location = new System.Drawing.Point(478, 10);
			this.syncConnectBut.Name = "syncConnectBut";
			this.syncConnectBut.Size = new System.Drawing.Size(75, 23);
			this.syncConnectBut.TabIndex = 4;
			this.syncConnectBut.Text = "Connect";
			this.syncConnectBut.UseVisualStyleBackColor = true;
			this.syncConnectBut.Click += new System.EventHandler(this.syncConnectBut_Click);
			// 
			// slavesList
			// 
			this.slavesList.Location = new System.Drawing.Point(9, 32);
			this.slavesList.Multiline = true;
			this.slavesList.Name = "slavesList";
			this.slavesList.Size = new System.Drawing.Size(451, 101);
			this.slavesList.TabIndex = 3;
			this.slavesList.Text = "node1.example";
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(6, 16);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(39, 13);
			this.label8.TabIndex = 2;
			this.label8.Text = "Slaves";
			// 
			// syncStopBut
			// 
			this.syncStopBut.Location = new System.Drawing.Point(479, 106);
			this.syncStopBut.Name = "syncStopBut";
			this.syncStopBut.Size = new System.Drawing.Size(75, 23);
			this.syncStopBut.TabIndex = 1;
			this.syncStopBut.Text = "Stop";
			this.syncStopBut.UseVisualStyleBackColor = true;
			this.syncStopBut.Click += new System.EventHandler(this.syncStopBut_Click);
			// 
			// syncStartBut
			// 
			this.syncStartBut.Location = new System.Drawing.Point(478, 77);
			this.syncStartBut.Name = "syncStartBut";
			this.syncStartBut.Size = new System.Drawing.Size(75, 23);
			this.syncStartBut.TabIndex = 0;
			this.syncStartBut.Text = "Start";
			this.syncStartBut.UseVisualStyleBackColor = true;
			this.syncStartBut.Click += new System.EventHandler(this.syncStartBut_Click);
			// 
			// masterRadioBut
			// 
			this.masterRadioBut.AutoSize = true;
			this.masterRadioBut.Checked = true;
			this.masterRadioBut.Location = new System.Drawing.Point(3, 12);
			this.masterRadioBut.Name = "masterRadioBut";
			this.masterRadioBut.Size = new System.Drawing.Size(57, 17);
			this.masterRadioBut.TabIndex = 1;
			this.masterRadioBut.TabStop = true;
			this.masterRadioBut.Text = "Master";
			this.masterRadioBut.UseVisualStyleBackColor = true;
			this.masterRadioBut.CheckedChanged += new System.EventHandler(this.masterRadioBut_CheckedChanged);
			// 
			// slaveRadioBut
			// 
			this.slaveRadioBut.AutoSize = true;
			this.slaveRadioBut.Location = new System.Drawing.Point(3, 200);
			this.slaveRadioBut.Name = "slaveRadioBut";
			this.slaveRadioBut.Size = new System.Drawing.Size(52, 17);
			this.slaveRadioBut.TabIndex = 3;
			this.slaveRadioBut.Text = "Slave";
			this.slaveRadioBut.UseVisualStyleBackColor = true;
			this.slaveRadioBut.CheckedChanged += new System.EventHandler(this.masterRadioBut_CheckedChanged);
			// 
			// slaveGroupBox
			// 
			this.slaveGroupBox.Controls.Add(this.label9);
			this.slaveGroupBox.Controls.Add(this.offsetHrUpDn);
			this.slaveGroupBox.Controls.Add(this.syncListenBut);
			this.slaveGroupBox.Controls.Add(this.label7);
			this.slaveGroupBox.Controls.Add(this.offsetNsecUpDn);
			this.slaveGroupBox.Controls.Add(this.label6);
			this.slaveGroupBox.Controls.Add(this.offsetUsecUpDn);
			this.slaveGroupBox.Controls.Add(this.label5);
			this.slaveGroupBox.Controls.Add(this.offsetMsecUpDn);
			this.slaveGroupBox.Controls.Add(this.label4);
			this.slaveGroupBox.Controls.Add(this.offsetSecUpDn);
			this.slaveGroupBox.Controls.Add(this.label3);
			this.slaveGroupBox.Controls.Add(this.offsetMinUpDn);
			this.slaveGroupBox.Controls.Add(this.label2);
			this.slaveGroupBox.Controls.Add(this.offsetTotalText);
			this.slaveGroupBox.Controls.Add(this.label1);
			this.slaveGroupBox.Location = new System.Drawing.Point(3, 214);
			this.slaveGroupBox.Name = "slaveGroupBox";
			this.slaveGroupBox.Size = new System.Drawing.Size(562, 108);
			this.slaveGroupBox.TabIndex = 2;
			this.slaveGroupBox.TabStop = false;
			// 
			// syncListenBut
			// 
			this.syncListenBut.Location = new System.Drawing.Point(478, 10);
			this.syncListenBut.Name = "syncListenBut";
			this.syncListenBut.Size = new System.Drawing.Size(75, 23);
			this.syncListenBut.TabIndex = 13;
			this.syncListenBut.Text = "Listen";
			this.syncListenBut.UseVisualStyleBackColor = true;
			this.syncListenBut.Click += new System.EventHandler(this.syncListenBut_Click);
			// 
			// label7
			// 
			this.label7.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(519, 77);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(32, 13);
			this.label7.TabIndex = 12;
			this.label7.Text = "nSec";
			// 
			// offsetNsecUpDn
			// 
			this.offsetNsecUpDn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.offsetNsecUpDn.Increment = new decimal(new int[] {10, 0, 0, 0});
			this.offsetNsecUpDn.Location = new System.Drawing.Point(470, 75);
			this.offsetNsecUpDn.Maximum = new decimal(new int[] {1000, 0, 0, 0});
			this.offsetNsecUpDn.Minimum = new decimal(new int[] {1000, 0, 0, -2147483648});
			this.offsetNsecUpDn.Name = "offsetNsecUpDn";
			this.offsetNsecUpDn.Size = new System.Drawing.Size(48, 20);
			this.offsetNsecUpDn.TabIndex = 11;
			this.offsetNsecUpDn.ValueChanged += new System.EventHandler(this.offsetMinUpDn_ValueChanged);
			// 
			// label6
			// 
			this.label6.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(429, 77);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(35, 13);
			this.label6.TabIndex = 10;
			this.label6.Text = "uSec.";
			// 
			// offsetUsecUpDn
			// 
			this.offsetUsecUpDn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.offsetUsecUpDn.Location = new System.Drawing.Point(380, 75);
			this.offsetUsecUpDn.Maximum = new decimal(new int[] {1000, 0, 0, 0});
			this.offsetUsecUpDn.Minimum = new decimal(new int[] {1000, 0, 0, -2147483648});
			this.offsetUsecUpDn.Name = "offsetUsecUpDn";
			this.offsetUsecUpDn.Size = new System.Drawing.Size(48, 20);
			this.offsetUsecUpDn.TabIndex = 9;
			this.offsetUsecUpDn.ValueChanged += new System.EventHandler(this.offsetMinUpDn_ValueChanged);
			// 
			// label5
			// 
			this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(337, 77);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(37, 13);
			this.label5.TabIndex = 8;
			this.label5.Text = "mSec.";
			// 
			// offsetMsecUpDn
			// 
			this.offsetMsecUpDn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.offsetMsecUpDn.Location = new System.Drawing.Point(288, 75);
			this.offsetMsecUpDn.Maximum = new decimal(new int[] {1000, 0, 0, 0});
			this.offsetMsecUpDn.Minimum = new decimal(new int[] {1000, 0, 0, -2147483648});
			this.offsetMsecUpDn.Name = "offsetMsecUpDn";
			this.offsetMsecUpDn.Size = new System.Drawing.Size(48, 20);
			this.offsetMsecUpDn.TabIndex = 7;
			this.offsetMsecUpDn.ValueChanged += new System.EventHandler(this.offsetMinUpDn_ValueChanged);
			// 
			// label4
			// 
			this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(255, 77);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(27, 13);
			this.label4.TabIndex = 6;
			this.label4.Text = "sec.";
			// 
			// offsetSecUpDn
			// 
			this.offsetSecUpDn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.offsetSecUpDn.Location = new System.Drawing.Point(206, 75);
			this.offsetSecUpDn.Maximum = new decimal(new int[] {60, 0, 0, 0});
			this.offsetSecUpDn.Minimum = new decimal(new int[] {60, 0, 0, -2147483648});
			this.offsetSecUpDn.Name = "offsetSecUpDn";
			this.offsetSecUpDn.Size = new System.Drawing.Size(48, 20);
			this.offsetSecUpDn.TabIndex = 5;
			this.offsetSecUpDn.ValueChanged += new System.EventHandler(this.offsetMinUpDn_ValueChanged);
			// 
			// label3
			// 
			this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(174, 77);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(26, 13);
			this.label3.TabIndex = 4;
			this.label3.Text = "min.";
			// 
			// offsetMinUpDn
			// 
			this.offsetMinUpDn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.offsetMinUpDn.Location = new System.Drawing.Point(125, 75);
			this.offsetMinUpDn.Maximum = new decimal(new int[] {60, 0, 0, 0});
			this.offsetMinUpDn.Minimum = new decimal(new int[] {60, 0, 0, -2147483648});
			this.offsetMinUpDn.Name = "offsetMinUpDn";
			this.offsetMinUpDn.Size = new System.Drawing.Size(48, 20);
			this.offsetMinUpDn.TabIndex = 3;
			this.offsetMinUpDn.ValueChanged += new System.EventHandler(this.offsetMinUpDn_ValueChanged);
			// 
			// label2
			// 
			this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(9, 75);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(35, 13);
			this.label2.TabIndex = 2;
			this.label2.Text = "Offset";
			// 
			// offsetTotalText
			// 
			this.offsetTotalText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.offsetTotalText.Location = new System.Drawing.Point(67, 42);
			this.offsetTotalText.Name = "offsetTotalText";
			this.offsetTotalText.ReadOnly = true;
			this.offsetTotalText.Size = new System.Drawing.Size(486, 20);
			this.offsetTotalText.TabIndex = 1;
			this.offsetTotalText.Text = "0";
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(6, 45);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(55, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Offset (ns)";
			// 
			// closeBut
			// 
			this.closeBut.Location = new System.Drawing.Point(426, 328);
			this.closeBut.Name = "closeBut";
			this.closeBut.Size = new System.Drawing.Size(75, 23);
			this.closeBut.TabIndex = 4;
			this.closeBut.Text = "Close";
			this.closeBut.UseVisualStyleBackColor = true;
			this.closeBut.Click += new System.EventHandler(this.closeBut_Click);
			// 
			// label9
			// 
			this.label9.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(99, 77);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(19, 13);
			this.label9.TabIndex = 15;
			this.label9.Text = "hr.";
			// 
			// offsetHrUpDn
			// 
			this.offsetHrUpDn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.offsetHrUpDn.Location = new System.Drawing.Point(50, 75);
			this.offsetHrUpDn.Minimum = new decimal(new int[] {100, 0, 0, -2147483648});
			this.offsetHrUpDn.Name = "offsetHrUpDn";
			this.offsetHrUpDn.Size = new System.Drawing.Size(48, 20);
			this.offsetHrUpDn.TabIndex = 14;
			this.offsetHrUpDn.ValueChanged += new System.EventHandler(this.offsetMinUpDn_ValueChanged);
			// 
			// RemoteSyncStart
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(568, 355);
			this.Controls.Add(this.closeBut);
			this.Controls.Add(this.slaveRadioBut);
			this.Controls.Add(this.slaveGroupBox);
			this.Controls.Add(this.masterRadioBut);
			this.Controls.Add(this.masterGroupBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "RemoteSyncStart";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "RemoteSyncStart";
			this.TopMost = true;
			this.masterGroupBox.ResumeLayout(false);
			this.masterGroupBox.PerformLayout();
			this.slaveGroupBox.ResumeLayout(false);
			this.slaveGroupBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.offsetNsecUpDn)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.offsetUsecUpDn)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.offsetMsecUpDn)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.offsetSecUpDn)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.offsetMinUpDn)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.offsetHrUpDn)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
