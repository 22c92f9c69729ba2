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
            // The fields are read from "handler_response" even when hasErrors is set, so a reply
            // missing them throws here.
            JsonNode resp = responseData.GetField("handler_response");

            // The two branches differ only in whether the error flag goes into the event.
            if (hasErrors == true)
                return new GetMarketPricesResponseEvent(resp.GetField("iron_price").i, resp.GetField("food_price").i, resp.GetField("stone_price").i, resp.GetField("wood_price").i,
                                                      resp.GetField("sell_tax").f, resp.GetField("buy_tax").f, hasErrors);
            else
                return new GetMarketPricesResponseEvent(resp.GetField("iron_price").i, resp.GetField("food_price").i, resp.GetField("stone_price").i, resp.GetField("wood_price").i,
                                                      resp.GetField("sell_tax").f, resp.GetField("buy_tax").f);
        }

    }
}
