using System.Windows;
using System.Windows.Controls;

namespace AutoCAD_Scripter
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About : Window
    {
        /// <summary>
        /// Window with no code-behind logic beyond loading its markup.
        /// </summary>
        public About()
        {
            InitializeComponent();
        }
    }
}
