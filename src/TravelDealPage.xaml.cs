/*
 * Lists the travel deals for the city stored in settings. On the first Loaded event, and on each
 * press of the refresh button, it downloads deals for that city's areaId. While the download runs,
 * a loading overlay is shown and the content is hidden. On success it fills the shared
 * dealCollection resource, shows an empty hint if there are no items, and shows the content again.
 * Tapping a deal stores its id in settings and opens the detail page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Garlalin.Data;
using Garlalin.Connect;

namespace Garlalin
{
    public partial class TravelDealPage : PhoneApplicationPage
    {
        /// <summary>
        /// The last successful result. While it is non-null, later Loaded events do not download
        /// again.
        /// </summary>
        private FindTravelDeals findTravelDeals;
        private SettingsReader settings = new SettingsReader(); //传值存值用到的结构体辅助类

        // Constructor
        public TravelDealPage()
        {
            InitializeComponent();
        }

        private void PhoneApplicationPage_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (findTravelDeals == null)
            { //没经过下载时下载
                Refresh();
            }
        }

        private void travelDealsListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox listBox = sender as ListBox;
            var selectedItem = listBox.SelectedItem;
            if (selectedItem is Deal)
            {
                settings.DealId = (selectedItem as Deal).id;
                NavigationService.Navigate(new Uri("/DealDetailPage.xaml", UriKind.Relative));
            }

            // The handler is detached while the selection is cleared, because clearing it raises
            // SelectionChanged again. Clearing it lets the same deal be tapped again.
            listBox.SelectionChanged -= travelDealsListBox_SelectionChanged;
            listBox.SelectedIndex = -1;
            listBox.SelectionChanged += travelDealsListBox_SelectionChanged;
        }

        private void RefreshIconButton_Click(object sender, System.EventArgs e)
        {
            Refresh();
        }

        private void Refresh()
        {
            DataDownload dataDownload = new DataDownload(); //声明一个数据下载类

            dataDownload.OnDataDownloadStarted += new DataDownload.DataDownloadStarted(dataDownload_OnDataDownloadStarted); //传入数据下载开始方法
            dataDownload.OnDataDownloadCompleted += new DataDownload.DataDownloadCompleted(dataDownload_OnDataDownloadCompleted); //传入数据下载完成方法
            // Expects a city to be stored in settings already, because its areaId is read without
            // a null check.
            dataDownload.FindTravelDeals(settings.City.areaId); //传入城市id，下载旅游团购商家
        }

        void dataDownload_OnDataDownloadStarted(object sender)
        {
            loadingGrid.Visibility = System.Windows.Visibility.Visible; //载入提示框出现
            ContentPanel.Visibility = System.Windows.Visibility.Collapsed; //内容框隐藏
        }

        void dataDownload_OnDataDownloadCompleted(object sender, DataDownloadEventArgs e)
        {
            loadingGrid.Visibility = System.Windows.Visibility.Collapsed; //下载完成，载入框隐藏
            var data = e.data; //返回的值赋给数据实例
            // On missing or wrong-typed data, the content panel stays collapsed from the start
            // handler, and only the error message is shown.
            if (data != null && data is FindTravelDeals)
            {
                findTravelDeals = data as FindTravelDeals; //数据转化为FindTravelDeals类，并缓存，方便下次直接读取
                (Resources["dealCollection"] as TravelDeals).BuildCollection(findTravelDeals); //集合添加商家                
                travelDealEmptyGrid.Visibility = travelDealsListBox.Items.Count == 0 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed; //判断是否显示没有商家文本框
                ContentPanel.Visibility = System.Windows.Visibility.Visible; //内容框显示
            }
            else
                MessageBox.Show("网络错误，请稍后重试");
        }
    }
}
