/*
 * Lets the user view and change three executable paths held in static fields of MainWindow: the
 * acad.exe, accoreconsole.exe and text editor locations. The constructor copies the current values
 * into text boxes, each browse button fills its box from a file dialog, and OK copies each box
 * back and saves it through MainWindow.WriteSetting only when that file exists. Cancel closes
 * without writing anything.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace AutoCAD_Scripter
{
    /// <summary>
    /// Interaction logic for Preferences.xaml
    /// </summary>
    public partial class Preferences : Window
    {
        public Preferences()
        {
            InitializeComponent();
            // These assignments must follow InitializeComponent, since the text boxes are created
            // when the XAML loads.
            acadTextBox.Text = MainWindow.acadPath;
            accoreconsoleTextBox.Text = MainWindow.accoreconsolePath;
            textEditorTextBox.Text = MainWindow.textEditorPath;
        }

        private void acadPathButton_Click(object sender, RoutedEventArgs e) {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.CheckFileExists = true; openFileDialog.CheckPathExists = true;
            openFileDialog.DefaultExt = ".exe";
            openFileDialog.Filter = "Executable (.exe)|*.exe|All Files (*.*)|*.*";
            openFileDialog.Title = "Location of acad.exe";
            // Starts the dialog in the folder of the current path when that folder exists,
            // otherwise under the Autodesk install folder; FileName then preselects acad.exe
            // either way.
            if (Directory.Exists(Path.GetDirectoryName(acadTextBox.Text))) { openFileDialog.InitialDirectory = Path.GetDirectoryName(acadTextBox.Text); }
            else { openFileDialog.InitialDirectory = @"C:\Program Files\Autodesk"; }
            openFileDialog.FileName = "acad.exe";
            // ShowDialog returns a nullable bool, so only an explicit true, meaning a confirmed
            // choice, updates the box; cancelling leaves the old text.
            if (openFileDialog.ShowDialog() == true) { acadTextBox.Text = openFileDialog.FileName; }
        }

        private void accoreconsolePathButton_Click(object sender, RoutedEventArgs e) {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.CheckFileExists = true; openFileDialog.CheckPathExists = true;
            openFileDialog.DefaultExt = ".exe";
            openFileDialog.Filter = "Executable (.exe)|*.exe|AllFiles|*.*";
            openFileDialog.Title = "Location of accoreconsole.exe";
            if (Directory.Exists(Path.GetDirectoryName(accoreconsoleTextBox.Text))) { openFileDialog.InitialDirectory = Path.GetDirectoryName(accoreconsoleTextBox.Text); }
            else { openFileDialog.InitialDirectory = @"C:\Program Files\Autodesk"; }
            openFileDialog.FileName = "accoreconsole.exe";
            if (openFileDialog.ShowDialog() == true) { accoreconsoleTextBox.Text = openFileDialog.FileName; }
        }

        private void textEditorPathButton_Click(object sender, RoutedEventArgs e) {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.CheckFileExists = true; openFileDialog.CheckPathExists = true;
            openFileDialog.DefaultExt = ".exe";
            openFileDialog.Filter = "Executable (.exe) | *.exe|All Files|*.*";
            openFileDialog.Title = "Location of text editor";
            // Unlike the other two browsers, notepad.exe is preselected only when falling back to
            // the system folder; when the current folder exists no file name is suggested.
            if (Directory.Exists(Path.GetDirectoryName(textEditorTextBox.Text))) { openFileDialog.InitialDirectory = Path.GetDirectoryName(textEditorTextBox.Text); }
            else { openFileDialog.InitialDirectory = @"C:\Windows\system32"; openFileDialog.FileName = "notepad.exe";
            }
            if (openFileDialog.ShowDialog() == true) { textEditorTextBox.Text = openFileDialog.FileName; }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e) {
            bool doClose = true;
            // Each path is handled on its own: a box naming a missing file is skipped without a
            // message, keeping the previous MainWindow value and setting, while the other paths
            // are still saved.
            if (File.Exists(acadTextBox.Text)) {
                MainWindow.acadPath = acadTextBox.Text;
                MainWindow.WriteSetting("acadPath", MainWindow.acadPath); 
            }
            else { /* invalid acad.exe path */ }
            if (File.Exists(accoreconsoleTextBox.Text)) {
                MainWindow.accoreconsolePath = accoreconsoleTextBox.Text;
                MainWindow.WriteSetting("accoreconsolePath", MainWindow.accoreconsolePath); 
            }
            else { /* invalid accoreconsole.exe path */ }
            if (File.Exists(textEditorTextBox.Text)) {
                MainWindow.textEditorPath = textEditorTextBox.Text;
                MainWindow.WriteSetting("textEditorPath", MainWindow.textEditorPath); 
            }
            else { /* invalid text editor exe path */ }
            // doClose stays true on every path through this method, so OK always closes the
            // window.
            if (doClose == true) { Close(); }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e) {
            // Closes without touching MainWindow fields or settings, so any edits in the text
            // boxes are discarded.
            Close();
        }
    }
}
