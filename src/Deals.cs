/*
 * Keeps one list of every deal plus five per-category lists, all as ObservableCollections so that
 * bound views update as items are added or removed. The collections are created once in the
 * constructor, and BuildCollection refills them from a FindDeals response, so a caller can bind to
 * them before any data arrives.
 */
namespace Garlalin
{
    public class Deals
    {
        public System.Collections.ObjectModel.ObservableCollection<Garlalin.Data.Deal> allDeals { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<Garlalin.Data.Deal> meishiDeals { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<Garlalin.Data.Deal> yuleDeals { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<Garlalin.Data.Deal> shenghuoDeals { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<Garlalin.Data.Deal> wanggouDeals { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<Garlalin.Data.Deal> qitaDeals { get; set; }

        public Deals()
        {
            allDeals = new System.Collections.ObjectModel.ObservableCollection<Garlalin.Data.Deal>();
            meishiDeals = new System.Collections.ObjectModel.ObservableCollection<Garlalin.Data.Deal>();
            yuleDeals = new System.Collections.ObjectModel.ObservableCollection<Garlalin.Data.Deal>();
            shenghuoDeals = new System.Collections.ObjectModel.ObservableCollection<Garlalin.Data.Deal>();
            wanggouDeals = new System.Collections.ObjectModel.ObservableCollection<Garlalin.Data.Deal>();
            qitaDeals = new System.Collections.ObjectModel.ObservableCollection<Garlalin.Data.Deal>();
        }

        public void BuildCollection(Garlalin.Data.FindDeals findDeals)
        {
            // Clearing instead of replacing keeps the same collection instances, so existing
            // bindings see a reset followed by each new item, and a second call never accumulates
            // old deals.
            allDeals.Clear();
            meishiDeals.Clear();
            yuleDeals.Clear();
            shenghuoDeals.Clear();
            wanggouDeals.Clear();
            qitaDeals.Clear();
            // findDeals.array must not be null, or the foreach throws.
            foreach (var deal in findDeals.array)
            {
                this.allDeals.Add(deal);
                // Each deal goes into allDeals and into at most one category list; a catalog
                // outside the five cases stays only in allDeals.
                switch (deal.firCatalogId)
                {
                    case Garlalin.Data.Deal.DealCatalog.Meishi:
                        meishiDeals.Add(deal);
                        break;
                    case Garlalin.Data.Deal.DealCatalog.Yule:
                        yuleDeals.Add(deal);
                        break;
                    case Garlalin.Data.Deal.DealCatalog.Shenghuo:
                        shenghuoDeals.Add(deal);
                        break;
                    case Garlalin.Data.Deal.DealCatalog.Wanggou:
                        wanggouDeals.Add(deal);
                        break;
                    case Garlalin.Data.Deal.DealCatalog.Qita:
                        qitaDeals.Add(deal);
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
