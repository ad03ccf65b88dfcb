/*
 * Defines a window that only loads its XAML layout when constructed and has no code-behind logic
 * of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using Microsoft.Win32;

namespace AutoCAD_Scripter
{
    /// <summary>
    /// Interaction logic for Save.xaml
    /// </summary>
    public partial class Save : Window
    {
        public Save()
        {
            InitializeComponent();
        }
    }
}
