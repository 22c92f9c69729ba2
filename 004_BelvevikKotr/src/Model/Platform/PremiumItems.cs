/*
 * Wraps the list of premium items parsed from the JSON "items" array, one PremiumItem per element
 * in array order; an empty array gives an empty list.
 */
using System.Collections;
using System.Collections.Generic;

namespace Belvevik.Kotr.Model.Platform
{
    public class PremiumItems
    {
        public PremiumItems(List<PremiumItem> items)
        {
            Items = items;
        }
    
        public List<PremiumItem> Items { get; protected set; }

        public static PremiumItems FromJson(JsonNode json)
        {
            List<PremiumItem> items = new List<PremiumItem>();
            ArrayList jsonObjectList = json.GetField("items").list;
            foreach(JsonNode premiumItemNode in jsonObjectList)
            {
                items.Add(PremiumItem.FromJson(premiumItemNode));
            }

            return new PremiumItems(items);
        }
    }    
}
