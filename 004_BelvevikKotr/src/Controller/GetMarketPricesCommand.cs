using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Controller
{
    /// <summary>
    /// Fetches the four resource prices and the buy and sell taxes.
    /// </summary>
    public class GetMarketPricesCommand : BaseNetCommand
    {
        public GetMarketPricesCommand(BaseNetContext context)
            : base(context)
        {}

        public override string GetPath()
        {
            return "get_prices";
        }

        public override string GetRequestBody(Event evt)
        {
            return "{}";
        }

        protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, Event trigger)
        {
            // The fields are read from "handler_response" only when hasErrors is not set.
            JsonNode resp = responseData.GetField("handler_response");

            // An error reply carries no prices, so the error event holds zeros and the error flag.
            if (hasErrors == true)
                return new GetMarketPricesResponseEvent(0, 0, 0, 0,
                                                      0, 0, hasErrors);
            else
                return new GetMarketPricesResponseEvent(resp.GetField("iron_price").i, resp.GetField("food_price").i, resp.GetField("stone_price").i, resp.GetField("wood_price").i,
                                                      resp.GetField("sell_tax").f, resp.GetField("buy_tax").f);
        }

    }
}
