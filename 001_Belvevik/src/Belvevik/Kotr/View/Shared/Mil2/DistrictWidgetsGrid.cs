using System.Collections.Generic;
using UnityEngine;
using Belvevik.Kotr.Model;

namespace Belvevik.Kotr.View.Shared.Mil2
{
	/// <summary>
	/// A grid of district icons: SetFlags picks which of the keep (silver), timber, stone, ore and
	/// food districts are shown, in that order, one item each from the item prefab.
	/// </summary>
	public abstract class DistrictWidgetsGrid : MonoBehaviour
	{
		private static readonly ResourceTypes[] FlagOrder = { ResourceTypes.SILVER, ResourceTypes.TIMBER, ResourceTypes.STONE, ResourceTypes.ORE, ResourceTypes.FOOD };

		[SerializeField]
		protected UIGrid _grid;
		[SerializeField]
		protected SingleDistrictGridItem.Size _sizeType = SingleDistrictGridItem.Size.SMALL;
		[SerializeField]
		protected GameObject _itemPrefab;

		private List<SingleDistrictGridItem> _items = new List<SingleDistrictGridItem>();

		protected abstract void Setup();

		protected virtual void Start()
		{
			Setup();
		}

		public void SetFlags(bool keep, bool timber, bool stone, bool ore, bool food)
		{
			foreach (SingleDistrictGridItem item in _items)
			{
				Destroy(item.gameObject);
			}
			_items.Clear();

			bool[] flags = { keep, timber, stone, ore, food };
			int order = 0;
			for (int i = 0; i < flags.Length; i++)
			{
				if (flags[i])
				{
					GameObject go = (GameObject)Instantiate(_itemPrefab);
					go.transform.parent = _grid.transform;
					SingleDistrictGridItem item = go.GetComponent<SingleDistrictGridItem>();
					_items.Add(item);
					SetupItem(item, FlagOrder[i], order++);
				}
			}
		}

		protected virtual void SetupItem(SingleDistrictGridItem item, ResourceTypes resourceType, int order)
		{
			item.gameObject.name = string.Format("{0:00}_{1}", order, resourceType);
			item.gameObject.SetActive(true);
		}

		/// <summary>
		/// Lays the grid's children out again.
		/// </summary>
		protected void ForceRefresh()
		{
			_grid.Reposition();
		}
	}
}
