/*
 * A title block whose text is fixed when the control is created, with a city name that SetCityName
 * can change later.
 */
using System.Windows.Controls;

namespace Garlalin
{
    public partial class TitleWithCity : UserControl
    {
        public TitleWithCity(string title)
        {
            InitializeComponent();

            titleTextBlock.Text = title;
        }

        public void SetCityName(string cityName)
        {
            cityNameTextBlock.Text = cityName;
        }
    }
}
