/*
 * Code-behind for a loading indicator; it only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Garlalin
{
    public partial class LoadingUserControl : UserControl
    {
        public LoadingUserControl()
        {
            InitializeComponent();
        }
    }
}
