/*
 * Fetches the items of a store, priced in one currency, with a plain GET. Execute formats the
 * store id and currency code into the path template, logs the full URL at debug level and calls
 * DoGetOnly with only the URL and the handler, so neither GetRequestBody nor GetHeaders is used.
 * The whole reply is parsed with PremiumItems.FromJson.
 */
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Service;
using Belvevik.Lumberjack;

namespace Belvevik.Kotr.Controller
{
	public class StoreItemsCommand : BaseNetCommand
	{
		public StoreItemsCommand(BaseNetCommand.BaseNetContext context) : base(context)
		{
		}
		
		public override void Execute(global::Belvevik.RoboPuppy.Event evt)
		{
			GetStoreItemsEvent getStoreItemsEvent = (GetStoreItemsEvent)evt;
			// For store id 3 and currency "USD" the path is "/v1/stores/3/items?currency=USD"; the
			// code is inserted as is, without URL encoding.
			string path = string.Format(this.GetPath(), getStoreItemsEvent.StoreId, getStoreItemsEvent.CurrencyCode);
			Logger.LogCommand(LogLevel.DEBUG,this.context.BaseUrl + path);
			this.context.RequestMaker.DoGetOnly(this.context.BaseUrl + path, new ResponseHandlerDelegate(this.ResponseHandler));
		}
	
		public override string GetPath()
		{
			return "/v1/stores/{0}/items?currency={1}";
		}
		
		public override string GetRequestBody(global::Belvevik.RoboPuppy.Event evt)
		{
			return "{}";
		}

		protected override ResponseEvent GetResponseEvent(JsonNode responseData,bool hasErrors, global::Belvevik.RoboPuppy.Event trigger)
		{
			if (hasErrors) {
				return new GetStoreItemsResponseEvent(true);
			}
			return new GetStoreItemsResponseEvent(PremiumItems.FromJson(responseData));
		}
	}
}
