/*
 * A user control that only loads its XAML layout and has no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Garlalin
{
    public partial class LoginingUserControl : UserControl
    {
        public LoginingUserControl()
        {
            InitializeComponent();
        }
    }
}
