/*
 * Defines a window that loads its XAML layout when constructed and provides a SaveProject handler
 * for that layout to wire up.
 */
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace AutoCAD_Scripter
{
    /// <summary>
    /// Interaction logic for ClosePrompt.xaml
    /// </summary>
    public partial class ClosePrompt : Window
    {
        public ClosePrompt()
        {
            InitializeComponent();
        }

        private void SaveProject(object sender, RoutedEventArgs e)
        {
        }
    }
}
