/*
 * Holds application-wide options and run state: exchange XML paths, crude code lists, a model
 * folder and name, a timing log, and a keyed store of setting objects. SetPimsModelPathAndName
 * derives PimsModelPath and PimsModelName from ASSAYXToValvariaXml, and GetPimsModelSaveCaseName
 * returns text only after both are set. RecordCurrentTime and InsertTimeLogRecord fill _timeLog,
 * which WriteLogToFile writes to the temp folder with the gap between neighbouring entries. The
 * constructor seeds four data object keys. BackupSetting writes each non-null one, plus a JSON
 * Option.set, as .set files under TempPath, and RestoreSetting reads those files back into the
 * keys that already exist.
 */
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.Json;
using System.Linq;

namespace BelneLia.TorroRex.ShellComponent
{
    public class VALVARIAOptions : IValvariaOptions
    {
        private VALVARIARunMode _runMode;
        private int _MolecularMethodNodeFlag;
        /// <summary>
        /// Filled on first read of CustomerPath while empty, then cached.
        /// </summary>
        private string _customerPath;
        private string _pimsModelPath = string.Empty;
        private List<string> _ExistingAssaysPIMSCrudeCodeLst = new List<string>();
        private List<string> _ExistingOtherPIMSCrudeCodeLst = new List<string>();
        private List<string> _CurrrentPIMSCrudeCodeListInSetup = new List<string>();
        private string _currentPimsBranch = string.Empty;
        private string _PIMSModelDisplayName = string.Empty;
        private int maxRecentCasesNum = 10;
        private double _plotSymbolScale = 1.5;
        /// <summary>
        /// Entries are kept in list order, not sorted by time; WriteLogToFile measures each entry
        /// against the one before it.
        /// </summary>
        public List<KeyValuePair<DateTime, string>> _timeLog = new List<KeyValuePair<DateTime, string>>();
        private double _evaluationSSR = 4000;
        private double _BasicSetupSSR = 3500;
        /// <summary>
        /// Holds setting objects by name; BackupSetting and RestoreSetting only handle the names
        /// present here.
        /// </summary>
        private Dictionary<string, object> _dataObjects = new Dictionary<string, object>();

        public VALVARIAOptions()
        {
            // Seeding the keys here lets RestoreSetting, which only fills existing keys, load
            // their files on a fresh instance.
            InitializeDataObject();
        }

        public bool IsDebugEnvironment { get; set; }

        #region Profile/Option/model data

        public bool IsAutoMation { get; set; }

        public string ASSAYXToValvariaXml { get; set; }

        public string ASSAYXFromValvariaXml { get; set; }

        public string BUYToValvariaXml { get; set; }

        public string BUYFromValvariaXml { get; set; }

        public string CRDDISTLToValvariaXml { get; set; }

        public string CRDDISTLFromValvariaXml { get; set; }

        public string PimsValvariaMappingDataXml { get; set; }

        public string PimsValvariaMessageDataXml { get; set; }

        /// <summary>
        /// the folder name of   Pims Model
        /// </summary>
        public string PimsModelPath
        {
            get
            {
                return _pimsModelPath;
            }
            set
            {
                _pimsModelPath = value;
            }
        }

        public string ScdCalculationPath { get; set; }

        public string PimsModelName { get; set; }

        public List<string> ExistingAssaysPIMSCrudeCodeLst
        { get => _ExistingAssaysPIMSCrudeCodeLst; set => _ExistingAssaysPIMSCrudeCodeLst = value; }

        public List<string> ExistingOtherPIMSCrudeCodeLst
        { get => _ExistingOtherPIMSCrudeCodeLst; set => _ExistingOtherPIMSCrudeCodeLst = value; }

        public List<string> CurrrentPIMSCrudeCodeListInSetup
        { get => _CurrrentPIMSCrudeCodeListInSetup; set => _CurrrentPIMSCrudeCodeListInSetup = value; }

        /// <summary>
        /// Returns the union in first-seen order, dropping duplicates across and within both lists,
        /// e.g. [A, B, A] and [B, C] give [A, B, C]. Contains scans the result each time, so the
        /// cost grows with the square of the code count.
        /// </summary>
        public List<string> GetAllExistingPIMSCrudeCodes()
        {
            List<string> result = new List<string>();
            foreach (string code in ExistingAssaysPIMSCrudeCodeLst)
            {
                if (!result.Contains(code))
                {
                    result.Add(code);
                }
            }
            foreach (string code in ExistingOtherPIMSCrudeCodeLst)
            {
                if (!result.Contains(code))
                {
                    result.Add(code);
                }
            }

            return result;
        }

        /// <summary>
        /// current opened pims model's branch info
        /// </summary>
        public string CurrentPimsBranch { get => _currentPimsBranch; set => _currentPimsBranch = value; }

        /// <summary>
        /// current opened pims model's displayed  name in Aspen manager
        /// </summary>
        public string PIMSModelDisplayName { get => _PIMSModelDisplayName; set => _PIMSModelDisplayName = value; }

        /// <summary>
        /// when create a pims model , it will generate default save path, set the recent cases number to control its  path array
        /// </summary>
        public int MaxRecentCasesNum
        {
            get
            {
                return maxRecentCasesNum;
            }
            set
            {
                maxRecentCasesNum = value;
            }
        }

        public VALVARIARunMode RunMode
        {
            get
            {
                return _runMode;
            }
            set
            {
                _runMode = value;
            }
        }

        public void SetPimsModelPathAndName()
        {
            // With no input path, the existing PimsModelPath and PimsModelName are left as they
            // were.
            if (string.IsNullOrEmpty(ASSAYXToValvariaXml))
            {
                return;
            }
            // PimsModelPath is overwritten before the check below, so a path with no folder part,
            // such as "Case.xml", still clears the earlier value.
            PimsModelPath = Path.GetDirectoryName(ASSAYXToValvariaXml);
            if (string.IsNullOrEmpty(PimsModelPath))
            {
                return;
            }

            // Example: C:\Models\Crude\CaseToValvaria.xml gives folder "Crude", file part "Case",
            // and name "Crude_Case". Only backslashes count as separators.
            string savePath = PimsModelPath.Substring(PimsModelPath.LastIndexOf("\\") + 1); // Get the folder name that caseData is in.
            string fileName = ASSAYXToValvariaXml.Substring(ASSAYXToValvariaXml.LastIndexOf("\\") + 1);
            // Replace is case-sensitive and removes every occurrence, so a name without that
            // suffix keeps its extension: "Case.xml" gives "Crude_Case.xml".
            fileName = fileName.Replace("ToValvaria.xml", "").Trim();
            PimsModelName = savePath + "_" + fileName; //  generate a default name, in order to do eachtime
        }

        /// <summary>
        /// Example result: C:\Models\Crude\Crude_Case.valvaria. Returns empty until both path and
        /// name are set.
        /// </summary>
        public string GetPimsModelSaveCaseName()
        {
            if (string.IsNullOrEmpty(PimsModelPath) || string.IsNullOrEmpty(PimsModelName))
            {
                return string.Empty;
            }
            else
            {
                return PimsModelPath + "\\" + PimsModelName + ".valvaria";
            }
        }

        #endregion Profile/Option/model data

        public string PimsServiceAddress { get; set; }
        public double PlotSymbolScale
        {
            get
            {
                return _plotSymbolScale;
            }
            set
            {
                _plotSymbolScale = value;
            }
        }
        public bool CaseSavedByUpdateAssays { get; set; }

        public string DownloadWorkerStartArg { get; set; }
        public int MolecularMethodNodeFlag
        {
            get
            {
                return _MolecularMethodNodeFlag;
            }
        }

        public void RecordCurrentTime(string comment)
        {
            // Times are stored in UTC, and WriteLogToFile prints them as UTC clock times.
            _timeLog.Add(new KeyValuePair<DateTime, string>(DateTime.UtcNow, comment));
        }

        public void WriteLogToFile(string filename)
        {
            // GetTempPath returns a path ending in a separator, so filename is simply appended to
            // it.
            string path = System.IO.Path.GetTempPath();
            List<string> str = new List<string>();
            DateTime? lasttime = null;
            foreach (var item in _timeLog)
            {
                string difftime = "0";
                if (lasttime != null)
                {
                    // Entries at 10:00:00.000 and 10:00:01.250 print costs "0" and "1250"; the
                    // first entry always shows "0".
                    difftime = (item.Key - lasttime.Value).TotalMilliseconds.ToString();
                }
                str.Add(item.Key.ToLongTimeString() + " : cost " + difftime + "    : " + item.Value);
                lasttime = item.Key;
            }
            try
            {
                // The file is replaced on each call. A write failure is passed to the message
                // service instead of being thrown.
                System.IO.File.WriteAllLines(path + filename, str);
            }
            catch (Exception e1)
            {
                VALVARIAMessageService.HandleMessage(e1.Message);
            }
        }

        public void ClearTimeLog()
        {
            _timeLog.Clear();
        }

        public void InsertTimeLogRecord(DateTime time, string record, int index)
        {
            // Indexes from 0 to the entry count are accepted. Inserting an earlier time after a
            // later one gives a negative cost in WriteLogToFile.
            _timeLog.Insert(index, (new KeyValuePair<DateTime, string>(time, record)));
        }

        public string casePath { get; set; }

        public double evaluationSSR { get => _evaluationSSR; set => _evaluationSSR = value; }
        public double BasicSetupSSR { get => _BasicSetupSSR; set => _BasicSetupSSR = value; }

        /// <summary>
        /// add messag to file. Because when try to add msg to errormessage when profile generate , the PV will hang on. so need to store it  to file .
        /// </summary>
        public void AddMessageToProfileGenerateLogFile(string message)
        {
            string filepatn = casePath + @"\AutoGenerateProfile.log";
            // Adds one line per call and creates the log file if it is missing. Exceptions, such
            // as a missing folder, reach the caller.
            System.IO.File.AppendAllText(filepatn, message + Environment.NewLine);
        }

        /// <summary>
        /// 当AFAM ShowWindow 不能传入owner ，设置此变量表示AFAM的Messagebox在任务栏里显示，提示被放在AFAM窗体的底部
        /// when VALVARIA showwindow can't pass owner , set this value to display messagebox from VALVARIA in taskbar ,tell user messagebox is open under VALVARIA window
        /// </summary>
        public bool IsShowDialogOnTaskBar { get; set; }

        public bool IsShowChevronParser { get; set; }

        /// <summary>
        /// the startup arg
        /// </summary>
        public string AppStartArg { get; set; }

        public string CustomerPath
        {
            get
            {
                if (string.IsNullOrEmpty(_customerPath))
                {
                    _customerPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\BelneLia\Aspen Assay Management\";
                    if (!string.IsNullOrEmpty(CurrentId))
                    {
                        _customerPath += CurrentId.ToString() + @"\";
                    }
                }
                return _customerPath;
            }
            set
            {
                _customerPath = value;
            }
        }

        public string LocalUserPath
        {
            get
            {
                return System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\BelneLia\Aspen Assay Management\";
            }
        }

        public string TempPath
        {
            get
            {
                // Rebuilt on every read, so unlike CustomerPath it follows later changes to
                // CurrentId. The backup .set files live in this folder.
                string foldername = LocalUserPath + @"7.0.0.389\";
                if (!string.IsNullOrEmpty(CurrentId))
                {
                    foldername += CurrentId.ToString() + @"\";
                }
                return foldername;
            }
        }

        public string CurrentId { get; set; }

        public string AssaySummaryDataFormatSetting { get; set; }

        private Dictionary<string, object> DataObjects { get => _dataObjects; set => _dataObjects = value; }

        public virtual void SetDataObject(string name, object data)
        {
            // Adds the name or replaces its value; a null name throws from the dictionary.
            if (this.DataObjects.ContainsKey(name))
            {
                this.DataObjects[name] = data;
            }
            else
            {
                this.DataObjects.Add(name, data);
            }
        }

        public virtual object GetDataObject(string name)
        {
            // A missing name and a stored null both return null, so callers cannot tell them
            // apart.
            if (this.DataObjects.ContainsKey(name))
            {
                return this.DataObjects[name];
            }
            else
            {
                return null;
            }
        }

        public virtual void BackupSetting()
        {
            if (string.IsNullOrEmpty(LocalUserPath)) { return; }
            foreach (var property in DataObjects.Keys)
            {
                // Null values are skipped, so an older .set file for that name keeps its previous
                // content.
                if (this.DataObjects[property] != null)
                {
                    string strPath = System.IO.Path.Combine(TempPath, property + ".set");
                    if (!File.Exists(strPath))
                    {
                        System.IO.FileInfo fileInfo = new System.IO.FileInfo(strPath);
                        // File.Create and WriteAllText do not create missing folders, so the
                        // TempPath folder is made first.
                        if (!fileInfo.Directory.Exists)
                        {
                            System.IO.Directory.CreateDirectory(fileInfo.DirectoryName);
                        }
                        File.Create(strPath).Dispose();
                    }
                    // Only ToString output is saved, so RestoreSetting gives back a string
                    // whatever type was stored.
                    File.WriteAllText(strPath, this.DataObjects[property].ToString());
                }
            }

            // Option.set holds JSON such as {"IsShowChevronParser":true}. It is written after the
            // loop, so it replaces any file the loop wrote for a non-null "Option" data object.
            JsonObject option = new JsonObject();
            option.Add("IsShowChevronParser", new JsonPrimitive(this.IsShowChevronParser));
            string data = option.ToString();
            string path = System.IO.Path.Combine(TempPath, "Option.set");
            if (!File.Exists(path))
            {
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(path);
                if (!fileInfo.Directory.Exists)
                {
                    System.IO.Directory.CreateDirectory(fileInfo.DirectoryName);
                }
                File.Create(path).Dispose();
            }
            File.WriteAllText(path, data);
        }

        public virtual void RestoreSetting()
        {
            if (string.IsNullOrEmpty(LocalUserPath)) { return; }
            // Keys are copied to a list so the loop can assign values without enumerating the
            // dictionary it is changing.
            foreach (var property in DataObjects.Keys.ToList())
            {
                string strpath = System.IO.Path.Combine(TempPath, property + ".set");
                if (File.Exists(strpath))
                {
                    string data = File.ReadAllText(strpath);
                    // The value becomes the file text as a string, including the JSON text of
                    // Option.set for the "Option" key.
                    DataObjects[property] = data;
                }
            }

            string path = System.IO.Path.Combine(TempPath, "Option.set");
            if (!File.Exists(path))
            {
                return;
            }
            string setting = File.ReadAllText(path);
            // Malformed JSON, a non-object root (where the as cast yields null) or a non-boolean
            // value is swallowed, leaving IsShowChevronParser unchanged.
            try
            {
                JsonObject option = JsonObject.Parse(setting) as JsonObject;
                if (option.ContainsKey("IsShowChevronParser"))
                {
                    this.IsShowChevronParser = (bool)option["IsShowChevronParser"];
                }
            }
            catch (Exception)
            {
            }
        }

        private void InitializeDataObject()
        {
            // Each key starts as null; the ContainsKey checks make a repeated call leave existing
            // values alone.
            if (!_dataObjects.ContainsKey("AssaySummaryDataFormatSetting"))
            {
                this._dataObjects.Add("AssaySummaryDataFormatSetting", null);
            }

            if (!_dataObjects.ContainsKey("AddLibraryAssayFormat"))
            {
                this._dataObjects.Add("AddLibraryAssayFormat", null);
            }

            if (!_dataObjects.ContainsKey("FormSetting"))
            {
                this._dataObjects.Add("FormSetting", null);
            }

            if (!_dataObjects.ContainsKey("Option"))
            {
                this._dataObjects.Add("Option", null);
            }
        }
    }
}
