/*
 * Filters a city list by a search key and fills one reusable bindable collection with the matches.
 * BuildCollection empties that collection first, so anything bound to DataCollection sees only the
 * latest result set.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Garlalin.Connect;
using Garlalin.Data;
using Garlalin.Json;

namespace Garlalin
{
    public class Citys
    {
        public Citys()
        {
            DataCollection = new ObservableCollection<Data.City>();
        }

        public ObservableCollection<Data.City> DataCollection { get; set; }

        public ObservableCollection<Data.City> BuildCollection(Data.FindCitys findCitys,string searchKey)
        {
            DataCollection.Clear();
            // A null response leaves the collection empty rather than failing.
            if (findCitys != null)
            {
                // A city matches when any of its three name fields contains the key as a
                // substring. An empty key matches every city, so "" returns the full list.
                var query = from city in findCitys.array
                            where city.areaName.Contains(searchKey) || city.cityUrl.Contains(searchKey) || city.shortName.Contains(searchKey)
                            select city;
                foreach (City city in query)
                {
                    DataCollection.Add(city);
                }
            }
            return DataCollection;
        }
    }
}
