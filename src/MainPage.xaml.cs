/*
 * Shows deals for the chosen city on a pivot whose title includes the city name. When no city is
 * stored, the first load sends the user to CityChoosePage. Later loads download deals through
 * DataDownload whenever none are loaded yet or the stored city's areaId has changed. The completed
 * handler fills the shared Deals resource, sets each category's empty-state grid and shows the
 * lists again. Selecting a deal hands its id to DealDetailPage through settings.DealId.
 */
using System;
using Garlalin.Data;
using Garlalin.Connect;
using Microsoft.Phone.Controls;
using System.Windows;
using System.Windows.Navigation;
using System.Windows.Controls;
using Microsoft.Phone.Shell;

namespace Garlalin
{
    public partial class MainPage : PhoneApplicationPage
    {
        private SettingsReader settings = new SettingsReader();
        private FindDeals findDeals = null;

        private bool needChooseCity = false;
        private TitleWithCity title = null;
        private City city = null;

        public MainPage()
        {
            InitializeComponent();

            title = new TitleWithCity("今日团购");
            dealsPivot.Title = title;

            city = settings.City;
            if (city == null)
                this.needChooseCity = true;
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // The flag is cleared before navigating, so returning from the city page falls through
            // to the download branch instead of redirecting again.
            if (needChooseCity == true)
            {
                this.needChooseCity = false;
                CityChooseMenuItem_Click(null,null);
            }
            else if (findDeals == null || city.areaId != settings.City.areaId)
            {
                // Reached when no deals are loaded yet or the stored city has a different areaId.
                // After the first redirect the city field is still null, but findDeals is null as
                // well, so the condition short-circuits before city.areaId is read.
                city = settings.City;
                // If the user came back without choosing a city, City.DefaultCity is used and
                // saved, so later loads find it.
                if (city == null)
                    city = settings.City = City.DefaultCity;
                RefreshDeals();
            }
        }

        //跳转到Deal详细页面
        private void dealListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox listBox = sender as ListBox;
            object obj = listBox.SelectedItem;
            if (obj is Deal)
            {
                settings.DealId = (obj as Deal).id;
                NavigationService.Navigate(new Uri("/DealDetailPage.xaml", UriKind.Relative));
            }
            // The handler is unhooked while the selection is reset to -1, so clearing it does not
            // re-enter this method. This also lets the same deal be tapped again after coming
            // back.
            listBox.SelectionChanged -= new SelectionChangedEventHandler(dealListBox_SelectionChanged);
            listBox.SelectedIndex = -1;
            listBox.SelectionChanged += new SelectionChangedEventHandler(dealListBox_SelectionChanged); 
        }

        private void RefreshIconButton_Click(object sender, EventArgs e)
        {
            RefreshDeals();
        }

        private void RefreshDeals()
        {
            // Reads the city from settings on each refresh rather than from the field, and shows
            // its short name in the title before the download starts.
            City city = settings.City;
            title.SetCityName(city.shortName);

            DataDownload dd = new DataDownload();
            dd.OnDataDownloadStarted += new DataDownload.DataDownloadStarted(dataDownload_OnDataDownloadStarted);
            dd.OnDataDownloadCompleted += new DataDownload.DataDownloadCompleted(dataDownload_OnDataDownloadCompleted);
            dd.FindDeals(city.areaId);
        }

        private void dataDownload_OnDataDownloadStarted(object sender)
        {
            dealGrid.Visibility = Visibility.Collapsed;
            meishiGrid.Visibility = Visibility.Collapsed;
            yuleGrid.Visibility = Visibility.Collapsed;
            shenghuoGrid.Visibility = Visibility.Collapsed;
            wanggouGrid.Visibility = Visibility.Collapsed;
            qitaGrid.Visibility = Visibility.Collapsed;
            loadingGrid.Visibility = Visibility.Visible;
        }

        void dataDownload_OnDataDownloadCompleted(object sender, DataDownloadEventArgs e)
        {
            // On failure only the loading grid is hidden; the six content grids stay collapsed and
            // a message box reports the error.
            loadingGrid.Visibility = Visibility.Collapsed;
            object obj = e.data;
            if (obj != null && obj is FindDeals)
            {
                findDeals = obj as FindDeals;
                // Stores the offset between server time and device time in a static field. A
                // server time of 10:05 against a device time of 10:00 gives +5 minutes.
                FindDeals.relativeErrorTimeSpan = findDeals.nowDateTime.Subtract(DateTime.Now);
                (this.Resources["dealCollection"] as Deals).BuildCollection(findDeals);
                // The list boxes are checked after the rebuild, so each category shows its empty
                // placeholder when it ends up with no items.
                dealEmptyGrid.Visibility = dealListBox.Items.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
                meishiEmptyGrid.Visibility = meishiListBox.Items.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
                yuleEmptyGrid.Visibility = yuleListBox.Items.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
                shenghuoEmptyGrid.Visibility = shenghuoListBox.Items.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
                wanggouEmptyGrid.Visibility = wanggouListBox.Items.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
                qitaEmptyGrid.Visibility = qitaListBox.Items.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
                dealGrid.Visibility = Visibility.Visible;
                meishiGrid.Visibility = Visibility.Visible;
                yuleGrid.Visibility = Visibility.Visible;
                shenghuoGrid.Visibility = Visibility.Visible;
                wanggouGrid.Visibility = Visibility.Visible;
                qitaGrid.Visibility = Visibility.Visible;
            }
            else
                MessageBox.Show("网络错误，请稍后重试");
        }
        
        private void CityChooseMenuItem_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/CityChoosePage.xaml", UriKind.Relative));
        }

        private void TravelIconButton_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/TravelDealPage.xaml", UriKind.Relative));
        }

        private void VouchersMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void MyGarlalinIconButton_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/MyGarlalinPage.xaml", UriKind.Relative));
        }

        private void AboutMenuItem_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/AboutPage.xaml", UriKind.Relative));
        }
    }
}
