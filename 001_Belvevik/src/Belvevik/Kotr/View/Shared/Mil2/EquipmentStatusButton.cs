/*
 * Drives one equipment tile that sits on a StatusButton. SetData stores the equipment, level and
 * flags, swaps the level icon and thumbnail, then reapplies the selection look through OnSelected.
 * OnSelected is also subscribed to the StatusButton's onSelected event the first time
 * CachedStatusButton is read, so data changes and selection changes take the same path. That path
 * picks the overlay sprite, the icon tint and the darken sprite from _locked, _equipped,
 * IsEquippable and _useLockedSprite. Tint and CancelTint start and stop a colour tween, and the
 * EquipmentAtlas setter pushes one atlas to the tile's sprites.
 */
using System;
using UnityEngine;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Model;

namespace Belvevik.Kotr.View.Shared.Mil2
{
	/// <summary>
	/// CachedStatusButton fetches the StatusButton with GetComponent and uses it without a null
	/// check, so the attribute keeps that component present on the same object.
	/// </summary>
	[RequireComponent(typeof(StatusButton))]
	public class EquipmentStatusButton : MonoBehaviour 
	{
		[SerializeField] private UISprite _levelIcon;
		[SerializeField] private UIPanel _panel;
		[SerializeField] private UISprite _lockedDarkenSprite;
		/// <summary>
		/// Applied to the level icon and the button image while the tile is locked and not
		/// selected; otherwise both go back to white.
		/// </summary>
		[SerializeField] private Color _lockedIconColor;
		[SerializeField] private TweenColor _tintTween;
		
		private static readonly string NORMAL_OVERLAY = "equipment_tile_bg";
		private static readonly string SELECTED_OVERLAY = "equipment_tile_bg_selected";
		private static readonly string UNAVAILABLE_OVERLAY = "equipment_tile_bg_unavailable";
		private static readonly string RESEARCH_ICON = "equipment_tile_icon_researching";
		/// <summary>
		/// Filled with the lower-cased equipment type name, so WEAPON gives
		/// "equipment_tile_icon_weapon".
		/// </summary>
		private static readonly string THUMB_ICON = "equipment_tile_icon_{0}";
		/// <summary>
		/// Filled with Level formatted by LEVEL_FMT, so level 3 becomes "03" and gives
		/// "icon_number-03_24px".
		/// </summary>
		private static readonly string LEVEL_ICON = "icon_number-{0}_24px";
		private static readonly string LEVEL_FMT = "00";
		
		private StatusButton _cachedButton;
		private bool _equipped;
		private bool _locked;
		/// <summary>
		/// When set and the tile is locked, the unavailable overlay wins over every selected or
		/// equipped overlay.
		/// </summary>
		private bool _useLockedSprite;
		public bool IsEquippable { get; set; }
		
		private UIAtlas _equipmentAtlas;
		
		public UIAtlas EquipmentAtlas 
		{
			get
			{
				return _equipmentAtlas;
			} 
			set
			{
				// Only a changed atlas triggers the walk over the child sprites.
				// GetComponentsInChildren also returns a sprite on this object itself, and by
				// default it skips inactive children.
				if (_equipmentAtlas != value)
				{
					_equipmentAtlas = value;

					// change all the sprites recursively
					UISprite[] sprites = this.gameObject.GetComponentsInChildren<UISprite>();
					foreach (UISprite sprite in sprites)
					{
						sprite.atlas = _equipmentAtlas;
					}
				}
			}
		}
		
		public void Tint(float tintDelay)
		{
			// The delay must be set before Play so that this start is held back by it; Play(true)
			// runs the tween forward.
			_tintTween.delay = tintDelay;
			_tintTween.Play(true);
		}
		
		public void CancelTint()
		{
			// The tween is reset to its start and then disabled, which stops any colour change
			// that is still in progress.
			_tintTween.Reset();
			_tintTween.enabled = false;
		}

        public bool Upgradeable { get; set; }

		public int Level { get; set; }
		
		/// <summary>
		/// Only SetData assigns this and EquipmentType, and only for non-null equipment, so a null
		/// equipment leaves the previous id and type in place.
		/// </summary>
		public int EquipmentId { get; protected set; }
		
		public EquipmentType EquipmentType { get; protected set; }
		
		public Equipment Equipment { get; protected set; }
		
		public StatusButton CachedStatusButton
		{
			get
			{
				if (_cachedButton == null)
				{
					_cachedButton = this.gameObject.GetComponent<StatusButton>();
					// Removing the handler before adding it keeps a single subscription if the
					// cached reference is fetched again.
					_cachedButton.onSelected -= OnSelected;
					_cachedButton.onSelected += OnSelected;
				}
				return _cachedButton;
			}
		}

		public UIPanel Panel { get { return _panel; } }
		
		private void OnSelected(GameObject go, bool selected)
		{
			// Darkening applies only to locked tiles that are not selected; a locked but selected
			// tile goes back to white.
			bool darkenSprite = !selected && _locked;
			
			_levelIcon.color = (darkenSprite ? _lockedIconColor : Color.white);
			CachedStatusButton.TweenImageColor((darkenSprite ? _lockedIconColor : Color.white), 0.35f);
			if (IsEquippable)
			{
				// Equippable tiles that are already equipped never show the darken sprite, even
				// while locked.
				_lockedDarkenSprite.gameObject.SetActive(darkenSprite && !_equipped);
			}
			else
			{
				_lockedDarkenSprite.gameObject.SetActive(darkenSprite);
			}
			
			// Overlay precedence: unavailable (when the locked sprite is in use), then the
			// equipped or selected state for equippable tiles, then plain selection.
			if (_useLockedSprite && _locked)
			{
				// always change the sprite if the equipment is not yet available
				CachedStatusButton.ChangeOverlaySprite(UNAVAILABLE_OVERLAY);
			}
			else if (IsEquippable)
			{
				// An equipped equippable tile keeps the selected overlay even after it is
				// deselected.
				if (_equipped || selected)
				{
					CachedStatusButton.ChangeOverlaySprite(SELECTED_OVERLAY);
				}
				else
				{
					if (selected)
					{
						CachedStatusButton.ChangeOverlaySprite(SELECTED_OVERLAY);
					}
					else
					{
						CachedStatusButton.ChangeOverlaySprite(NORMAL_OVERLAY);
					}
				}
			}
			else
			{
				if (selected)
				{
					CachedStatusButton.ChangeOverlaySprite(SELECTED_OVERLAY);
				}
				else
				{
					CachedStatusButton.ChangeOverlaySprite(NORMAL_OVERLAY);
				}
			}
		}
		
		public void SetProgress(float newProgress)
		{
			CachedStatusButton.Progress = newProgress;
		}
		
		public void SetResearching(bool isResearching)
		{
			// Only the researching case swaps the image. Turning research off just zeroes the
			// progress, and SetData restores the thumbnail.
			if (isResearching)
			{
				CachedStatusButton.SetImageSprite(RESEARCH_ICON);
			}
			else
			{
				SetProgress(0.0f);
			}
		}
		
		public void SetData(Equipment equipment, int level, bool unlocked, bool researching, bool upgradeable, bool isEquippable, bool equipped)
		{
			Equipment = equipment;
			
			if (equipment != null)
			{
				EquipmentId = equipment.Id;
				EquipmentType = equipment.Type;
			}
			
			Level = level;
			Upgradeable = upgradeable;
			IsEquippable = isEquippable;
			_equipped = equipped;
			_locked = !unlocked;
			
			Utilities.ChangeSprite(_levelIcon, string.Format(LEVEL_ICON, Level.ToString(LEVEL_FMT)));
			
			// While researching, the thumbnail is not set, and SetResearching puts the research
			// icon in its place.
			if (!researching)
			{
				SetProgress(0.0f);
				
				CachedStatusButton.SetImageSprite(string.Format(THUMB_ICON, EquipmentType.ToString().ToLower()));
			}
			
			SetResearching(researching);
			// The flags changed above, so the look is recomputed with the button's current
			// selection state.
			OnSelected(this.gameObject, CachedStatusButton.Selected);
		}
		
		public void UseLockedSprite(bool value)
		{
			_useLockedSprite = value;
			OnSelected(this.gameObject, CachedStatusButton.Selected);
		}

		/// <summary>
		/// Clearing progress here also reads CachedStatusButton, which caches the component and
		/// subscribes OnSelected before any click arrives.
		/// </summary>
		private void Awake()
		{	
			SetProgress(0.0f);
		}
	}
}
