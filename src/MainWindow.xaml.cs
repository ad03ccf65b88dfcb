/*
 * Drives a WPF window that builds run files for batch-processing drawings with script files. Two
 * folder trees on the left fill two "found" listboxes with .dwg and .scr files. The user moves
 * entries into two scripting listboxes by button, menu, double-click, Enter or drag-and-drop, and
 * these changes re-run the Check helpers that enable controls and show the instance count. Create
 * writes a combined script0.scr and one or more .bat files into the current directory and records
 * them in the batches dictionary. Run starts each batch and deletes it when its process exits, so
 * Create must come before Run. Program paths and the last-used folders live in the exe's
 * appSettings, and the scripting lists can be saved to and loaded from XML.
 */
using System;
using System.IO;
using System.Configuration;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Xml;
using System.ComponentModel;
using System.Linq;
using System.Diagnostics;
namespace AutoCAD_Scripter
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Path of the program used to open drawings and to run the combined script in window mode.
        /// It is filled from the acadPath setting, which can read back as the text "not found" or
        /// "error"; the File.Exists checks on it then fail.
        /// </summary>
        public static string acadPath;
        /// <summary>
        /// Path of the console program used in Console mode; CreateConsoleBatch writes it, quoted
        /// and percent-escaped, at the start of every batch line.
        /// </summary>
        public static string accoreconsolePath;
        /// <summary>
        /// Editor started by the two Open Script menus with the selected script path as its only
        /// argument.
        /// </summary>
        public static string textEditorPath;
        /// <summary>
        /// Full path of the most recently written combined script. CreateConsoleBatch reads this
        /// field rather than a parameter, so CreateConsoleScript must set it before any batch line
        /// is built.
        /// </summary>
        public string scriptFileFullPath = "";
        public string batchFile = "";
        /// <summary>
        /// Maps a label to a batch file path. Each Create clears and refills it, with the key
        /// "AutoCAD" in window mode or "batch0", "batch1" and so on in console mode, and RunBatches
        /// starts every value.
        /// </summary>
        public Dictionary<string, string> batches = new Dictionary<string, string>();
        /// <summary>
        /// Null placeholder child added to each unexpanded tree item so that the item shows an
        /// expander before its folder has been read; the Expanded handlers clear it out.
        /// </summary>
        private object dummyNode = null;
        public MainWindow()
        {
            // Open app settings
            acadPath = ReadSetting("acadPath");
            accoreconsolePath = ReadSetting("accoreconsolePath");
            textEditorPath = ReadSetting("textEditorPath");
            lastDWGFolder = ReadSetting("lastDWGFolder");
            lastScriptFolder = ReadSetting("lastScriptFolder");

            // Runs after the settings are read and before the tree code, because GetDriveTrees and
            // RestorePreviousTree use the named controls that this call creates.
            InitializeComponent();
            
            // Populate the left frame with drives
            GetDriveTrees();

            // Reopen the folders that were selected last time.
            RestorePreviousTree(dwgFoldersItem, lastDWGFolder);
            // Restoring selects each matching folder level in turn, and the Selected handlers
            // overwrite lastDWGFolder and lastScriptFolder as they go. Afterwards each holds the
            // deepest folder along its saved path that still exists in the tree.
            RestorePreviousTree(ScriptFoldersItem, lastScriptFolder);
        }

        /// <summary>
        /// Create needs at least one drawing and one script. Callers re-run this after changes to
        /// either scripting list so the button follows the list contents.
        /// </summary>
        private void CheckCreateScriptButton()
        {
            // If both the Drawing listbox and the Script listbox have at least one item, enable the Create Script button.
            if (DWGForScripting.HasItems && ScriptForScripting.HasItems)
            {
                CreateScriptButton.IsEnabled = true;
            }
            else
            {
                CreateScriptButton.IsEnabled = false;
            }
        }

        // Shows how many instances will be run for the drawings in the scripting listbox.
        private void CheckParallelInstances()
        { 
            // Any exception here is swallowed and leaves the count that was shown before.
            try
            {
                // If in console mode, the parallel scripting check box is checked, and there is at least one drawing file selected...
                if (RunAsConsoleRadio.IsChecked == true && ParallelScriptingCheckBox.IsChecked == true && DWGForScripting.HasItems)
                {
                    // Number of unique drawing parent directories -> Number of console batch files created.
                    // Counts distinct parent folders, which equals the number of console
                    // batches CreateScriptButton_Click will write.
                    List<string> drawingPaths = new List<string>();
                    // Example: for C:\A\1.dwg, C:\A\2.dwg and D:\B\3.dwg the list ends as [C:\A,
                    // D:\B] and the text block shows 2. Folder strings are compared exactly, so
                    // case differences count as separate folders.
                    foreach (string drawing in DWGForScripting.Items)
                    {
                        var path = System.IO.Path.GetDirectoryName(drawing);
                        if (!drawingPaths.Contains(path)) { drawingPaths.Add(path); }
                    }
                    NumberOfInstancesTextBlock.Text = drawingPaths.Count.ToString();
                }
                else
                {
                    // In AutoCAD window mode, we can only open one drawing at a time.
                    NumberOfInstancesTextBlock.Text = "1";
                }
            }
            catch { }

        }

        /// <summary>
        /// Enables each group of buttons and context-menu items from the selection of one listbox.
        /// The Open and Open Folder menu handlers cast SelectedItem without checking it, so these
        /// flags are what keep them from running with nothing selected. This runs on MouseUp of
        /// each listbox and after the lists are changed in code.
        /// </summary>
        private void CheckContextMenus()
        {
            // Set IsEnabled on GUI elements associated with adding/removing/opening drawing and script files. Activities are only 
            // associated when a file is selected from one of the listboxes.
            if (DWGFilesFound.SelectedItem != null)
            {
                AddDWGButton.IsEnabled = true;
                AddDWGMenu.IsEnabled = true;
                OpenFoundDWGMenu.IsEnabled = true;
                OpenFoundDWGFolderMenu.IsEnabled = true;
            }
            else
            {
                AddDWGButton.IsEnabled = false;
                AddDWGMenu.IsEnabled = false;
                OpenFoundDWGMenu.IsEnabled = false;
                OpenFoundDWGFolderMenu.IsEnabled = false;
            }
            if (DWGForScripting.SelectedItem != null)
            {
                RemoveDWGButton.IsEnabled = true;
                RemoveDWGMenu.IsEnabled = true;
                OpenScriptingDWGMenu.IsEnabled = true;
                OpenScriptingDWGFolderMenu.IsEnabled = true;
            }
            else
            {
                RemoveDWGButton.IsEnabled = false;
                RemoveDWGMenu.IsEnabled = false;
                OpenScriptingDWGMenu.IsEnabled = false;
                OpenScriptingDWGFolderMenu.IsEnabled = false;
            }
            if (ScriptFilesFound.SelectedItem != null)
            {
                AddScriptButton.IsEnabled = true;
                AddScriptMenu.IsEnabled = true;
                OpenFoundScriptMenu.IsEnabled = true;
                OpenFoundScriptFolderMenu.IsEnabled = true;
            }
            else
            {
                AddScriptButton.IsEnabled = false;
                AddScriptMenu.IsEnabled = false;
                OpenFoundScriptMenu.IsEnabled = false;
                OpenFoundScriptFolderMenu.IsEnabled = false;
            }
            if (ScriptForScripting.SelectedItem != null)
            {
                RemoveScriptButton.IsEnabled = true;
                RemoveScriptMenu.IsEnabled = true;
                OpenScriptForScriptingMenu.IsEnabled = true;
                OpenScriptForScriptingFolderMenu.IsEnabled = true;
            }
            else
            {
                RemoveScriptButton.IsEnabled = false;
                RemoveScriptMenu.IsEnabled = false;
                OpenScriptForScriptingMenu.IsEnabled = false;
                OpenScriptForScriptingFolderMenu.IsEnabled = false;
            }
        }


        /// <summary>
        /// Every command routed here is marked handled, and only Save, Open, Close and New are
        /// reported as executable, so any other command routed here stays disabled.
        /// </summary>
        public void CommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always enabled
            if (e.Command == ApplicationCommands.Save) e.CanExecute = true;
            if (e.Command == ApplicationCommands.Open) e.CanExecute = true;
            if (e.Command == ApplicationCommands.Close) e.CanExecute = true;
            if (e.Command == ApplicationCommands.New) e.CanExecute = true;
            
            e.Handled = true;
        }

        /// <summary>
        /// Save and Open go through file dialogs to SaveXML and OpenXML, Close closes the window,
        /// and New empties both scripting lists and refreshes the controls that depend on them.
        /// </summary>
        public void CommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Command == ApplicationCommands.Save)
            {
                SaveFileDialog dlg = new SaveFileDialog();


                // Set filter for file extension and default file extension 
                dlg.FileName = "savestate1.xml";
                dlg.DefaultExt = ".xml";
                dlg.Filter = "XML | *.xml";
                // Dialogs start in the process's current directory, which is also where Create
                // writes script0.scr and the batch files.
                dlg.InitialDirectory = Directory.GetCurrentDirectory();

                // Display SaveFileDialog by calling ShowDialog method 
                bool? result = dlg.ShowDialog();

                // Save to the selected file name
                if (result == true)
                {
                    SaveXML(dlg.FileName);
                }
                e.Handled = true;

            }
            else if (e.Command == ApplicationCommands.Open)
            {
                OpenFileDialog dlg = new OpenFileDialog();

                
                // Set filter for file extension and default file extension 
                dlg.DefaultExt = ".xml";
                dlg.Filter = "XML | *.xml";
                dlg.InitialDirectory = Directory.GetCurrentDirectory();


                // Display OpenFileDialog by calling ShowDialog method 
                bool? result = dlg.ShowDialog();

                // Load the selected file name
                if (result == true)
                {
                    OpenXML(dlg.FileName);
                }
                // These run even when the dialog is cancelled; they only recompute control states
                // from the lists as they now stand.
                CheckContextMenus();
                CheckCreateScriptButton();
                CheckParallelInstances();
                e.Handled = true;
            }
            else if (e.Command == ApplicationCommands.Close)
            {
                this.Close();
            }
            else if (e.Command == ApplicationCommands.New)
            {
                DWGForScripting.Items.Clear();
                ScriptForScripting.Items.Clear();
                CheckContextMenus();
                CheckCreateScriptButton();
                CheckParallelInstances();
                // The batches written for the cleared selection are not run.
                RunScriptButton.IsEnabled = false;
            }

            e.Handled = true;
        }
        /// <summary>
        /// Returns the appSettings value for key, the literal "not found" when the key is absent,
        /// or "error" after showing a message when the configuration cannot be read. It never
        /// returns null, so callers pass the result straight to File.Exists or string.Split.
        /// </summary>
        public static string ReadSetting(string key)
        {
            try
            {
                var appSettings = ConfigurationManager.AppSettings;
                string result = appSettings[key] ?? "not found";
                return result;
            }
            catch (ConfigurationErrorsException)
            {
                MessageBox.Show("Unable to read app settings");
                return ("error");
            }
        }
        /// <summary>
        /// Opens the exe's own configuration, adds the key or updates its value, saves only
        /// modified sections and refreshes the cached appSettings section, so a later ReadSetting
        /// in the same process sees the new value. Only ConfigurationErrorsException is caught and
        /// shown; other exception types propagate to the caller.
        /// </summary>
        public static void WriteSetting(string key, string value)
        {
            try
            {
                Configuration cfg = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                var settings = cfg.AppSettings.Settings;
                if (settings[key] == null)
                {
                    settings.Add(key, value);
                }
                else
                {
                    settings[key].Value = value;
                }
                cfg.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection(cfg.AppSettings.SectionInformation.Name);
            }
            catch (ConfigurationErrorsException)
            {
                MessageBox.Show("Error writing app settings");
            }
        }
        /// <summary>
        /// Show rather than ShowDialog is used, so this returns at once and the main window stays
        /// usable while preferences are open.
        /// </summary>
        private void Preferences_Click(object sender, RoutedEventArgs e)
        {
            // Open a preferences window where you can change app settings.
            var preferencesWindow = new Preferences();
            preferencesWindow.Show();
            e.Handled = true;
        }
        private void About_Click(object sender, RoutedEventArgs e)
        {
            // Open an about window.
            var aboutWindow = new About();
            aboutWindow.Show();
            e.Handled = true;
        }

        
        /// <summary>
        /// Last folder selected in each tree. The Selected handlers and RestorePreviousTree set
        /// them, and Window_Closing writes them back to the settings.
        /// </summary>
        public static string lastDWGFolder;
        public static string lastScriptFolder;
        private void GetDriveTrees()
        {
            // Populates the two tree-view drive lists in the left pane.
            try
            {
                //DWG tree.
                string[] drives = Directory.GetLogicalDrives();
                // Each drive root, such as "C:\", becomes a top-level item whose Header and Tag
                // are both the root string. Later Directory calls read the Tag, and
                // RestorePreviousTree matches the Header.
                foreach (string str in drives)
                {
                    TreeViewItem item = new TreeViewItem();
                    item.Header = str;
                    item.Tag = str;
                    item.FontWeight = FontWeights.Normal;
                    // The placeholder child gives the item an expander; its real subfolders are
                    // read only when it is expanded.
                    item.Items.Add(dummyNode);
                    item.Expanded += new RoutedEventHandler(DWGFolder_Expanded);
                    item.Selected += new RoutedEventHandler(DWGFolder_Selected);
                    dwgFoldersItem.Items.Add(item);

                }

                // Script tree.
                drives = Directory.GetLogicalDrives();
                // Same build as the drawing tree but wired to the script handlers, so each tree
                // keeps its own selection and its own last-folder field.
                foreach (string str in drives)
                {
                    TreeViewItem item = new TreeViewItem();
                    item.Header = str;
                    item.Tag = str;
                    item.FontWeight = FontWeights.Normal;
                    item.Items.Add(dummyNode);
                    item.Expanded += new RoutedEventHandler(ScriptFolder_Expanded);
                    item.Selected += new RoutedEventHandler(ScriptFolder_Selected);
                    ScriptFoldersItem.Items.Add(item);
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.ToString());
            }
        }
        /// <summary>
        /// Rebuilds the children on every expansion, so collapsing and expanding again rereads the
        /// folder from disk. Each subfolder gets the same placeholder and handlers, which makes the
        /// tree load lazily at every level.
        /// </summary>
        void DWGFolder_Expanded(object sender, RoutedEventArgs e)
        {
            // Makes sub-folders visible when parent folder is expanded.
            TreeViewItem item = (TreeViewItem)sender;
            // Removes the placeholder, or the children from an earlier expansion, before listing.
            item.Items.Clear();
            try
            {
                string[] dirs = Directory.GetDirectories(item.Tag.ToString());

                foreach (string dir in dirs)
                {
                    TreeViewItem subitem = new TreeViewItem();
                    // Header is the last path part: for "C:\Work\Dwg" LastIndexOf finds the
                    // separator before "Dwg", so the header is "Dwg" while the full path stays in
                    // Tag.
                    subitem.Header = dir.Substring(dir.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                    subitem.Tag = dir;
                    subitem.FontWeight = FontWeights.Normal;
                    subitem.Items.Add(dummyNode);
                    subitem.Expanded += new RoutedEventHandler(DWGFolder_Expanded);
                    subitem.Selected += new RoutedEventHandler(DWGFolder_Selected);
                    item.Items.Add(subitem);
                }
            }
            catch (Exception ex)
            {
                // A folder that cannot be listed, for example one where access is denied, shows
                // the exception text and leaves the item with no children.
                System.Windows.MessageBox.Show(ex.ToString());
            }
            // Expanded is a bubbling routed event. Marking it handled keeps the ancestor items'
            // own Expanded handlers from running, clearing their children and collapsing the
            // subtree just built.
            e.Handled = true;
        }
        /// <summary>
        /// Script-tree counterpart of DWGFolder_Expanded; the two differ only in the handlers
        /// attached to the new items.
        /// </summary>
        void ScriptFolder_Expanded(object sender, RoutedEventArgs e)
        {
            // Makes sub-folders visible when parent folder is expanded.
            TreeViewItem item = (TreeViewItem)sender;
            item.Items.Clear();
            try
            {
                string[] dirs = Directory.GetDirectories(item.Tag.ToString());

                foreach (string dir in dirs)
                {
                    TreeViewItem subitem = new TreeViewItem();
                    subitem.Header = dir.Substring(dir.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                    subitem.Tag = dir;
                    subitem.FontWeight = FontWeights.Normal;
                    subitem.Items.Add(dummyNode);
                    subitem.Expanded += new RoutedEventHandler(ScriptFolder_Expanded);
                    subitem.Selected += new RoutedEventHandler(ScriptFolder_Selected);
                    item.Items.Add(subitem);
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.ToString());
            }
            e.Handled = true;
        }

        void RestorePreviousTree(TreeView myTreeView, string path)
        {
            // Restore the state of the treeview navigation on the left side of the window.
            // Example: "C:\Work\Dwg" splits to ["C:", "Work", "Dwg"]. The first part becomes "C:\"
            // so it matches drive headers, which keep the trailing separator from
            // GetLogicalDrives.
            string[] pathSplit = path.Split(Path.DirectorySeparatorChar);
            pathSplit[0] = pathSplit[0] + Path.DirectorySeparatorChar;

            ItemCollection currentNodes = myTreeView.Items;
            int pathArrayIndex = 0;

            NavigateTree(currentNodes, pathSplit, pathArrayIndex);

        }
        /// <summary>
        /// Walks one path part per level. At each level it looks for the item whose Header equals
        /// the part exactly, expands and selects it, then recurses into its children with the next
        /// part.
        /// </summary>
        void NavigateTree(ItemCollection currentNodes, string[] pathSplit, int pathArrayIndex)
        {
            // Recursively navigate using TreeViewItem elements.
            if (pathArrayIndex >= pathSplit.Count())
            {
                return;
            }

            else
            {
                string target = pathSplit[pathArrayIndex];
                foreach (var node in currentNodes)
                {
                    var item = (TreeViewItem)node;
                    if (item.Header.ToString() == target)
                    {
                        // Setting IsExpanded raises Expanded at once, so the Expanded handler has
                        // built the child items before the recursion below reads item.Items.
                        item.IsExpanded = true;
                        // Selecting raises Selected, which fills the found listbox for this folder
                        // and updates the last-folder field. Each deeper match selects again, so
                        // the deepest match is left selected.
                        item.IsSelected = true;
                        pathArrayIndex++;
                        NavigateTree(item.Items, pathSplit, pathArrayIndex);
                    }
                }
            }

        }
        /// <summary>
        /// Handles the folder that was clicked. Listing errors are swallowed and leave the found
        /// list empty.
        /// </summary>
        void DWGFolder_Selected(object sender, RoutedEventArgs e)
        {
            // When a folder is selected from the directory tree, populate the DWG listbox with dwg files contained in selected folder.
            TreeViewItem item = (TreeViewItem)sender;
            // The Tag holds the full path, so this is what Window_Closing saves and what
            // RestorePreviousTree later splits.
            lastDWGFolder = item.Tag.ToString();
            DWGFilesFound.Items.Clear();
            // The found list was just cleared, so nothing in it can be added; the Remove button is
            // disabled here as well.
            AddDWGButton.IsEnabled = false;
            RemoveDWGButton.IsEnabled = false;
            try
            {
                string[] files = Directory.GetFiles(item.Tag.ToString());
                foreach (string file in files)
                {
                    // The extension match ignores case, so .DWG and .dwg are both listed;
                    // subfolders are not searched.
                    if (string.Equals(Path.GetExtension(file), ".dwg", StringComparison.OrdinalIgnoreCase))
                    {
                        DWGFilesFound.Items.Add(file);
                    }
                }
            }
            catch (Exception) { }
            // Selected also bubbles to ancestor tree items. Handling it here stops their Selected
            // handlers from replacing this listing with a parent folder's files and resetting the
            // last folder.
            e.Handled = true;
        }
        /// <summary>
        /// Script-tree counterpart of DWGFolder_Selected, listing .scr files and setting
        /// lastScriptFolder.
        /// </summary>
        void ScriptFolder_Selected(object sender, RoutedEventArgs e)
        {
            // When a folder is selected from the directory tree, populate the script listbox with files contained in the selected folder.
            TreeViewItem item = (TreeViewItem)sender;
            lastScriptFolder = item.Tag.ToString();
            ScriptFilesFound.Items.Clear();
            AddScriptButton.IsEnabled = false;
            RemoveScriptButton.IsEnabled = false;
            try
            {
                string[] files = Directory.GetFiles(item.Tag.ToString());
                foreach (string file in files)
                {
                    if (string.Equals(Path.GetExtension(file), ".scr", StringComparison.OrdinalIgnoreCase))
                    {
                        ScriptFilesFound.Items.Add(file);
                    }
                }
            }
            catch (Exception) { }
            e.Handled = true;
        }
        private void AddDWGButton_Click(object sender, RoutedEventArgs e)
        {
            AddDWG();
            e.Handled = true;
        }
        private void RemoveDWGButton_Click(object sender, RoutedEventArgs e)
        {
            RemoveDWG();
            e.Handled = true;
        }

        private void AddScriptButton_Click(object sender, RoutedEventArgs e)
        {
            AddScript();
            e.Handled = true;
        }
        private void RemoveScriptButton_Click(object sender, RoutedEventArgs e)
        {
            RemoveScript();
            e.Handled = true;
        }



        /// <summary>
        /// Double-click adds every selected drawing, the same as the Add button.
        /// </summary>
        private void DWGFilesFound_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

            AddDWG();
            e.Handled = true;
        }
        /// <summary>
        /// Refreshes button and menu states after a mouse click changes the selection; the key
        /// handlers further down do not call this.
        /// </summary>
        private void DWGFilesFound_MouseUp(object sender, MouseButtonEventArgs e)
        {
            CheckContextMenus();
        }
        // Menu item callback functions are all more or less the same, just use different lists or different console programs.
        // -----------
        private void OpenFoundDWGMenu_Click(object sender, RoutedEventArgs e)
        {
            // With several drawings selected, SelectedItem is the first selected one, so only that
            // drawing is opened. If the configured program is missing, the user only gets a
            // message here.
            if (File.Exists(acadPath))
            {
                try
                {
                    ProcessStartInfo procInfo = new ProcessStartInfo();
                    // Quotes keep a path with spaces together as one argument.
                    procInfo.Arguments = "\"" + (string)DWGFilesFound.SelectedItem + "\"";
                    procInfo.FileName = acadPath;      // process name
                    procInfo.CreateNoWindow = true;
                    // Start failures are swallowed with no message.
                    Process.Start(procInfo);
                }
                catch { }
            }
            else
            {
                MessageBox.Show("Could not find acad.exe. Check your Preferences.");
            }
            e.Handled = true;
        }
      
        private void OpenFoundDWGFolderMenu_Click(object sender, RoutedEventArgs e)
        {
            // Explorer is given the folder that contains the selected drawing.
            var path = System.IO.Path.GetDirectoryName((string)DWGFilesFound.SelectedItem);
            try
            {
                Process proc = new Process();
                proc.StartInfo.FileName = "explorer.exe";
                proc.StartInfo.Arguments = path;
                proc.Start();
            }
            catch { }
            e.Handled = true;
        }

        // For removing or opening files from Scripting panel
        private void DWGForScripting_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            RemoveDWG();
            e.Handled = true;
        }
        private void DWGForScripting_MouseUp(object sender, MouseButtonEventArgs e)
        {
            CheckContextMenus();
        }

        private void OpenScriptingDWGMenu_Click(object sender, RoutedEventArgs e)
        {
            // Same as OpenFoundDWGMenu_Click but for the scripting list; on a missing program path
            // it also opens Preferences.
            if (File.Exists(acadPath))
            {
                try
                {
                    ProcessStartInfo procInfo = new ProcessStartInfo();
                    procInfo.Arguments = "\"" + (string)DWGForScripting.SelectedItem + "\"";
                    procInfo.FileName = acadPath;      // process name
                    procInfo.CreateNoWindow = true;
                    Process.Start(procInfo);
                }
                catch { }
            }
            else
            {
                MessageBox.Show("Could not find acad.exe. Check your Preferences.");
                var preferencesWindow = new Preferences();
                preferencesWindow.Show();
            }
            e.Handled = true;
        }

        private void OpenScriptingDWGFolderMenu_Click(object sender, RoutedEventArgs e)
        {
            var path = System.IO.Path.GetDirectoryName((string)DWGForScripting.SelectedItem);
            try
            {
                Process proc = new Process();
                proc.StartInfo.FileName = "explorer.exe";
                proc.StartInfo.Arguments = path;
                proc.Start();
            }
            catch { }
            e.Handled = true;
        }

        /// <summary>
        /// Double-click adds the selected scripts. Scripts do not change the instance count, so
        /// only the button and menu states are refreshed by AddScript.
        /// </summary>
        private void ScriptFilesFound_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            AddScript();
            
            e.Handled = true;
        }

        private void ScriptFilesFound_MouseUp(object sender, MouseButtonEventArgs e)
        {
            CheckContextMenus();
        }

        private void OpenFoundScriptMenu_Click(object sender, RoutedEventArgs e)
        {
            // Opens the first selected script in the configured editor.
            if (File.Exists(textEditorPath))
            {
                try
                {
                    ProcessStartInfo procInfo = new ProcessStartInfo();
                    procInfo.Arguments = "\"" + (string)ScriptFilesFound.SelectedItem + "\"";
                    procInfo.FileName = textEditorPath;      // process name
                    procInfo.CreateNoWindow = true;
                    Process.Start(procInfo);
                }
                catch
                {
                    MessageBox.Show("Failed to open script editor. Check your Preferences.");
                }
            }
            else
            {
                // The message shows the configured path, which may be the "not found" text from
                // ReadSetting.
                MessageBox.Show("Could not find text editor '" + textEditorPath + "'");
                var preferencesWindow = new Preferences();
                preferencesWindow.Show();
            }
            e.Handled = true;
        }

        private void OpenFoundScriptFolderMenu_Click(object sender, RoutedEventArgs e)
        {
            var path = System.IO.Path.GetDirectoryName((string)ScriptFilesFound.SelectedItem);
            try
            {
                Process proc = new Process();
                proc.StartInfo.FileName = "explorer.exe";
                proc.StartInfo.Arguments = path;
                proc.Start();
            }
            catch
            {
                MessageBox.Show("Failed to open script folder.");
            }

            e.Handled = true;
        }

        // For removing or opening from scripting panel
        private void ScriptForScripting_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            RemoveScript();            
            e.Handled = true;
        }
        private void ScriptForScripting_MouseUp(object sender, MouseButtonEventArgs e)
        {
            CheckContextMenus();
        }

        /// <summary>
        /// Same as OpenFoundScriptMenu_Click but for the scripting list.
        /// </summary>
        private void OpenScriptForScriptingMenu_Click(object sender, RoutedEventArgs e)
        {
            if (File.Exists(textEditorPath))
            {
                try
                {
                    ProcessStartInfo procInfo = new ProcessStartInfo();
                    procInfo.Arguments = "\"" + (string)ScriptForScripting.SelectedItem + "\"";
                    procInfo.FileName = textEditorPath;      // process name
                    procInfo.CreateNoWindow = true;
                    Process.Start(procInfo);
                }
                catch
                {
                    MessageBox.Show("Failed to open text editor. Check your Preferences.");
                }
            }
            else
            {
                MessageBox.Show("Could not find text editor '" + textEditorPath + "'");
                var preferencesWindow = new Preferences();
                preferencesWindow.Show();
            }
            e.Handled = true;
        }

        private void OpenScriptForScriptingFolderMenu_Click(object sender, RoutedEventArgs e)
        {
            var path = System.IO.Path.GetDirectoryName((string)ScriptForScripting.SelectedItem);
            try
            {
                Process proc = new Process();
                proc.StartInfo.FileName = "explorer.exe";
                proc.StartInfo.Arguments = path;
                proc.Start();
            }
            catch
            {
                MessageBox.Show("Failed to open folder.");
            }

            e.Handled = true;
        }
        // ------------------------
        private void MainWindow_Drop(object sender, DragEventArgs e)
        {
            // For dragging files to the scripting panel.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Each dropped path is sorted by extension: .dwg goes to the drawing list, .scr to
                // the script list, and anything else, including folders, is ignored. There is no
                // duplicate check, so dropping a file twice lists it twice and it is processed
                // twice.
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);

                foreach (var file in files)
                {
                    
                    if(string.Equals(Path.GetExtension(file), ".dwg", StringComparison.OrdinalIgnoreCase))
                    {
                        DWGForScripting.Items.Add(file);
                    }
                    if(string.Equals(Path.GetExtension(file), ".scr", StringComparison.OrdinalIgnoreCase))
                    {
                        ScriptForScripting.Items.Add(file);
                    }
                }
                CheckContextMenus();
                CheckCreateScriptButton();
                CheckParallelInstances();


            }
            e.Handled = true;
        }


        // Create script buttons call functions depending on whether in AutoCAD Window or Console mode.
        // For creating scripts, the process is the same in each case. One script, contains the contents from all script files (in order of listbox order) and calls _close after each one.
        private void CreateScriptButton_Click(object sender, RoutedEventArgs e)
        {
            // read from the script files into a string variable that is added to the autocad batch file.
            if (RunAsAutoCADRadio.IsChecked == true)
            {
                // Window mode needs the full program; without it Preferences opens and nothing is
                // written.
                if (!File.Exists(acadPath))
                {
                    MessageBox.Show("acad path is not valid. Enter a new path.");
                    var preferencesWindow = new Preferences();
                    preferencesWindow.Show();
                    return;
                }
                // Entries are copied in display order, which is the order in which drawings are
                // opened and scripts are concatenated.
                string[] drawingFiles = new string[DWGForScripting.Items.Count];
                DWGForScripting.Items.CopyTo(drawingFiles, 0);
                string[] scriptFiles = new string[ScriptForScripting.Items.Count];
                ScriptForScripting.Items.CopyTo(scriptFiles, 0);

                // The combined script name is relative, so it lands in the current directory; the
                // batch later refers to it by full path.
                string scriptFile = "script0.scr";
                CreateAutoCADScript(scriptFile, drawingFiles, scriptFiles);

            }
            else if (RunAsConsoleRadio.IsChecked == true)
            {
                // Console mode checks the console program instead; an invalid path opens
                // Preferences and writes nothing.
                if (!File.Exists(accoreconsolePath))
                {
                    MessageBox.Show("accoreconsole path is not valid. Enter a new path.");
                    var preferencesWindow = new Preferences();
                    preferencesWindow.Show();
                }
                else
                {
                    // One batch per key. With Parallel Scripting, drawings are grouped by parent
                    // folder. Example: C:\A\1.dwg, C:\B\2.dwg and C:\A\3.dwg give C:\A -> [1, 3]
                    // and C:\B -> [2], so two batches. Keys compare as exact strings, so "C:\A" and
                    // "c:\a" make two groups. The count in CheckParallelInstances uses the same rule.
                    // Without it, all drawings share one key, so one batch runs them in list order.
                    Dictionary<string, List<string>> foldersAndDrawingsDict = new Dictionary<string, List<string>>();
                    foreach (string drawing in DWGForScripting.Items)
                    {
                        var path = ParallelScriptingCheckBox.IsChecked == true ? System.IO.Path.GetDirectoryName(drawing) : "";
                        if (!foldersAndDrawingsDict.ContainsKey(path))
                        {
                            foldersAndDrawingsDict[path] = new List<string>();
                        }
                        foldersAndDrawingsDict[path].Add(drawing);
                    }

                    string[] scriptFiles = new string[ScriptForScripting.Items.Count];
                    ScriptForScripting.Items.CopyTo(scriptFiles, 0);

                    // Re-keys the groups by position 0 to n-1 in the order the dictionary
                    // enumerates them, so the batch loop can index them. The empty lists made
                    // first are replaced by the group lists.
                    Dictionary<int, List<string>> combinedDrawingsLists = new Dictionary<int, List<string>>();
                    int numberOfFolders = foldersAndDrawingsDict.Keys.Count();
                    for (int i = 0; i < numberOfFolders; i++)
                    {
                        combinedDrawingsLists.Add(i, new List<string>());
                    }
                    int outerCounter = 0;
                    foreach (var k in foldersAndDrawingsDict.Keys)
                    {
                        combinedDrawingsLists[outerCounter] = foldersAndDrawingsDict[k];
                        outerCounter++;
                    }

                    string scriptFile = "script0.scr";
                    // One combined script is shared by all batches. This call also sets
                    // scriptFileFullPath, which CreateConsoleBatch reads, so it must run before
                    // the loop.
                    if (!CreateConsoleScript(scriptFile, scriptFiles))
                    {
                        // A script that cannot be read stops here, before batches is cleared, so
                        // the batch list from the previous Create stays as it was.
                        return;
                    }


                    // Earlier entries are dropped so that Run starts only the batches written now.
                    batches.Clear();
                    for (int i = 0; i < numberOfFolders; i++)
                    {
                        var batchName = "batch" + i;

                        // Example: with two groups the names are ConsoleBatchFile0.bat and
                        // ConsoleBatchFile1.bat, in the current directory.
                        var batchFile = String.Format("ConsoleBatchFile{0}.bat", i);
                        batches[batchName] = batchFile;
                        // Each batch gets its own group of drawings and runs the shared combined
                        // script on them.
                        CreateConsoleBatch(batchFile, combinedDrawingsLists[i], scriptFile);
                    }




                }
            }
        }
        private void RunScriptButton_Click(object sender, RoutedEventArgs e)
        {
            // Runs the batch files last written by the Create Script button.
            RunBatches(batches);
        }

        /// <summary>
        /// Starts every batch without waiting, so separate batches run at the same time. Each
        /// process raises Exited when it finishes, and myProcExited then deletes that batch file.
        /// </summary>
        private void RunBatches(Dictionary<string, string> batches)
        {
            foreach (string batchFile in batches.Values)
            {
                try
                {
                    // Start the process with the info we specified. 
                    Process myProcess = new Process();
                    // In window mode the name starts with .\ and in console mode it is a bare
                    // name; both resolve against the current directory.
                    myProcess.StartInfo.FileName = batchFile;
                    myProcess.StartInfo.CreateNoWindow = true;
                    myProcess.EnableRaisingEvents = true;
                    myProcess.Exited += new EventHandler(myProcExited);
                    myProcess.Start();
                }
                catch
                {
                    MessageBox.Show("Failed to start batch process " + batchFile);
                }

            }
            // The batch files are deleted as their processes exit, so Run stays disabled until
            // Create writes them again.
            RunScriptButton.IsEnabled = false;
        }

        /// <summary>
        /// Runs on the Exited notification of each batch started by RunBatches.
        /// </summary>
        private void myProcExited(object sender, EventArgs e)
        {
            // Deletes batch file created when process of same name exits.
            Process p = (Process)sender;
            try
            {
                // Deletes the file named in StartInfo, which is the batch path taken from batches.
                System.IO.File.Delete(p.StartInfo.FileName);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Builds one script for the full program: setting lines, then for each drawing an open
        /// command, the text of every script in list order, two more setting lines and a close, and
        /// finally a quit. Example: drawings [a, b] and scripts [s1, s2] give open a, s1, s2,
        /// close, open b, s1, s2, close, quit, so each script's text is copied once per drawing.
        /// </summary>
        private void CreateAutoCADScript(string scriptFile, string[] drawingFiles, string[] scriptFiles)
        {
            // Not in batch.
            var combinedScriptText = "";
            // Some AutoCAD settings to make things smoother.
            combinedScriptText += "Filedia 1\r\n" + "useri1 99" + "\r\n" + "useri1 0\r\n";
            foreach (var currentDrawingFile in drawingFiles)
            {
                combinedScriptText += "_.open \"" + currentDrawingFile + "\"" + "\r\n";
                foreach (var currentScriptFile in scriptFiles)
                {
                    try
                    {
                        // Each script's text is inserted whole and followed by a line break, so
                        // the next command starts on its own line.
                        combinedScriptText += File.ReadAllText(currentScriptFile) + "\r\n";
                    }
                    catch
                    {
                        // A script that cannot be read stops Create: no script or batch is written.
                        MessageBox.Show("Error: Unable to read from script files");
                        return;
                    }

                }
                combinedScriptText += "useri1 99" + "\r\n" + "useri1 0\r\n";
                combinedScriptText += "_.close _y" + "\r\n";
            }
            combinedScriptText += "Filedia 1\r\n" + "_.quit _y" + "\r\n";
            // Overwrites any script0.scr left by an earlier Create.
            File.WriteAllText(scriptFile, combinedScriptText);

            scriptFileFullPath = System.IO.Path.GetFullPath(scriptFile);

            // The AutoCAD process is started through a batch file as well.
            batches.Clear();
            // Window mode uses a single batch, so the dictionary ends with the one key "AutoCAD".
            batches["AutoCAD"] = @".\AutoCADBatchfile0.bat";

            // start treats its first quoted argument as the window title, hence the empty quotes.
            // Example line: start "" "C:\P\acad.exe" /b "C:\W\script0.scr". start returns without
            // waiting, so the batch exits right away and its file is deleted while the program
            // keeps running the script.
            string combinedBatchText = "start \"\" \"" + EscapeForBatch(acadPath) + "\" /b \"" + EscapeForBatch(scriptFileFullPath) + "\"" + "\r\n" + "exit";

            try
            {
                File.WriteAllText(batches["AutoCAD"], combinedBatchText);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
            RunScriptButton.IsEnabled = true;
        }

        /// <summary>
        /// Concatenates all scripts in list order into scriptFile, adds a closing quit, records the
        /// full path in scriptFileFullPath and returns true. It returns false only when a script
        /// cannot be read, and in that case scriptFile is left as it was.
        /// </summary>
        private bool CreateConsoleScript(string scriptFile, string[] scriptFiles)
        {
            var combinedScriptText = "";
            try
            {
                foreach (var currentScriptFile in scriptFiles)
                {
                    combinedScriptText += File.ReadAllText(currentScriptFile) + "\r\n";
                }
                // Each console instance ends the script with quit so it exits after each drawing.
                combinedScriptText += "quit" + "\r\n";
            }
            catch
            {
                // If reading a script fails, nothing is written and no batch is created.
                MessageBox.Show("Error: Unable to read from script files");
                return false;
            }
            try
            {
                File.WriteAllText(scriptFile, combinedScriptText);
            }
            catch
            {
                MessageBox.Show("Error: Unable to write combined script file");

            }
            // Batch lines pass this absolute path after /s.
            scriptFileFullPath = System.IO.Path.GetFullPath(scriptFile);
            return true;
        }

        /// <summary>
        /// Writes one console line per drawing and then exit. Example: for C:\A\1.dwg and
        /// C:\A\3.dwg it writes two lines, each with the quoted console path, /i and the quoted
        /// drawing, /s and the quoted full script path. Drawings appear in list order.
        /// </summary>
        private void CreateConsoleBatch(string batchFile, List<string> drawingFiles, string scriptFile)
        {
            var contents = "";
            foreach (string drawingFile in drawingFiles)
            {
                // One line per drawing, so the drawings in one batch run one after another. Only
                // separate batches, one per folder with Parallel Scripting, run side by side.
                contents += "\"" + EscapeForBatch(accoreconsolePath) + "\" /i \"" + EscapeForBatch(drawingFile) + "\" /s \"" + EscapeForBatch(scriptFileFullPath) + "\"" + "\r\n";
            }
            contents += "exit" + "\r\n";
            try
            {
                File.WriteAllText(batchFile, contents);
            }
            catch
            {
                MessageBox.Show("Error: Unable to write batch file " + batchFile);
            }
            RunScriptButton.IsEnabled = true;
        }

        /// <summary>
        /// Example: "C:\50%\x.dwg" becomes "C:\50%%\x.dwg", which cmd reads back as a single
        /// percent sign; null passes through unchanged.
        /// </summary>
        private static string EscapeForBatch(string value)
        {
            // Percent signs would be expanded as variables inside a batch file.
            return value == null ? value : value.Replace("%", "%%");
        }

        /// <summary>
        /// Saves only the two last-folder values; the program paths are not written here.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Writes to settings before closing app.
            WriteSetting("lastDWGFolder", lastDWGFolder);
            WriteSetting("lastScriptFolder", lastScriptFolder);
        }

        private void AddDWGMenu_Click(object sender, RoutedEventArgs e)
        {
            AddDWG();
        }

        /// <summary>
        /// Toggling parallel mode changes how drawings are grouped, so the displayed count is
        /// recomputed.
        /// </summary>
        private void ParallelScriptingCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            CheckParallelInstances();
        }

        private void ParallelScriptingCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckParallelInstances();
        }

        /// <summary>
        /// In window mode CheckParallelInstances shows 1.
        /// </summary>
        private void RunAsAutoCADRadio_Checked(object sender, RoutedEventArgs e)
        {
            CheckParallelInstances();
        }

        private void RunAsConsoleRadio_Checked(object sender, RoutedEventArgs e)
        {
            CheckParallelInstances();
        }
        private void AddDWG()
        {
            // Drawings added from the Found listbox to the Scripting listbox.
            // Uses multi-select, so some decent code repetition in this set of functions.
            if (DWGFilesFound.SelectedItems != null)
            {
                // Entries are appended without a duplicate check. The instance count is refreshed
                // because a drawing from a new folder adds a group.
                foreach (string dwg in DWGFilesFound.SelectedItems)
                {
                    DWGForScripting.Items.Add(dwg);
                }
                CheckContextMenus();
                CheckCreateScriptButton();
                CheckParallelInstances();
            }
            else
            {
                // Shown only when SelectedItems is null; an empty selection passes the check and
                // adds nothing.
                MessageBox.Show("You need to select a drawing file first.");
            }
        }
        private void RemoveDWG()
        {
            // Files removed from DWGForScripting listbox.
            if (DWGForScripting.SelectedItems != null)
            {
                // Selected items are copied first, because removing from Items while enumerating
                // SelectedItems would change the collection being enumerated.
                List<string> dwgsToRemove = new List<string>();
                foreach (string dwg in DWGForScripting.SelectedItems)
                {
                    dwgsToRemove.Add(dwg);
                }
                foreach (string dwg in dwgsToRemove)
                {
                    // Remove deletes the first entry equal to the path, so with duplicate paths
                    // the earliest copy goes even if a later one was selected.
                    DWGForScripting.Items.Remove(dwg);
                }

                CheckContextMenus();
                CheckCreateScriptButton();
                CheckParallelInstances();
            }
            else
            {
                MessageBox.Show("You need to select a drawing file first.");
            }
        }
        /// <summary>
        /// Script changes do not affect the instance count, so CheckParallelInstances is not called
        /// here.
        /// </summary>
        private void AddScript()
        {
            // Script added to Scripting listbox from Found listbox.
            if (ScriptFilesFound.SelectedItems != null)
            {
                foreach (string script in ScriptFilesFound.SelectedItems)
                {
                    ScriptForScripting.Items.Add(script);
                }
                CheckContextMenus();
                CheckCreateScriptButton();
            }
            else
            {
                MessageBox.Show("You need to select a script file first.");
            }
        }
        private void RemoveScript()
        {
            // Scripts removed from Scripting listbox.
            if (ScriptForScripting.SelectedItems != null)
            {
                List<string> scrsToRemove = new List<string>();
                foreach (string scr in ScriptForScripting.SelectedItems)
                {
                    scrsToRemove.Add(scr);
                }
                foreach (string scr in scrsToRemove)
                {
                    ScriptForScripting.Items.Remove(scr);
                }

                CheckContextMenus();
                CheckCreateScriptButton();
            }
            else
            {
                MessageBox.Show("You need to select a script file first.");
            }
        }

        private void RemoveDWGMenu_Click(object sender, RoutedEventArgs e)
        {
            RemoveDWG();
        }

        /// <summary>
        /// Writes a savestate root holding a drawings element with one drawing element per path,
        /// then a scripts element with one script element per path, each in list order. Text nodes
        /// are escaped when the document is written, so paths containing characters such as &amp;
        /// survive a save and reload.
        /// </summary>
        private void SaveXML(string saveStateFile)
        {
            // Save contents of scripting listboxs into an XML file.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<savestate></savestate>");
            XmlElement root = doc.DocumentElement;

            XmlElement drawingsElement = doc.CreateElement("drawings");

            foreach (var dwg in DWGForScripting.Items)
            {
                XmlText topTextNode = doc.CreateTextNode((string)dwg);
                XmlElement drawingElement = doc.CreateElement("drawing");
                drawingElement.AppendChild(topTextNode);
                drawingsElement.AppendChild(drawingElement);
            }
            root.AppendChild(drawingsElement);

            XmlElement scriptsElement = doc.CreateElement("scripts");
            foreach (var scr in ScriptForScripting.Items)
            {
                XmlText textNode = doc.CreateTextNode((string)scr);
                XmlElement scriptElement = doc.CreateElement("script");
                scriptElement.AppendChild(textNode);
                scriptsElement.AppendChild(scriptElement);
            }

            root.AppendChild(scriptsElement);




            try
            {
            // A save failure only shows a message; on success the chosen file is replaced
            // completely.
            doc.Save(saveStateFile);
            }
            catch
            {
                MessageBox.Show("Unable to save to " + saveStateFile);
            }
        }

        /// <summary>
        /// Loads a save-state file and replaces both scripting lists with the listed paths that
        /// still exist, reporting the rest in messages.
        /// </summary>
        private void OpenXML(string xmlFile)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, DTDs and external entities referenced by the file are not
                // fetched.
                doc.XmlResolver = null;
                doc.Load(xmlFile);


                // The lists are cleared only after Load succeeds, so a file that is not
                // well-formed leaves the current lists untouched and shows the exception instead.
                DWGForScripting.Items.Clear();
                ScriptForScripting.Items.Clear();

                XmlNode node = doc.DocumentElement;

                // Little data structure to pass to ParseXML that'll be filled by that function.
                validAndInvalidLists myLists;

                myLists.validDrawings = new List<string>();
                myLists.invalidDrawings = new List<string>();
                myLists.validScripts = new List<string>();
                myLists.invalidScripts = new List<string>();

                // ParseXML appends to the four lists created above; it does not create them.
                ParseXML(node, ref myLists);

                // Add valid files to Scripting listboxes.
                foreach (var dwg in myLists.validDrawings)
                {
                    DWGForScripting.Items.Add(dwg);
                }
                foreach (var scr in myLists.validScripts)
                {
                    ScriptForScripting.Items.Add(scr);
                }

                // Notify about invalid drawings and scripts that exist in save-state XML files that no longer exist on the machine.
                if (myLists.invalidDrawings.Count > 0)
                {
                    var invalidDWGMessage = string.Join("\n", myLists.invalidDrawings.ToArray());
                    MessageBox.Show("The following invalid drawing paths were ignored: \n" + invalidDWGMessage);
                }
                if (myLists.invalidScripts.Count > 0)
                {
                    var invalidScrMessage = string.Join("\n", myLists.invalidScripts.ToArray());
                    MessageBox.Show("The following invalid script paths were ignored: \n" + invalidScrMessage);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
            }
            CheckCreateScriptButton();
           // Batches from an earlier Create no longer match the loaded lists, so Run stays
           // disabled until Create is used again.
           RunScriptButton.IsEnabled = false;
        }

        // Data structure filled by ParseXML.
        struct validAndInvalidLists
        {
            /// <summary>
            /// Filled in document order; a path counts as valid when File.Exists returned true at
            /// load time.
            /// </summary>
            public List<string> validDrawings;
            public List<string> invalidDrawings;
            public List<string> validScripts;
            public List<string> invalidScripts;
        };

        
        /// <summary>
        /// Visits children before the node itself, so any element named drawing or script at any
        /// depth is collected, not only those under drawings and scripts. InnerText joins all the
        /// text nested inside the element.
        /// </summary>
        private void ParseXML(XmlNode node, ref validAndInvalidLists myLists)
        {
            // Recursive function for visiting each XmlNode in the savestate file.
            if (node.HasChildNodes)
            {
                foreach (XmlNode child in node.ChildNodes)
                {
                    ParseXML(child, ref myLists);
                }
            }
            if (node.Name == "drawing")
            {
                var dwgText = node.InnerText;
                if (File.Exists(dwgText))
                {
                    myLists.validDrawings.Add(dwgText);
                }
                else
                {
                    myLists.invalidDrawings.Add(dwgText);
                }
            }
            if (node.Name == "script")
            {
                var scrText = node.InnerText;
                if (File.Exists(scrText))
                {
                    myLists.validScripts.Add(scrText);
                }
                else
                {
                    myLists.invalidScripts.Add(scrText);
                }
            }
        }

        /// <summary>
        /// Enter adds the selected drawings; every key is marked handled here, unlike in the script
        /// list handlers below.
        /// </summary>
        private void DWGFilesFound_KeyDown(object sender, KeyEventArgs e)
        {
            if (DWGFilesFound.SelectedItems != null)
            {
                if (e.Key == Key.Return)
                {
                    AddDWG();
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Delete removes the selected drawings from the scripting list.
        /// </summary>
        private void DWGForScripting_KeyDown(object sender, KeyEventArgs e)
        {
            if (DWGForScripting.SelectedItems != null)
            {
                if (e.Key == Key.Delete)
                {
                    RemoveDWG();
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Enter adds the selected scripts; the key event is left unhandled, so it keeps routing.
        /// </summary>
        private void ScriptFilesFound_KeyDown(object sender, KeyEventArgs e)
        {
            if (ScriptFilesFound.SelectedItems != null)
            {
                if (e.Key == Key.Return)
                {
                    AddScript();
                }
            }
        }

        /// <summary>
        /// Delete removes the selected scripts from the scripting list; the event is left
        /// unhandled.
        /// </summary>
        private void ScriptForScripting_KeyDown(object sender, KeyEventArgs e)
        {
            if (ScriptForScripting.SelectedItems != null)
            {
                if (e.Key == Key.Delete)
                {
                    RemoveScript();
                }
            }
        }
    }
}
