/*
 * Builds market exchange settings from a parsed JSON node: each entry of the "rates" array becomes
 * a MarketRate holding its integer "amounts" list and its "exchange" float, kept in array order.
 */
using System.Collections;
using System.Collections.Generic;

namespace Belvevik.Kotr.Model
{
    public class MarketConfig
    {
        public List<MarketRate> Rates { get; private set; }

        public static MarketConfig FromJson(JsonNode jsonData)
        {
            MarketConfig cfg = new MarketConfig();
            List<MarketRate> rates = new List<MarketRate>();
            // The list is attached before it is filled, so entries added below show up in
            // cfg.Rates; an empty "rates" array gives an empty list.
            cfg.Rates = rates;
            
            ArrayList jsonRates = jsonData["rates"].list;
            foreach(JsonNode node in jsonRates)
            {
                List<int> validAmounts = new List<int>();
                foreach(JsonNode amount in node["amounts"].list)
                {
                    validAmounts.Add(amount.i);
                }
                rates.Add(new MarketRate(validAmounts, node["exchange"].f));
            }

            return cfg;
        }
    }

    public class MarketRate
    {
        public List<int> ValidAmounts { get; private set; }
        public float Exchange { get; private set; }

        public MarketRate(List<int> validAmounts, float exchange)
        {
            this.Exchange = exchange;
            this.ValidAmounts = validAmounts;
        }
    }
}
