/*
 * Keeps program-wide settings: fixed names, file-dialog filters and paths, plus saved defaults (a
 * data folder and four recent project names) held in an XML file in the local application-data
 * folder. The constructor loads that file once and keeps blank defaults if it is missing or
 * unreadable. SetLastProj and SetDataDir change the in-memory copy and rewrite the whole file at
 * once, while the DataDir getter can change the in-memory folder without saving it. A nested
 * holder times sync start and stop, and a binder limits which types a log reader may create.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Com.Ixtabex
{
    /// <summary>
    /// Used through Instance. The constructor is public, so any further instance loads its own copy
    /// of the saved defaults but shares showInternalOptions.
    /// </summary>
    public sealed class CommonSettings
    {
        /// <summary>
        /// Compile-time copies of the texts that CsvFileFilter and DiagnosticsLogFile return,
        /// usable without an instance; the filter is in the file-dialog form description|pattern.
        /// </summary>
        public const string csvFileFilter = "Excel text file (*.csv)|*.csv";
        public const string diagnosticsLogFile = "diagnostics_log.xml";
        private CommonSettings.DefaultValues savedDefaults;
        public CommonSettings.SyncSettings syncSettings;
        /// <summary>
        /// Static initializers run in textual order, so this path is set before Instance, declared
        /// further down, runs the constructor that reads it. Moving Instance above this line would
        /// leave the path null at that moment.
        /// </summary>
        private static string defaultsFile = (Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Ixtabex\\controlcenterdefaults.xml");
        /// <summary>
        /// Static, so every instance sees the value set through SetShowInternalOptions; it is never
        /// written to the defaults file.
        /// </summary>
        private static bool showInternalOptions = false;
        public CommonSettings()
        {
            this.savedDefaults = new CommonSettings.DefaultValues();
            CommonSettings.DefaultValues defaultValues = this.ReadDefaults(CommonSettings.defaultsFile);
            if (defaultValues != null)
            {
                this.savedDefaults = defaultValues;
            }
            this.syncSettings = new CommonSettings.SyncSettings();
        }
        public static string GettingStartedManualFileName
        {
            get
            {
                return "USB-inSync - Getting Started*.pdf";
            }
        }
        public string BinaryFileFilter
        {
            get
            {
                return "Data Acquisition Binary file (*.dab)|*.dab";
            }
        }
        public string CsvFileFilter
        {
            get
            {
                return "Excel text file (*.csv)|*.csv";
            }
        }
        public string DiagnosticsLogFile
        {
            get
            {
                return "diagnostics_log.xml";
            }
        }
        public string IxtaBexEMailAddr
        {
            get
            {
                return "sales@vendor.example";
            }
        }
        public string IxtaBexWebAddr
        {
            get
            {
                return "www.vendor.example";
            }
        }
        public string ComServerProgID
        {
            get
            {
                return "ixtabex_com_sync.System";
            }
        }
        private string[] DriverFiles
        {
            get
            {
                return this.driverFiles;
            }
        }
        public string[] driverFiles = new string[] {"MHinSync_l.sys", "daq2500g2_l.sys", "legato_l.sys",
			"MHinSync_r.sys", "daq2500g2_r.sys", "legato_r.sys"};
        public string ProjFilter = "ControlCenter project files (*.fpr)|*.fpr";
        /// <summary>
        /// Position 0 is the most recent project. An index outside the stored array gives an empty
        /// string rather than throwing.
        /// </summary>
        public string LastProj(int theProjIndex)
        {
            string result = "";
            if (theProjIndex >= 0 && theProjIndex < this.savedDefaults.lastProjName.Length)
            {
                result = this.savedDefaults.lastProjName[theProjIndex];
            }
            return result;
        }
        /// <summary>
        /// Returns a wildcard pattern such as "...\Ixtabex\*.fpr" on success, but only the bare
        /// folder after a creation failure, so callers get two different shapes.
        /// </summary>
        public string DefaultProj()
        {
            string text = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Ixtabex";
            try
            {
                if (!Directory.Exists(text))
                {
                    Directory.CreateDirectory(text);
                }
                text += "\\*.fpr";
            }
            catch
            {
                MessageBox.Show("Error creating directory '" + text + "'", "Error");
                text = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Ixtabex";
            }
            return text;
        }
        /// <summary>
        /// Moves theFileName to the front of the recent list and saves. A listed name shifts the
        /// entries above its old slot down one: [a,b,c,d] with c gives [c,a,b,d]. An unlisted name
        /// uses slot 3, so the oldest drops out: [a,b,c,d] with e gives [e,a,b,c]. If the name
        /// appears twice, the last match wins. Write errors are not caught here.
        /// </summary>
        public bool SetLastProj(string theFileName)
        {
            int slot = 3;
            for (int i = 0; i < this.savedDefaults.lastProjName.Length; i++)
            {
                if (theFileName == this.savedDefaults.lastProjName[i])
                {
                    slot = i;
                }
            }
            for (int j = slot; j > 0; j--)
            {
                this.savedDefaults.lastProjName[j] = this.savedDefaults.lastProjName[j - 1];
            }
            this.savedDefaults.lastProjName[0] = theFileName;
            this.WriteDefaults(CommonSettings.defaultsFile, this.savedDefaults);
            return true;
        }
        public void SetShowInternalOptions(bool show)
        {
            CommonSettings.showInternalOptions = show;
        }
        public bool ShowInternalOptions
        {
            get
            {
                return CommonSettings.showInternalOptions;
            }
        }
        /// <summary>
        /// An empty saved folder becomes the default folder under the user's documents folder, and
        /// a missing folder is created. If creation fails, a message box is shown and the default
        /// is used. Changes stay in memory until SetLastProj or SetDataDir next saves.
        /// </summary>
        public string DataDir
        {
            get
            {
                if (this.savedDefaults.dataDir == "")
                {
                    this.savedDefaults.dataDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Ixtabex";
                }
                try
                {
                    if (!Directory.Exists(this.savedDefaults.dataDir))
                    {
                        Directory.CreateDirectory(this.savedDefaults.dataDir);
                    }
                }
                catch
                {
                    MessageBox.Show("Error creating directory '" + this.savedDefaults.dataDir + "'", "Error");
                    this.savedDefaults.dataDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Ixtabex";
                }
                return this.savedDefaults.dataDir;
            }
        }
        /// <summary>
        /// Returns false only when this call created the default folder. It returns true when the
        /// folder already existed or when creating it threw.
        /// </summary>
        public bool CreateDataDir()
        {
            string text = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Ixtabex";
            bool result;
            try
            {
                if (!Directory.Exists(text))
                {
                    Directory.CreateDirectory(text);
                    result = false;
                }
                else
                {
                    result = true;
                }
            }
            catch
            {
                result = true;
            }
            return result;
        }
        /// <summary>
        /// Takes a file path, creates its folder if needed, stores that folder as the data folder
        /// and saves. A bare name such as data.csv has an empty folder part, so it returns false
        /// with nothing changed.
        /// </summary>
        public bool SetDataDir(string theFileName)
        {
            bool result;
            string directoryName = Path.GetDirectoryName(theFileName);
            if (directoryName != "")
            {
                try
                {
                    if (!Directory.Exists(directoryName))
                    {
                        Directory.CreateDirectory(directoryName);
                    }
                    this.savedDefaults.dataDir = directoryName;
                    this.WriteDefaults(CommonSettings.defaultsFile, this.savedDefaults);
                    result = true;
                }
                catch
                {
                    MessageBox.Show("Error creating directory '" + this.savedDefaults.dataDir + "'", "Error");
                    result = false;
                }
            }
            else
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// A bare name gets DataDir prefixed. A path whose folder exists is returned unchanged, and
        /// that folder becomes the saved data folder. A path whose folder does not exist is
        /// appended whole: sub\a.csv with no sub folder becomes DataDir\sub\a.csv. A relative
        /// folder is checked against the process's current directory.
        /// </summary>
        public string CheckAppendDataDir(string theFileName)
        {
            string directoryName = Path.GetDirectoryName(theFileName);
            string result;
            if (directoryName == "")
            {
                result = this.DataDir + "\\" + theFileName;
            }
            else
            {
                if (Directory.Exists(directoryName))
                {
                    this.SetDataDir(theFileName);
                    result = theFileName;
                }
                else
                {
                    result = this.DataDir + "\\" + theFileName;
                }
            }
            return result;
        }
        /// <summary>
        /// Searches a doc folder beside the start-up folder, so C:\App\bin gives C:\App\doc.
        /// theFileName may hold wildcards. Matches are sorted and the last is returned: with Guide
        /// 1.pdf and Guide 2.pdf it returns the second.
        /// </summary>
        public string MapDocDir(string theFileName)
        {
            string path = Application.StartupPath;
            int lastSlash = path.LastIndexOf("\\");
            if (lastSlash >= 0)
            {
                path = path.Substring(0, lastSlash);
            }
            path += "\\doc";
            string[] files = Directory.Exists(path) ? Directory.GetFiles(path, theFileName) : new string[0];
            Array.Sort<string>(files);
            string result;
            if (files.Length == 0)
            {
                // With no folder or no match the composed path is returned even though no such file exists.
                result = path + "\\" + theFileName;
            }
            else
            {
                result = files[files.Length - 1];
            }
            return result;
        }
        /// <summary>
        /// Checks the start-up folder and then up to three parents, four checks in all. An empty
        /// string means none held the file, or the drive root was reached first.
        /// </summary>
        public string ConfigFileName()
        {
            string fileName = "\\controlcenter_config.xml";
            string path = Application.StartupPath;
            for (int i = 0; i < 4; i++)
            {
                if (File.Exists(path + fileName))
                {
                    return path + fileName;
                }
                DirectoryInfo parent = Directory.GetParent(path);
                if (parent == null)
                {
                    return "";
                }
                path = parent.FullName;
            }
            return "";
        }
        /// <summary>
        /// Returns null when the file is missing, or when reading or parsing fails after the error
        /// text is shown; the constructor then keeps its blank defaults.
        /// </summary>
        private CommonSettings.DefaultValues ReadDefaults(string theFileName)
        {
            CommonSettings.DefaultValues result;
            try
            {
                if (!File.Exists(theFileName))
                {
                    result = null;
                }
                else
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(CommonSettings.DefaultValues));
                    using (FileStream fileStream = new FileStream(theFileName, FileMode.Open))
                    {
                        result = (CommonSettings.DefaultValues)xmlSerializer.Deserialize(fileStream);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(":-\n" + ex.Message);
                result = null;
            }
            return result;
        }
        /// <summary>
        /// Creates the folder when missing, then overwrites the file with the serialized defaults.
        /// Exceptions reach the caller: SetDataDir catches them and SetLastProj does not.
        /// </summary>
        private void WriteDefaults(string theFileName, CommonSettings.DefaultValues dv)
        {
            string directoryName = Path.GetDirectoryName(theFileName);
            if (!Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(CommonSettings.DefaultValues));
            TextWriter textWriter = new StreamWriter(theFileName);
            xmlSerializer.Serialize(textWriter, dv);
            textWriter.Close();
        }
        /// <summary>
        /// The saved file's shape: dataDir is an attribute of the root and lastProjName is an Items
        /// list. The four empty entries are the starting list that SetLastProj's fixed slot 3
        /// counts on.
        /// </summary>
        [XmlRoot("DefaultValues", IsNullable = false)]
        public class DefaultValues
        {
            [XmlAttribute]
            public string dataDir = "";
            [XmlArray("Items")]
            public string[] lastProjName = new string[]
			{
				"",
				"",
				"",
				""
			};
        }
        /// <summary>
        /// A four-state machine in which starting and stopping end by elapsed time, not by a call.
        /// The running state is reached only when SyncState() finds the delay has passed.
        /// </summary>
        public class SyncSettings
        {
            public enum SyncStateEnum
            {
                syncStopped, 
                syncStarting, 
                syncRunning, 
                syncStopping
            }
            private CommonSettings.SyncSettings.SyncStateEnum syncState;
            private DateTime syncTime;
            private double syncTransitionDelay = 1.5;
            public SyncSettings()
            {
                this.syncState = CommonSettings.SyncSettings.SyncStateEnum.syncStopped;
            }
            public void SetSyncStarting()
            {
                this.syncState = CommonSettings.SyncSettings.SyncStateEnum.syncStarting;
                this.syncTime = DateTime.Now;
            }
            public void SetSyncStopping()
            {
                this.syncState = CommonSettings.SyncSettings.SyncStateEnum.syncStopping;
                this.syncTime = DateTime.Now;
            }
            /// <summary>
            /// Forces stopped only from running or stopped; a start or stop still within its delay
            /// is left to finish.
            /// </summary>
            public void ResetSyncState()
            {
                if (this.syncState != CommonSettings.SyncSettings.SyncStateEnum.syncStarting && this.syncState != CommonSettings.SyncSettings.SyncStateEnum.syncStopping)
                {
                    this.syncState = CommonSettings.SyncSettings.SyncStateEnum.syncStopped;
                }
            }
            /// <summary>
            /// Polling is what advances the state. If started at t, a call at t+1.0 s still gives
            /// starting and a call at t+1.6 s gives running. A state moved to running by the first
            /// check is not touched by the second.
            /// </summary>
            public CommonSettings.SyncSettings.SyncStateEnum SyncState()
            {
                if (this.syncState == CommonSettings.SyncSettings.SyncStateEnum.syncStarting)
                {
                    DateTime now = DateTime.Now;
                    TimeSpan timeSpan = now.Subtract(this.syncTime);
                    if (timeSpan.TotalSeconds > this.syncTransitionDelay)
                    {
                        this.syncState = CommonSettings.SyncSettings.SyncStateEnum.syncRunning;
                    }
                }
                if (this.syncState == CommonSettings.SyncSettings.SyncStateEnum.syncStopping)
                {
                    TimeSpan timeSpan = DateTime.Now.Subtract(this.syncTime);
                    if (timeSpan.TotalSeconds > this.syncTransitionDelay)
                    {
                        this.syncState = CommonSettings.SyncSettings.SyncStateEnum.syncStopped;
                    }
                }
                return this.syncState;
            }
        }
        /// <summary>
        /// Built during the class's static initialization, which reads the defaults file at that
        /// point.
        /// </summary>
        public static readonly CommonSettings Instance = new CommonSettings();
    }
    /// <summary>
    /// Records the module type and version, the running application's product name and version, and
    /// the local time the header was made.
    /// </summary>
    [Serializable]
    public class GlobalFileHeader
    {
        public string modType;
        public int modVer;
        public string appName;
        public string appVer;
        public DateTime createdDate;
        public GlobalFileHeader(string theModType, int theModVer)
        {
            this.modType = theModType;
            this.modVer = theModVer;
            this.appName = Application.ProductName;
            this.appVer = Application.ProductVersion;
            this.createdDate = DateTime.Now;
        }
    }
    /// <summary>
    /// Lets the formatter that reads a log file make only this program's own types, which are all
    /// that a log file holds; a file from elsewhere that names any other type is refused.
    /// </summary>
    public class LogFileBinder : System.Runtime.Serialization.SerializationBinder
    {
        /// <summary>
        /// assemblyName is ignored and typeName is looked up only in this binder's own assembly. A
        /// name not found there throws rather than returning null, which stops deserialization.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = typeof(LogFileBinder).Assembly.GetType(typeName);
            if (type == null)
                throw new System.Runtime.Serialization.SerializationException("Not a log file type: " + typeName);
            return type;
        }
    }
}
