using System.Windows;
using System.Windows.Controls;

namespace AutoCAD_Scripter {
    /// <summary>
    /// Interaction logic for Open.xaml
    /// </summary>
    public partial class Open : Window {
        /// <summary>
        /// Window with no code-behind logic beyond loading its markup.
        /// </summary>
        public Open() {
            InitializeComponent();
        }
    }
}
