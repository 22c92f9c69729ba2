/*
 * Reply carrying the market prices for ore, food, stone and timber, plus the sell and buy tax
 * rates. The values are stored through protected setters with no getters, so only this class and
 * its subclasses can set them.
 */
namespace Belvevik.Kotr.Context.Events
{
	using Belvevik.Kotr.Context.Events;

	public class GetMarketPricesResponseEvent : ResponseEvent
	{
		private int _timberPrice;

		private int _foodPrice;

		private int _stonePrice;

		private int _orePrice;

		private float _buyTax;

		private float _sellTax;

		protected float BuyTax
		{
			set
			{
				this._buyTax = value;
			}
		}

		protected int FoodPrice
		{
			set
			{
				this._foodPrice = value;
			}
		}

		protected int OrePrice
		{
			set
			{
				this._orePrice = value;
			}
		}

		protected float SellTax
		{
			set
			{
				this._sellTax = value;
			}
		}

		protected int StonePrice
		{
			set
			{
				this._stonePrice = value;
			}
		}

		protected int TimberPrice
		{
			set
			{
				this._timberPrice = value;
			}
		}

		/// <summary>
		/// The four int prices sit side by side in the order ore, food, stone, timber, so swapping
		/// two of them still compiles; keep to this order exactly.
		/// </summary>
		public GetMarketPricesResponseEvent(int orePrice, int foodPrice, int stonePrice, int timberPrice, float sellTax, float buyTax) : base("GET_MARKETPRICES_RESPONSE")
		{
			this.OrePrice = orePrice;
			this.FoodPrice = foodPrice;
			this.StonePrice = stonePrice;
			this.TimberPrice = timberPrice;
			this.SellTax = sellTax;
			this.BuyTax = buyTax;
		}

		/// <summary>
		/// Same as above, but passes an explicit error flag to the base.
		/// </summary>
		public GetMarketPricesResponseEvent(int orePrice, int foodPrice, int stonePrice, int timberPrice, float sellTax, float buyTax, bool hasErrors) : base("GET_MARKETPRICES_RESPONSE", hasErrors)
		{
			this.OrePrice = orePrice;
			this.FoodPrice = foodPrice;
			this.StonePrice = stonePrice;
			this.TimberPrice = timberPrice;
			this.SellTax = sellTax;
			this.BuyTax = buyTax;
		}
	}
}
