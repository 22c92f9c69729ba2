using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

/// <summary>
/// Shows a cost in silver, food, stone, timber and ore under a title. SetFlags picks which of the
/// five are shown (in that order); UpdateCanAfford colours red each cost the kingdom cannot pay.
/// </summary>
public class ResourcesWidget : MonoBehaviour
{
	[SerializeField] UILabel _title;
	[SerializeField] GameObject _silver;
	[SerializeField] GameObject _food;
	[SerializeField] GameObject _stone;
	[SerializeField] GameObject _timber;
	[SerializeField] GameObject _ore;
	[SerializeField] UILabel _silverLabel;
	[SerializeField] UILabel _foodLabel;
	[SerializeField] UILabel _stoneLabel;
	[SerializeField] UILabel _timberLabel;
	[SerializeField] UILabel _oreLabel;

	bool[] _flags = { true, true, true, true, true };
	ResourceBundle _costs = new ResourceBundle(0, 0, 0, 0, 0, 0);

	public void SetTitle(string title)
	{
		_title.text = title;
	}

	public void SetTitleActive(bool active)
	{
		_title.gameObject.SetActive(active);
	}

	public void SetFlags(bool silver, bool food, bool stone, bool timber, bool ore)
	{
		_flags = new bool[] { silver, food, stone, timber, ore };
		Refresh();
	}

	public void SetState(bool active)
	{
		gameObject.SetActive(active);
	}

	/// <summary>
	/// With hideZeroCosts a resource that costs nothing is hidden even when its flag shows it.
	/// </summary>
	public void SetCosts(ResourceBundle costs, bool hideZeroCosts = false)
	{
		_costs = costs;
		Refresh();
		if (hideZeroCosts)
		{
			int[] amounts = Amounts(costs);
			GameObject[] rows = Rows();
			for (int i = 0; i < rows.Length; i++)
			{
				rows[i].SetActive(_flags[i] && amounts[i] > 0);
			}
		}
	}

	public void SetCosts(Belvevik.Kotr.Api.ICostQuery query, bool hideZeroCosts = false)
	{
		SetCosts(new ResourceBundle(query.SilverCost, query.FoodCost, query.StoneCost, query.TimberCost, query.OreCost, 0), hideZeroCosts);
	}

	/// <summary>
	/// True when the kingdom holds every shown cost.
	/// </summary>
	public bool UpdateCanAfford(Belvevik.Kotr.Model.Resources resources)
	{
		int[] costs = Amounts(_costs);
		int[] held = { resources.Silver, resources.Food, resources.Stone, resources.Timber, resources.Ore };
		UILabel[] labels = Labels();
		bool canAfford = true;
		for (int i = 0; i < costs.Length; i++)
		{
			bool enough = !_flags[i] || held[i] >= costs[i];
			labels[i].color = enough ? Color.white : Color.red;
			canAfford &= enough;
		}
		return canAfford;
	}

	void Refresh()
	{
		int[] amounts = Amounts(_costs);
		GameObject[] rows = Rows();
		UILabel[] labels = Labels();
		for (int i = 0; i < rows.Length; i++)
		{
			rows[i].SetActive(_flags[i]);
			labels[i].text = L10NUtils.LocalizeNumber(amounts[i]);
		}
	}

	static int[] Amounts(ResourceBundle b)
	{
		return new int[] { b.Silver, b.Food, b.Stone, b.Timber, b.Ore };
	}

	GameObject[] Rows()
	{
		return new GameObject[] { _silver, _food, _stone, _timber, _ore };
	}

	UILabel[] Labels()
	{
		return new UILabel[] { _silverLabel, _foodLabel, _stoneLabel, _timberLabel, _oreLabel };
	}
}
