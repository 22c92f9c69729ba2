/*
 * Describes a purchasable store item: price data, store and external ids, and virtual goods
 * quantity. FromJson fills these from the platform JSON and leaves the three localized strings
 * null. The second constructor copies an existing item and supplies a localized price, title and
 * description, giving a new object rather than changing the original.
 */
namespace Belvevik.Kotr.Model.Platform  
{
    public class PremiumItem
    {
        /// <summary>
        /// Arguments are stored in the order given; the last three land in the Localized
        /// properties, and passing null leaves them unset.
        /// </summary>
        public PremiumItem(string currency, int priceId, string name, double price, int status, string storeId, int virtualGoodQuantity, 
            string virtualName, string externalId, string LocalPrice, string LocalTitle, string LocalDescription)
        {
            this.Currency = currency;
            this.PriceId = priceId;
            this.Name = name;
            this.Price = price;
            this.Status = status;
            this.StoreId = storeId;
            this.VirtualGoodQuantity = virtualGoodQuantity;
            this.VirtualName = virtualName;
            this.ExternalId = externalId;
            this.LocalizedPrice = LocalPrice;
            this.LocalizedTitle = LocalTitle;
            this.LocalizedDescription = LocalDescription;
        }

        //create a new premium item but with io's locally generated localized price and title instead of needed to use the json passed from the platform api
        public PremiumItem(PremiumItem premiumItem, string LocalPrice, string LocalTitle, string LocalDescription)
        {
            // All nine non-localized values are copied; the three localized ones come only from
            // the arguments, never from premiumItem.
            this.Currency = premiumItem.Currency;
            this.PriceId = premiumItem.PriceId;
            this.Name = premiumItem.Name;
            this.Price = premiumItem.Price;
            this.Status = premiumItem.Status;
            this.StoreId = premiumItem.StoreId;
            this.VirtualGoodQuantity = premiumItem.VirtualGoodQuantity;
            this.VirtualName = premiumItem.VirtualName;
            this.ExternalId = premiumItem.ExternalId;
            this.LocalizedPrice = LocalPrice;
            this.LocalizedTitle = LocalTitle;
            this.LocalizedDescription = LocalDescription;
        }

        public string Currency { get; protected set; }
        public int PriceId { get; protected set; }
        public string Name { get; protected set; }
        /// <summary>
        /// Price is a double read directly from JSON and is separate from the LocalizedPrice text.
        /// </summary>
        public double Price { get; protected set; }
        public int Status { get; protected set; }
        public string StoreId { get; protected set; }
        public int VirtualGoodQuantity { get; protected set; }
        public string VirtualName { get; protected set; }
        public string ExternalId { get; protected set; }
        public string LocalizedPrice { get; protected set; }
        public string LocalizedTitle { get; protected set; }
        public string LocalizedDescription { get; protected set; }

        public static PremiumItem FromJson(JsonNode json)
        {            
            // Field names map as follows: "item_price_id" goes to PriceId, "price" is read as a
            // double into Price, and "virtual_good_quantity" goes to VirtualGoodQuantity. Status
            // is kept as a raw integer.
            return new PremiumItem(
                json["currency"].str,
                json["item_price_id"].i,
                json["name"].str,
                json["price"].d,
                json["status"].i,
                json["store_id"].str,
                json["virtual_good_quantity"].i,
                json["virtual_name"].str,
                json["external_id"].str,
                null,
                null,
                null
            );
        }
    }
}
