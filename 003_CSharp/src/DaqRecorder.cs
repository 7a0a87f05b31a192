namespace CSharp
{
    using System;
    using System.IO;
    using System.Threading;
    using System.Windows.Forms;
    using hsi;

    internal class DaqRecorder
    {
        [STAThread]
        private static void Main(string[] args)
        {
            // create engine object for accessing the DaqX modules
            IEngine engineInstance = new EngineInstanceClass();
            // The module list is refreshed before it is read, so it includes only modules
            // connected right now.
            IModulesInfo modInfo = engineInstance.ModulesInfo;
            // update ModulesInfo list to include only modules that are connected at present moment
            modInfo.UsbUpdate();
            // Check that there is at least one DaqX module connected
            if (modInfo.Count == 0)
            {
                // The tool exits here when no modules are present, before any I/O object is
                // created.
                Console.WriteLine("No modules found, press enter to quit.");
                Console.ReadLine();
                return;
            }
            // write to the console the list of connected modules
            for (int i = 0; i < modInfo.Count; i++)
            {
                Console.WriteLine("Connected module:- " + modInfo[i].SerialString);
            }
            // Only the first module listed is set up and recorded.
            string sModName = modInfo[0].SerialString;
            // create Module I/O object for onboard Daq operations
            IDaqIo modIo = (IDaqIo)engineInstance.CreateIo(sModName);
            // analog inputs configured for standard operation,
            // reads one sample per channel per time slot,
            // 100 microsecond scan, 10ms record (100 scans)
            ModuleSetup_1(modIo);
            // Start Data acquisition
            modIo.Start(null);
            // Wait for the Daq operation to complete
            while (modIo.State != DaqState.DaqStop)
            {
                // do somthing else here while module runs asynchronously
            }
            // Allow time for sampled data to be transfered to PC
            Thread.Sleep(500);
            // Read data from the module and write it to a csv file in the application's folder
            DecodeWriteToFile(modIo, Application.StartupPath + "\\" + sModName + "_1.csv");

            // analog inputs configured for custom channel list settings,
            // reads samples of several inputs with different timings, 
            // 100 microsecond scan, 10ms record (100 scans)
            ModuleSetup_2(modIo);
            // Start Data acquisition
            modIo.Start(null);
            // Wait for the Daq operation to complete
            while (modIo.State != DaqState.DaqStop)
            {
                // do somthing else here while module runs asynchronously
            }
            // Allow time for sampled data to be transfered to PC
            Thread.Sleep(500);
            // Read data from the module and write it to a csv file in the application's folder
            DecodeWriteToFile(modIo, Application.StartupPath + "\\" + sModName + "_2.csv");

            // Both recordings are complete and their files are written by this point.
            Console.WriteLine("Finished, press Enter to quit.");
            Console.ReadLine();
        }

        /// <summary>
        /// read data and decode it into a text file (.csv format)
        /// </summary>
        /// <param name="theModIo">module IO object for management acquisition of data</param>
        /// <param name="theFileName">target name of file (including enclosing directory)</param>
        private static void DecodeWriteToFile(IDaqIo theModIo, string theFileName)
        {
            // read data from the module into an IDaqData object
            IDaqData AllData = theModIo.GetData();
            // Count is the number of scan records, and each record decodes to one row per time
            // slot.
            int anumberofmeasurements = AllData.Count;
            // get a snap shot of the data (as array of 16 bit unsigned ints), stored in packed array 
            // each component of the packed array is a time stamp part, a measurement from an analog channel or the digital inputs
            ushort[] PackMeas = AllData.GetRawData();
            IDaqInfo Info = theModIo.Info;
            int numAnalogchannels = Info.AnalogChannels.Count;
            int numTimeSlots = Info.TimeSlotsCount;
            IDaqConfig Config = theModIo.Config;
            int inputdio;
            // Stored as 0 or 1 because it is added straight into the per-slot word count.
            if (Config.Dio.InputEnable == true)
            {
                inputdio = 1;
            }
            else
            {
                inputdio = 0;
            }

            //inputs are at most the channels times the time slots 
            int numInputs = numAnalogchannels * numTimeSlots;
            // index array for finding which decoded input each used channel of each time slot relates to
            int[][] PackedIndex = new int[numTimeSlots][];
            for (int i = 0; i < numTimeSlots; i++)
            {
                PackedIndex[i] = new int[numAnalogchannels];
            }
            int recordsaved = 0;
            // decode information for the inputs and timeslots are placed in this array                               
            DecodedData[] AllDecodedData = new DecodedData[numInputs];
            int measurementnumber = 0;
            // calibration table, 2 values for each analog input: Mult and offset respectively
            double[] Calibr = new double[8];
            // get the calibration factors to convert from 16 bit to true decimal equivalent
            Calibr = theModIo.GetCurrentCalibration();
            // For each analog channel record the timeslots used and check whether they are the same as an existing input. If not, save the information as a new input 
            for (int ch = 0; ch < numAnalogchannels; ch++)
            {
                // Channels set to AnalogNotUsed take no column and no packed word.
                if (Config.AnalogChannels[ch].Mode != DaqAnalogChannelMode.AnalogNotUsed)
                {
                    for (int ts = 0; ts < numTimeSlots; ts++)
                    {
                        int Inp = Config.AnalogChannels[ch].TimeSlots[ts].Input;
                        int in_use = -1;
                        // The same channel and input pair on several time slots shares one output
                        // column. Setup 1 gives 4 columns; setup 2 gives 1 + 2 + 4 = 7.
                        for (int sw = 0; sw < measurementnumber; sw++)
                        {
                            if (AllDecodedData[sw].ChannelNum == ch && AllDecodedData[sw].InputNum == Inp)
                            {
                                in_use = sw;
                                break;
                            }
                        }
                        if (in_use < 0) // new input
                        {
                            AllDecodedData[measurementnumber].ChannelNum = ch;
                            AllDecodedData[measurementnumber].InputNum = Inp;
                            // Calibration holds a multiplier and offset pair per channel, at
                            // indexes ch*2 and ch*2+1. Channel 2 uses entries 4 and 5, so all
                            // inputs on one channel share that channel's pair.
                            AllDecodedData[measurementnumber].Mult = Calibr[ch * 2];
                            AllDecodedData[measurementnumber].Offset = Calibr[(ch * 2) + 1];
                            in_use = measurementnumber;
                            measurementnumber++;
                        }
                        // Indexed by the order of used channels, not by channel number, because
                        // unused channels produce no word in the packed data. In setup 2, channel
                        // 3 is skipped, so positions 0 to 2 cover channels 0 to 2.
                        PackedIndex[ts][recordsaved] = in_use;
                    }
                    // Counts only used channels, so it equals the number of analog words in each
                    // time slot.
                    recordsaved++;
                }
            }
            //next combine the results into a text file. File format is comma-delimited columns (ie can be imported as a .csv spreadsheet)
            StreamWriter mStream = new StreamWriter(theFileName);
            // The header and rows go both to the file and to the console, so the two outputs stay
            // identical.
            mStream.Write("Time (ns),");
            Console.Write("Time (ns),");
            for (int n = 0; n < measurementnumber; n++)
            {
                mStream.Write("Chan" + AllDecodedData[n].ChannelNum.ToString() + "/Inp" + AllDecodedData[n].InputNum.ToString() + ",");
                Console.Write("Chan" + AllDecodedData[n].ChannelNum.ToString() + "/Inp" + AllDecodedData[n].InputNum.ToString() + ",");
            }
            // This column is written only when digitals are enabled, which keeps the header
            // aligned with the data rows.
            if (inputdio > 0)
            {
                mStream.Write("Digitals");
                Console.Write("Digitals");
            }
            mStream.WriteLine();
            Console.WriteLine();

            //Each block of data packed in PackMeas is as follows:-
            //time stamp as 2 ushort components ie the timestamp is 32 bits. 
            //then for each time slot 1 ushort component per used analog channel, followed by the digitals if enabled
            //time spacing between time slot samples is sampling period divided by number of time slots (4)

            int cycleSize = recordsaved + inputdio;
            // Each record is two timestamp words plus, per time slot, one word per used channel
            // and one digital word if enabled. With setup 1 that is 2 + 4 * 4 = 18 words; with
            // setup 2 (three used channels, no digitals) it is 2 + 3 * 4 = 14.
            int packetsize = 2 + cycleSize * numTimeSlots;
            // With AcquisitionCyclesCount 100 and four slots, this yields 400 data rows.
            for (int c = 0; c < anumberofmeasurements; c++)
            {
                // c counts records from the start of the raw array, and each record is packetsize
                // words long.
                long Base = c * packetsize;
                // The high word comes first in the record, so it is shifted up 16 bits and the low
                // word is added.
                int timestamp = (PackMeas[Base] << 16) + PackMeas[Base + 1];
                for (int ts = 0; ts < numTimeSlots; ts++)
                {
                    // The slot time is the scan time plus a quarter period per slot, which matches
                    // the four slots set up here. For example, timestamp 3, period 100000 and slot
                    // 2 give 300000 + 50000 = 350000 ns.
                    double timeoffset = ((ulong)(long)(timestamp * theModIo.Config.SamplePeriod + ts * theModIo.Config.SamplePeriod / 4));
                    mStream.Write(timeoffset.ToString() + ",");
                    Console.Write(timeoffset.ToString() + ",");

                    for (int n = 0; n < measurementnumber; n++)
                    {
                        // -1 marks a column not sampled in this time slot, so its cell is left
                        // empty. TempValue is a long, so -1 never collides with a raw reading (0
                        // to 65535).
                        AllDecodedData[n].TempValue = -1;
                    }
                    for (int ch = 0; ch < recordsaved; ch++)
                    {
                        // Within a slot, the words follow the used-channel order, after the two
                        // timestamp words and the earlier slots.
                        AllDecodedData[PackedIndex[ts][ch]].TempValue = PackMeas[Base + 2 + cycleSize * ts + ch];
                    }
                    for (int n = 0; n < measurementnumber; n++)
                    {
                        if (AllDecodedData[n].TempValue < 0)
                        {
                            mStream.Write(",");
                            Console.Write(",");
                        }
                        else
                        {
                            // Raw count times the multiplier plus the offset gives volts, using
                            // the channel's calibration pair.
                            double VoltVal = (AllDecodedData[n].TempValue) * AllDecodedData[n].Mult + AllDecodedData[n].Offset;
                            mStream.Write(VoltVal.ToString() + ",");
                            Console.Write(VoltVal.ToString() + ",");
                        }
                    }
                    if (inputdio > 0)
                    {
                        // The digital word follows the analog words of the same slot.
                        ushort val = PackMeas[Base + 2 + cycleSize * ts + recordsaved];
                        mStream.Write(val.ToString());
                        Console.Write(val.ToString());
                    }
                    mStream.WriteLine();
                    Console.WriteLine();
                }
            }
            mStream.Close();
        }

        /// <summary>
        /// all four analog inputs configured for standard mode operation (individual channel settings)
        /// single input per channel on every time slot
        /// </summary>
        /// <param name="theModIo"></param>
        private static void ModuleSetup_1(IDaqIo theModIo)
        {
            // Configure acquisition operation:
            // Set sampling period to 100000 ns
            theModIo.Config.SamplePeriod = 100000;
            // Set acquisition to record a set number of readings mode (no repeats)
            theModIo.Config.AcquisitionMode = 1;
            // Set number of scans to 100
            theModIo.Config.AcquisitionCyclesCount = 100;
            // Disable digital input acquisition
            theModIo.Config.Dio.InputEnable = false;

            // Set each analog channels mode and gain
            IDaqAnalogChannelConfig Config = theModIo.Config.AnalogChannels[0];
            // Setup 1 samples input 0 of every channel on all four slots, so each channel gets one
            // column with a value in every row.
            Config.Mode = DaqAnalogChannelMode.AnalogIndividualWithGainRanging;
            Config.GainSetting = 0;
            // same input on all 4 time slots
            Config.TimeSlots[0].Input = 0;
            Config.TimeSlots[1].Input = 0;
            Config.TimeSlots[2].Input = 0;
            Config.TimeSlots[3].Input = 0;

            Config = theModIo.Config.AnalogChannels[1];
            Config.Mode = DaqAnalogChannelMode.AnalogIndividualWithGainRanging;
            Config.GainSetting = 0;
            Config.TimeSlots[0].Input = 0;
            Config.TimeSlots[1].Input = 0;
            Config.TimeSlots[2].Input = 0;
            Config.TimeSlots[3].Input = 0;

            Config = theModIo.Config.AnalogChannels[2];
            Config.Mode = DaqAnalogChannelMode.AnalogIndividualWithGainRanging;
            Config.GainSetting = 0;
            Config.TimeSlots[0].Input = 0;
            Config.TimeSlots[1].Input = 0;
            Config.TimeSlots[2].Input = 0;
            Config.TimeSlots[3].Input = 0;

            Config = theModIo.Config.AnalogChannels[3];
            Config.Mode = DaqAnalogChannelMode.AnalogIndividualWithGainRanging;
            Config.GainSetting = 0;
            Config.TimeSlots[0].Input = 0;
            Config.TimeSlots[1].Input = 0;
            Config.TimeSlots[2].Input = 0;
            Config.TimeSlots[3].Input = 0;
        }

        /// <summary>
        /// analog inputs configured for custom settings
        /// reconfigures the inputs sampled on each time slot
        /// </summary>
        /// <param name="theModIo"></param>
        private static void ModuleSetup_2(IDaqIo theModIo)
        {
            // Configure acquisition operation:
            // Set sampling period to 100000 ns
            theModIo.Config.SamplePeriod = 100000;
            // Set acquisition to record a set number of readings mode (no repeats)
            theModIo.Config.AcquisitionMode = 1;
            // Set number of scans to 100
            theModIo.Config.AcquisitionCyclesCount = 100;
            // Disable digital input acquisition
            theModIo.Config.Dio.InputEnable = false;

            // Set each analog channels mode and gain
            // Channel 0 configuration
            IDaqAnalogChannelConfig Config = theModIo.Config.AnalogChannels[0];
            Config.Mode = DaqAnalogChannelMode.AnalogIndividualWithGainRanging;
            Config.GainSetting = 0;
            // Same input on all timeslots
            Config.TimeSlots[0].Input = 0;
            Config.TimeSlots[1].Input = 0;
            Config.TimeSlots[2].Input = 0;
            Config.TimeSlots[3].Input = 0;

            // Channel 1 configuration
            Config = theModIo.Config.AnalogChannels[1];
            Config.Mode = DaqAnalogChannelMode.AnalogIndividualWithGainRanging;
            Config.GainSetting = 0;
            // Input 1 on timeslot 1 and 3
            Config.TimeSlots[0].Input = 0;
            // Setup 2 alternates inputs 0 and 1 on this channel, so each of its two columns is
            // filled only on every other row.
            Config.TimeSlots[1].Input = 1;
            Config.TimeSlots[2].Input = 0;
            Config.TimeSlots[3].Input = 1;

            // Channel 2 configuration
            Config = theModIo.Config.AnalogChannels[2];
            Config.Mode = DaqAnalogChannelMode.AnalogIndividualWithGainRanging;
            Config.GainSetting = 0;
            // Different input on every timeslot
            Config.TimeSlots[0].Input = 0;
            // This channel uses a different input on each slot, so each of its four columns has a
            // value on one row in four.
            Config.TimeSlots[1].Input = 1;
            Config.TimeSlots[2].Input = 2;
            Config.TimeSlots[3].Input = 3;

            // Channel 3 configuration unused. It is better to disable unused channels rather than use extra bandwidth
            Config = theModIo.Config.AnalogChannels[3];
            // Marking the channel unused removes its words from every record, so the decoder sees
            // three channels per slot.
            Config.Mode = DaqAnalogChannelMode.AnalogNotUsed;
            Config.GainSetting = 0;
            Config.TimeSlots[0].Input = 0;
            Config.TimeSlots[1].Input = 0;
            Config.TimeSlots[2].Input = 0;
            Config.TimeSlots[3].Input = 0;
        }

        private struct DecodedData
        {
            public int ChannelNum;
            public int InputNum;
            public long TempValue;
            public double Mult;
            public double Offset;
        }
    }
}
