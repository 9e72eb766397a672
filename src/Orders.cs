/*
 * Keeps three observable collections of orders, for all, unpaid and paid orders. Each grows by
 * appending a FindOrders result's array and is emptied by its Clear method.
 */
using System.Collections.ObjectModel;
namespace Garlalin
{
    public class Orders
    {
        public ObservableCollection<Data.Order> allOrders { get; set; }
        public ObservableCollection<Data.Order> nopayOrders { get; set; }
        public ObservableCollection<Data.Order> payedOrders { get; set; }
        public Orders()
        { 
            allOrders = new ObservableCollection<Data.Order>();
            nopayOrders = new ObservableCollection<Data.Order>();
            payedOrders = new ObservableCollection<Data.Order>();
        }

        /// <summary>
        /// Appends rather than replaces, so repeated calls accumulate results in the same
        /// collection object; call ClearAllOrders first to start over. The unpaid and paid variants
        /// follow the same pattern.
        /// </summary>
        public ObservableCollection<Data.Order> AddAllOrdersCollection(Data.FindOrders findOrders)
        {
            foreach (Data.Order order in findOrders.array)
                allOrders.Add(order);
            return allOrders;
        }

        public void ClearAllOrders()
        {
            allOrders.Clear();
        }

        public ObservableCollection<Data.Order> AddNopayOrdersCollection(Data.FindOrders findOrders)
        {
            foreach (Data.Order order in findOrders.array)
                nopayOrders.Add(order);
            return nopayOrders;
        }

        public void ClearNopayOrders()
        {
            nopayOrders.Clear();
        }

        public ObservableCollection<Data.Order> AddPayedOrdersCollection(Data.FindOrders findOrders)
        {
            foreach (Data.Order order in findOrders.array)
                payedOrders.Add(order);
            return payedOrders;
        }

        public void ClearPayedOrders()
        {
            payedOrders.Clear();
        }
    }
}
