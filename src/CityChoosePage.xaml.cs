/*
 * Lets the user pick a city from a downloaded list that is filtered by a search box. On load it
 * reuses the city list cached in SettingsReader, or downloads it through DataDownload and caches
 * the result. Either way, SetCityList rebuilds the bound collection using the current search text.
 * Typing filters the list again, the refresh button downloads it again, and choosing an entry
 * stores it as settings.City and goes back to the previous page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Garlalin.Data;
using Garlalin.Connect;
using System.Windows.Input;

namespace Garlalin
{
    public partial class CityChoosePage : PhoneApplicationPage
    {
        SettingsReader settings = new SettingsReader();
        FindCitys findCitys = null;

        public CityChoosePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The assignment also keeps the field in step with the cache, and a download starts only
        /// when the cache is null.
        /// </summary>
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            if ((findCitys = settings.FindCitys) == null)
                RefreshFindCitys();
            else
                SetCityList();
        }

        private void SetCityList()
        {
            // Rebuilds from settings.FindCitys with the box's text as the key, so the first fill
            // and every keystroke take the same path. The empty-state grid is shown when no item
            // matches.
            string keystr = SearchKeyTextBox.Text;
            (this.Resources["cityCollection"] as Citys).BuildCollection(settings.FindCitys, keystr);
            if (cityListBox.Items.Count == 0)
                cityEmptyGrid.Visibility = System.Windows.Visibility.Visible;
            else
                cityEmptyGrid.Visibility = System.Windows.Visibility.Collapsed;
            ContentPanel.Visibility = System.Windows.Visibility.Visible;
        }

        private void RefreshFindCitys()
        {
            DataDownload dd = new DataDownload();
            dd.OnDataDownloadStarted += new DataDownload.DataDownloadStarted(dataDownload_OnDataDownloadStarted);
            dd.OnDataDownloadCompleted += new DataDownload.DataDownloadCompleted(dataDownload_OnDataDownloadCompleted);
            dd.FindCitys();
        }

        void dataDownload_OnDataDownloadCompleted(object sender, DataDownloadEventArgs e)
        {
            loadingGrid.Visibility = System.Windows.Visibility.Collapsed;
            object obj = e.data;
            if (obj != null && obj is FindCitys )
            {
                // Storing the list in settings lets later visits skip the download.
                findCitys = settings.FindCitys = obj as FindCitys;
                SetCityList();
            }
            else
                MessageBox.Show("网络错误，请稍后重试");
        }

        private void dataDownload_OnDataDownloadStarted(object sender)
        {
            loadingGrid.Visibility = System.Windows.Visibility.Visible;
            ContentPanel.Visibility = System.Windows.Visibility.Collapsed;
        }


        private void SearchKeyTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetCityList();
        }

        private void RefreshIconButton_Click(object sender, EventArgs e)
        {
            RefreshFindCitys();
        }

        private void cityListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox listBox = sender as ListBox;
            object obj = listBox.SelectedItem;
            if (obj is City)
                settings.City = obj as City;

            // Going back lets the previous page read the new settings.City when it loads again.
            if (NavigationService.CanGoBack)
                NavigationService.GoBack();
        }

        private void SearchKeyTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Moving focus to the page takes it off the text box, which dismisses the on-screen
            // keyboard.
            if (e.Key == Key.Enter)
                Focus();
        }

    }
}
