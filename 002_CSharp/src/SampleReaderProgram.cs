using System;
using hsi;

namespace CSharp
{
	// This is a demo of how to utilize hsio library using IDAQ interface.
	internal class SampleReaderProgram
	{
		[STAThread]
		private static void Main(string[] args)
		{
			try
			{
				// Get an instance of high speed engine
				IEngine engine = new EngineInstanceClass();
				IModulesInfo modules = engine.ModulesInfo;

				// This is a must call method to connect a USB module
				modules.UsbUpdate();

				// Print the list of connected modules to the console.
				for (int i = 0; i < modules.Count; i++)
				{
					Console.WriteLine("Connected modules:- " + modules[i].SerialString);
				}

				// Get user input for the target module
				Console.Write("Enter target module serial number: ");
				string s = Console.ReadLine();

				// Cast an IDAQ interface on the top of IIo object which is a base class for input and output targets
				IDaqDevice io = (IDaqDevice)engine.CreateIo(s);

				// Do a basic configuration
				// Set the sample period to 100us
				// Total of 100 acquisition cycles.
				io.Config.SamplePeriod = 100000; // 100us
				io.Config.AcquisitionMode = DaqAcquisitionMode.Finite; // finite
				io.Config.AcquisitionCyclesCount = 100; // Set the total count to 100 acqusiition cycles
				io.Config.Dio.InputEnable = false; // Disable DIO

				// Create a 2D array to hold the raw data for post processing
				int[,] analogData = new int[4, io.Config.AcquisitionCyclesCount * 4]; // 4 channels and 4 time slots per cycle

				// Create an array to hold the timestamps
				ulong[] timesStamps = new ulong[io.Config.AcquisitionCyclesCount * 4]; // 4 time slots per cycle

				// Configure all analog input channels
				for (int i = 0; i < 4; i++)
				{
					IDaqAnalogChannelConfig ch = io.Config.AnalogChannels[i];
					ch.Mode = DaqAnalogChannelMode.Sigle;
					ch.GainSetting = 0; // x1 gain
					// Configure all four time slots for each channel
					for (int j = 0; j < 4; j++)
					{
						ch.TimeSlots[j].Input = 0;
					}
				}

				// Start the acquisition
				io.Start(null);

				do
				{
					// Wait until the state change to Idle which indicates the acqusition has been completed
				} while (io.State != DaqState.Idle);

				IDaqData data = null;

				// Get the last buffer, the last buffer isn't guaranteed to be released at the end of acquistion.
				do
				{
					// Pausing between polls gives the driver time to release the final buffer.
					System.Threading.Thread.Sleep(10);
					data = io.GetData();
				} while (data == null);

				ushort[] rawData = data.GetRawData();
				double[] calibrationData = new double[8];
				calibrationData = io.GetCurrentCalibration();

				// Extract the analog data and order it.
				int analogByteLength = 18;
				// Counts time slots across all records, so it indexes both analogData columns and
				// timesStamps.
				int rawDataIndex = 0;
				for (int i = 0; i < data.Count; i++)
				{
					// Each record is 18 words: a 32-bit timestamp split into high and low 16-bit
					// words, then 16 analog values (4 time slots × 4 channels).
					int timestamp = ((int)rawData[i * analogByteLength] << 16) + rawData[i * analogByteLength + 1];

					for (int j = 0; j < 4; j++)
					{
						for (int k = 0; k < 4; k++)
						{
							// Within a record, each slot's four channel values are adjacent. For
							// example, record 1, slot 2, channel 3 reads word 18 + 2 + 8 + 3 = 31.
							analogData[k, rawDataIndex] = rawData[i * analogByteLength + 2 + (j * 4) + k];
						}
						// The timestamp counts sample periods, and each slot is a quarter period
						// later. With 100000 ns, timestamp 5 and slot 2 give 500000 + 50000 =
						// 550000 ns.
						timesStamps[rawDataIndex] = (ulong)(timestamp * io.Config.SamplePeriod + j * io.Config.SamplePeriod / 4);
						rawDataIndex++;
					}
				}

				// Print the analog data after calibrating to the console
				for (int i = 0; i < timesStamps.Length; i++)
				{
					// Apply the calibration factor provided by the driver to calclate real value in volts
					double c1 = analogData[0, i] * calibrationData[0] + calibrationData[1];
					// Calibration holds a gain and offset pair per channel: entries 2k and 2k+1
					// belong to channel k.
					double c2 = analogData[1, i] * calibrationData[2] + calibrationData[3];
					double c3 = analogData[2, i] * calibrationData[4] + calibrationData[5];
					double c4 = analogData[3, i] * calibrationData[6] + calibrationData[7];
					Console.WriteLine("Time (ns): " + timesStamps[i] + ", " + c1.ToString("#0.00") + ", " + c2.ToString("#0.00") + ", " + c3.ToString("#0.00") + ", " + c4.ToString("#0.00"));
				}
			}
			catch (Exception ex)
			{
				// Any failure from setup to printing lands here, and the program still waits for
				// Enter.
				Console.WriteLine(ex.ToString());
			}

			Console.WriteLine("Finished, press Enter to quit.");
			Console.ReadLine();
		}
	}
}
