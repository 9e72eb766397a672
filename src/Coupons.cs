/*
 * Keeps three bindable coupon lists, one per listing kind: by buy time, by expire time and already
 * used. Each Add method appends a response's coupons to its list and returns that same list
 * instance. The Add methods never clear, so loading further pages accumulates; a caller must call
 * the matching Clear method before loading a fresh first page.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Garlalin.Connect;
using Garlalin.Data;
using Garlalin.Json;

namespace Garlalin
{
    public class Coupons
    {
        public ObservableCollection<Data.Coupon> buyTimeCoupons { get; set; }
        public ObservableCollection<Data.Coupon> expireTimeCoupons { get; set; }
        public ObservableCollection<Data.Coupon> hadUsedCoupons { get; set; }

        public Coupons()
        {
            buyTimeCoupons = new ObservableCollection<Data.Coupon>();
            expireTimeCoupons = new ObservableCollection<Data.Coupon>();
            hadUsedCoupons = new ObservableCollection<Data.Coupon>();
        }

        public ObservableCollection<Data.Coupon> AddBuyTimeCouponsCollection(Data.FindCoupons findCoupons)
        {
            // A null response or null array throws here; nothing is skipped.
            foreach (Coupon coupon in findCoupons.array)
            {
                buyTimeCoupons.Add(coupon);
            }
            return buyTimeCoupons;
        }

        public void ClearBuyTimeCoupons() 
        {
            buyTimeCoupons.Clear();
        }

        public ObservableCollection<Data.Coupon> AddExpireTimeCouponsCollection(Data.FindCoupons findCoupons)
        {
            foreach (Coupon coupon in findCoupons.array)
            {
                expireTimeCoupons.Add(coupon);
            }
            return expireTimeCoupons;
        }

        public void ClearExpireTimeCoupons()
        {
            expireTimeCoupons.Clear();
        }

        public ObservableCollection<Data.Coupon> AddHadUsedCouponsCollection(Data.FindCoupons findCoupons)
        {
            foreach (Coupon coupon in findCoupons.array)
            {
                hadUsedCoupons.Add(coupon);
            }
            return hadUsedCoupons;
        }

        public void ClearHadUsedCoupons()
        {
            hadUsedCoupons.Clear();
        }
    }
}
