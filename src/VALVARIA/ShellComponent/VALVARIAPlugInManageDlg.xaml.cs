/*
 * Lets the user edit the list of extra module DLLs recorded in AdditionModules.xml beside the
 * executing assembly. The constructor loads that XML document, or creates one in memory, and fills
 * the list box and DicFilesToLoad from its Module elements. Insert and Remove change the XML
 * document, the list box source and DicFilesToLoad together. Only OK writes the document back to
 * disk; Cancel closes without saving it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using System.Windows.Forms;
using BelneLia.TorroRex.UI.Infrastructure;
using System.Reflection;
using Microsoft.Practices.Composite.Modularity;
using BelneLia.TorroRex.Localization;

namespace VALVARIA.ShellComponent
{
    /// <summary>
    /// VALVARIAPlugInManageDlg.xaml 的交互逻辑
    /// </summary>
    public partial class VALVARIAPlugInManageDlg : System.Windows.Window
    {
        /// <summary>
        /// Keyed by MappingName, so two DLLs with the same mapping name count as one plug-in.
        /// </summary>
        public Dictionary<string, PlugInInfo> DicFilesToLoad = new Dictionary<string, PlugInInfo>();
        /// <summary>
        /// Insert drops from this map the key it just added and any key also held in
        /// DicFilesToLoad, so after an insert the two maps share no key.
        /// </summary>
        public Dictionary<string, PlugInInfo> DicFilesToRemove = new Dictionary<string, PlugInInfo>();

        private XmlDocument _xmlDoc;
        private XmlNode _rootNode;
        /// <summary>
        /// Holds the root's live ChildNodes collection, so elements appended to or removed from
        /// _rootNode show up here at once.
        /// </summary>
        private XmlNodeList _xmlNodeList;
        public VALVARIAPlugInManageDlg()
        {
            InitializeComponent();
            InitialListBox();
        }

        public ObservableCollection<string> lstDllName { set; get; }

        /// <summary>
        /// Stores only the file name, e.g. C:\libs\Foo.dll gives AssemblyName Foo.dll. Without a
        /// mapping name the element is never attached; without a module name it is kept but has no
        /// ModuleName attribute.
        /// </summary>
        private void AddXmlNode(string assemblyName)
        {
            XmlElement xe = _xmlDoc.CreateElement("Module");

            string[] s = assemblyName.Split('\\');
            xe.SetAttribute("AssemblyName", s[s.Length-1]);

            string mappingName = PlugInManager.GetMappingName(assemblyName);
            if (mappingName == null) return;
            xe.SetAttribute("MappingName", mappingName);
            _rootNode.AppendChild(xe);

            string ModuleName = PlugInManager.GetModuleName(assemblyName);
            if (ModuleName == null) return;
            xe.SetAttribute("ModuleName", ModuleName);
            // Appending a node already under _rootNode moves it to the end rather than adding a
            // second copy.
            _rootNode.AppendChild(xe);

        }


        private void RemoveXmlNode(string assemblyName)
        {
            // Iterates a copy of the child list, so every matching element is removed.
            foreach (XmlNode xn in _xmlNodeList.Cast<XmlNode>().ToList())
            {
                if ((xn as XmlElement).GetAttribute("AssemblyName") == assemblyName)
                {
                    _rootNode.RemoveChild(xn);
                }
            }
        }

        /// <summary>
        /// Returns the MappingName of the first element whose AssemblyName equals the given file
        /// name exactly, or null when none matches.
        /// </summary>
        private string GetXmlMappingNameByAssemblyName(string AssemblyName)
        {
            foreach (XmlNode xn in _xmlNodeList)
            {
                if ((xn as XmlElement).GetAttribute("AssemblyName") == AssemblyName)
                {
                    return (xn as XmlElement).GetAttribute("MappingName").ToString();
                }
            }
            return null;

        }
       
        private void InitialListBox()
        {
            string path = GetConfigFilePath();
            _xmlDoc = new XmlDocument();
            // Without a config file a new ModuleList root exists only in memory until OK saves it.
            if (File.Exists(path))
            {
                _xmlDoc.Load(path);
                _rootNode = _xmlDoc.SelectSingleNode("ModuleList");
                _xmlNodeList = _rootNode.ChildNodes;
            }
            else {
                XmlElement nRoot = _xmlDoc.CreateElement("ModuleList");
                _rootNode = nRoot;
                _xmlDoc.AppendChild(nRoot);
                _xmlNodeList = _rootNode.ChildNodes;
            }
            //读取现有的dll文件名，将其作为ListBolx1的初始值
            lstDllName = new ObservableCollection<string>();
            if (_xmlNodeList != null)
            {
                foreach (XmlNode xn in _xmlNodeList)
                {
                    string assemblyName = (xn as XmlElement).GetAttribute("AssemblyName");
                    lstDllName.Add(assemblyName);
                    string mappingName = (xn as XmlElement).GetAttribute("MappingName");
                    string moduleName = (xn as XmlElement).GetAttribute("ModuleName");
                    PlugInInfo plugInInfo = new PlugInInfo();
                    plugInInfo.DllName = assemblyName;
                    // The path is rebuilt from the executing assembly's directory because the XML
                    // stores only the file name.
                    plugInInfo.DllPath = Path.Combine(GetDirectoryPath(),assemblyName);
                    plugInInfo.MappingName = mappingName;
                    plugInInfo.ModuleName = moduleName;
                    // A MappingName that appears twice in the file makes Dictionary.Add throw
                    // here.
                    DicFilesToLoad.Add(mappingName, plugInInfo);
                }
            }
            // Binding to the ObservableCollection lets later Add and Remove calls on lstDllName
            // refresh the list box without setting ItemsSource again.
            lstBox_PlugIn.ItemsSource = lstDllName;
        }

        private string GetConfigFilePath()
        {
            string directory = GetDirectoryPath();
            // For example, the directory C:\App gives C:\App\AdditionModules.xml.
            return string.Format("{0}\\AdditionModules.xml", directory);
        }

        private string GetDirectoryPath() {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        private void btn_Insert_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Title = "Insert dll";
            dlg.Filter = "dll|*.dll|All|*.*";
            dlg.InitialDirectory = "C:\\";
            
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
               string [] s= dlg.FileName.Split('\\');
               string fileName = s[s.Length - 1] ;

                string mappingName = PlugInManager.GetMappingName(dlg.FileName);
                if (mappingName == null) 
                    return;

               // Duplicates are found by mapping name, not file name, so a renamed copy of an
               // inserted DLL is still rejected.
               if (DicFilesToLoad.ContainsKey(mappingName))
               {
                    System.Windows.Forms.MessageBox.Show(string.Format("{0} has inserted",fileName), VALVARIAShellResource.Shell_ProductName);
               }
               else
               {
                    // The XML keeps only the file name, while the PlugInInfo keeps the full path
                    // the user chose.
                    AddXmlNode(dlg.FileName);

                    PlugInInfo plugInInfo = new PlugInInfo();
                    plugInInfo.DllName = fileName;
                    plugInInfo.DllPath = dlg.FileName;
                    plugInInfo.MappingName = mappingName;
                    plugInInfo.ModuleName = PlugInManager.GetModuleName(plugInInfo.DllPath);
                    DicFilesToLoad.Add(mappingName, plugInInfo);
                    lstDllName.Add(fileName);
               }

                // Runs for both a new and an already inserted DLL, so inserting it again cancels a
                // pending removal.
                if (DicFilesToRemove.ContainsKey(mappingName)) { 
                    DicFilesToRemove.Remove(mappingName);
                }
                //处理再次插入的情况
                foreach (KeyValuePair<string, PlugInInfo> pair in DicFilesToLoad)
                {
                    // Removing from DicFilesToRemove is safe here because the loop enumerates
                    // DicFilesToLoad, not the map being changed.
                    if (DicFilesToRemove.ContainsKey(pair.Key)) {
                        DicFilesToRemove.Remove(pair.Key);
                    }
                }


            }
            else {
                return;
            }

        }

        private void btn_Remove_Click(object sender, RoutedEventArgs e)
        {
            //应为插入和删除是在此窗口编辑的，所以不需要辨别dll中含有什么类
            if (lstBox_PlugIn.SelectedItem == null) return;

            // The list box shows AssemblyName values, so the same string locates the XML element
            // and its mapping name.
            string fileName = lstBox_PlugIn.SelectedItem.ToString();

            lstDllName.Remove(fileName);

            string directory = GetDirectoryPath();
            string mappingName = GetXmlMappingNameByAssemblyName(fileName);

            if (DicFilesToLoad.ContainsKey(mappingName))
            {
                DicFilesToLoad.Remove(mappingName);
            }
 
            // The removal lives in the in-memory document until OK saves it.
            RemoveXmlNode(fileName);
        }

        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            //自己的配置文件存在exe文件的目录
            //配置文件里存dll的相对路径
            string path = GetConfigFilePath();
            // Writes every insert and remove made since the dialog opened. Cancel skips this,
            // though DicFilesToLoad and lstDllName still hold those edits in memory.
            _xmlDoc.Save(path);
            this.DialogResult = true;
            Close();


        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            Close();
        }

        private void LoadDll(string assemblyName) {

        }
    }
}
