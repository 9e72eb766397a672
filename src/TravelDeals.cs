/*
 * Holds travel deals in one reusable bindable collection. BuildCollection replaces the contents
 * with each new response rather than appending. Unlike Citys, it has no null check, so a null
 * response or array throws after the list has already been cleared.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Garlalin.Data;

namespace Garlalin
{
    public class TravelDeals
    {
        public TravelDeals() 
        {
            travelDeals = new ObservableCollection<Data.Deal>();
        }

        public ObservableCollection<Data.Deal> travelDeals
        {
            get;
            set;
        }

        public ObservableCollection<Data.Deal> BuildCollection(Data.FindTravelDeals findTravelDeals)
        {
            // Clearing first means a failure below leaves the list empty instead of showing stale
            // deals.
            travelDeals.Clear();
            foreach (Deal deal  in findTravelDeals.array)
            {
                travelDeals.Add(deal);
            }
            return travelDeals;
        }
    }
}
