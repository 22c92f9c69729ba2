/*
 * Builds a draggable tech tree for one district. SetAll takes a root TreeNode and flattens it into
 * rows. It then gives each node X/Y coordinates, creates a node prefab and a label under _contents
 * for each node, and draws LineRenderer links from children to parents. District buttons under
 * _buttonHolder destroy the current contents, highlight the chosen button, and ask the mediator
 * for that district's tree. Clicking a node's image opens a BuildingScreen popup for that node and
 * the current district.
 */
using UnityEngine;
using System.Collections.Generic;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Client;
using Belvevik.Kotr.View.Settlement.Mediators;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.UI;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Model;

public class TechTree : MediatedUi, IUIManaged
{
	public GameObject _nodePrefab;
	public Material _linkMaterial;
	public UIAtlas _buildingAtlas;
	public UIAtlas _panelAtlas;
	public UIFont _labelFont;

	public GameObject _buttonHolder;
	public UIImageButton _closeButton;

	public Color _normalColor;
	public Color _notAvailableColor;
	public Color _buildColor;

	public Transform _contents;

	/// <summary>
	/// Read in Awake to create the mediator and highlight the starting button. After that it feeds
	/// the label keys and the popup, so SetDistrictID changes those but not the mediator's original
	/// district.
	/// </summary>
	private string _districtID = Utilities.DISTRICT_KEEP;

	private IUIStateManager _stateManager;

	/// <summary>
	/// Maps node ID to node GameObject for DrawLinks. IDs must be unique within a tree, because
	/// Dictionary.Add throws on a repeat.
	/// </summary>
	private Dictionary<string, GameObject> nodeIndex;

	/// <summary>
	/// Row 0 holds only the root; each later row holds the nodes drawn 120 units below the previous
	/// row.
	/// </summary>
	private List<List<TreeNode>> rows = new List<List<TreeNode>>();

	public void SetDistrictID(string districtID)
	{
		this._districtID = districtID;
	}

	public delegate void OnUpgradeButtonClick(string upgradeId);
	private OnUpgradeButtonClick _buttonCallBack = null;

	protected override void Awake()
	{
		base.Awake();
		nodeIndex = new Dictionary<string, GameObject>();
		_stateManager = ClientSingleton.Instance.UIStateManager;
		_mediator = new TechTreeMediator(this, _districtID);

		UIEventListener.Get(_closeButton.gameObject).onClick += OnCloseClick;

		// Every BoxCollider under _buttonHolder is treated as a district button, and its
		// GameObject name is the district ID compared here and in OnDistrictButtonClick.
		foreach (BoxCollider bc in _buttonHolder.GetComponentsInChildren<BoxCollider>())
		{
			UIEventListener.Get(bc.gameObject).onClick += OnDistrictButtonClick;
			if (bc.gameObject.name == _districtID)
			{
				SetSpriteSize(bc.gameObject, 1.2f);
			}
		}
	}

	#region IUIManaged implementation
	public void InitUI(params object[] args)
	{
	}
	
	public void ShowUI(OnAnimationCompleted callback)
	{
	}
	
	public void HideUI(OnAnimationCompleted callback)
	{
	}
	#endregion

	protected void OnCloseClick(GameObject go)
	{
		_stateManager.HideUI(gameObject);
	}

	public void SetAll(TreeNode root)
	{
		// Only the bookkeeping is cleared here; the old node objects under _contents are destroyed
		// by OnDistrictButtonClick before a new tree is requested.
		nodeIndex.Clear();
		rows.Clear();
		rows.Add(new List<TreeNode>());
		rows[0].Add(root);
		PopulateRows(root, 1, ref rows);
		float contentWidth = 750.0f;
		float rowSpacing = 200;
		float columnSpacing = 80;

		foreach (List<TreeNode> row in rows)
		{
			int numParents = 0;
			foreach (TreeNode node in row)
			{
				// A node counts as a parent when its root-level ID equals its own ID; only these
				// nodes get evenly spaced slots across the width.
				if (DistrictService.GetRootLevelId(node.ID).Equals(node.ID))
				{
					numParents++;
				}
			}
			int increaseWidthFromParent = 0;

			bool hasEncounteredParent = false;
			float currentNodeSpacing = contentWidth * 0.5f;
			foreach (TreeNode node in row)
			{
				// With 750 width and 2 parents this is -250, so parents land at X = 375 - 250 =
				// 125 and then -125, filling the row from right to left. A non-parent is placed
				// one such step left of the current cursor, and then the cursor moves 80 further
				// left.
				float parentSpacing = -contentWidth / (numParents+1);
				if (DistrictService.GetRootLevelId(node.ID).Equals(node.ID))
				{
					hasEncounteredParent = true;
					currentNodeSpacing += parentSpacing;
					node.X = currentNodeSpacing;
					node.Y = rowSpacing;
				}
				else
				{
					if (!hasEncounteredParent)
					{
						increaseWidthFromParent++;
					}
					node.X = currentNodeSpacing + parentSpacing;
					parentSpacing = columnSpacing;
					currentNodeSpacing -= parentSpacing;
					node.Y = rowSpacing;
				}
			}

			foreach (TreeNode node in row)
			{
				node.X += columnSpacing * increaseWidthFromParent;
				PopulateNode(0, node.ID, node.X, node.Y, node);
			}
			rowSpacing -= 120;
		}

		DrawLinks();
		// The drag bounds are recalculated after a 0.1 s delay, once the newly created nodes
		// exist; _contents is also recentred right away.
		Invoke("ResetDragBounds", 0.1f);
		_contents.localPosition = Vector3.zero;
	}

	void ResetDragBounds()
	{
		_contents.localPosition = Vector3.zero;
		_contents.GetComponent<UIPanel>().Refresh();
		// Extents are half-sizes, so the clip area is 1.9 times the full size of the draggable
		// bounds; for example, bounds 400 wide give a 760-wide clip range.
		_contents.GetComponent<UIPanel>().clipRange = new Vector4(0, 0, 
		                                                         _contents.GetComponent<UIDraggablePanel>().bounds.extents.x * 3.8f, 
		                                                         _contents.GetComponent<UIDraggablePanel>().bounds.extents.y * 3.8f);
	}

	LineRenderer AttachAndCreateLineRenderer(GameObject node)
	{
		// Each link segment gets its own object under _contents at z -25, drawn in local space
		// with two vertices.
		GameObject lineRendererHolder = new GameObject();
		lineRendererHolder.name = "LineRenderer";
		lineRendererHolder.transform.parent = _contents;
		lineRendererHolder.transform.localScale = Vector3.one;
		lineRendererHolder.transform.localPosition = new Vector3(0, 0, -25);

		LineRenderer lineRenderer = lineRendererHolder.AddComponent<LineRenderer>();
		lineRenderer.useWorldSpace = false;
		lineRenderer.SetVertexCount(2);
		lineRenderer.SetWidth(.005f, .005f);
		lineRenderer.material = _linkMaterial;
		return lineRenderer;
	}

	/// <summary>
	/// Resizes the sprite to its atlas size times scale; for example, a 100x40 sprite at 1.2
	/// becomes 120x48. Scale 1 resets the tint to white, and any other scale tints it with
	/// _buildColor to mark the selection.
	/// </summary>
	private void SetSpriteSize(GameObject obj, float scale = 1)
	{
		UISprite sprite = obj.GetComponent<UISprite>();
		sprite.width = Mathf.RoundToInt(sprite.GetAtlasSprite().outer.width * scale);
		sprite.height = Mathf.RoundToInt(sprite.GetAtlasSprite().outer.height * scale);
		obj.GetComponent<UISprite>().color = Color.white;
		if (scale != 1)
		{
			obj.GetComponent<UISprite>().color = this._buildColor;
		}
	}

	private void OnDistrictButtonClick(GameObject obj)
	{
		string districtId = obj.name;
		// Removes every node, label and line under _contents. Object.Destroy takes effect later in
		// the frame, so the old objects can briefly coexist with ones created by CreateTree.
		foreach (Transform child in _contents)
		{
			Object.Destroy(child.gameObject);
		}
		foreach (BoxCollider bc in _buttonHolder.GetComponentsInChildren<BoxCollider>())
		{
			// All buttons return to normal size before the clicked one is enlarged, so only one
			// stays highlighted.
			SetSpriteSize(bc.gameObject);
		}
		SetSpriteSize(obj, 1.2f);
		this._districtID = districtId;
		((TechTreeMediator)_mediator).CreateTree(districtId);
	}

	void DrawLinks()
	{
		foreach (List<TreeNode> row in rows)
		{
			foreach (TreeNode child in row)
			{
				if (child.Parent != null)
				{
					// The parent point starts from the world position of _contents plus the
					// parent's layout X/Y, and its z is forced to 1.
					Vector3 parentPosition = _contents.position + new Vector3(child.Parent.X, child.Parent.Y , 1);
					parentPosition = new Vector3(parentPosition.x, parentPosition.y, 1f);
					Color childColor = GetColor(child);
					Color parentColor = GetColor(child.Parent);
					// A parent in another row gets a three-segment elbow: up from the child,
					// across to 75 below the parent, then up to 62 below it. A parent in the same
					// row, such as a "_lvl_" child, gets one horizontal segment instead.
					if (child.Parent.Y != child.Y)
					{
						LineRenderer lineRenderer = AttachAndCreateLineRenderer(nodeIndex[child.ID]);
						lineRenderer.SetPosition(0, new Vector3(child.X, child.Y + 25, 0));
						lineRenderer.SetPosition(1, new Vector3(child.X, child.Y + 45, 0));
						lineRenderer.SetColors(childColor, parentColor);

						lineRenderer = AttachAndCreateLineRenderer(nodeIndex[child.ID]);
						lineRenderer.SetPosition(0, new Vector3(child.X, child.Y + 45, 0));
						lineRenderer.SetPosition(1, parentPosition + new Vector3(0f, -75, 0));
						lineRenderer.SetColors(parentColor, parentColor);

						lineRenderer = AttachAndCreateLineRenderer(nodeIndex[child.ID]);
						lineRenderer.SetPosition(0, parentPosition + new Vector3(0f, -75, 0));
						lineRenderer.SetPosition(1, parentPosition + new Vector3(0f, -(62), 0));
						lineRenderer.SetColors(parentColor, parentColor);
					}
					else
					{
						LineRenderer lineRenderer = AttachAndCreateLineRenderer(nodeIndex[child.ID]);
						lineRenderer.SetPosition(0, new Vector3(child.X - 23, child.Y, 0));
						lineRenderer.SetPosition(1, parentPosition + new Vector3(25, 0, 0));
						lineRenderer.SetColors(childColor, parentColor);
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns 1 plus the number of descendants; SetAll ignores that count and uses only the filled
	/// rows. Each child is appended after its own subtree, so deeper same-row nodes come earlier in
	/// a row's order.
	/// </summary>
	int PopulateRows(TreeNode node, int rowIndex, ref List<List<TreeNode>> rows)
	{
		int childNodes = 1;
		foreach (TreeNode child in node)
		{
			if (rows.Count <= rowIndex)
			{
				rows.Add(new List<TreeNode>());
			}

			// A "_lvl_" child goes into its parent's row (rowIndex - 1), and its own children keep
			// rowIndex. Any other child goes into rowIndex, and its children go one row further
			// down.
			if (child.ID.Contains("_lvl_"))
			{
				childNodes += PopulateRows(child, rowIndex, ref rows);
				rows[(rowIndex - 1)].Add(child);
			}
			else
			{
				childNodes += PopulateRows(child, (rowIndex + 1), ref rows);
				rows[rowIndex].Add(child);
			}
		}
		return childNodes;
	}

	Color GetColor(TreeNode node)
	{
		// Built takes precedence over available, so a node that is both built and available gets
		// _buildColor.
		if (node.IsBluilt)
		{
			return _buildColor;
		}
		else if (node.IsAvailable)
		{
			return _normalColor;
		}
		else
		{
			return _notAvailableColor;
		}
	}

	void PopulateNode(int i, string name, float width, float depth, TreeNode treeNode)
	{
		GameObject go = Object.Instantiate(_nodePrefab) as GameObject;
		TechTreeNode node = go.GetComponent<TechTreeNode>();

		UIEventListener.Get(node._image.gameObject).onClick += OnClickBuildingButton;

		go.transform.parent = _contents;
		go.name = name;
		// The node ID doubles as the sprite name; if the atlas has no such sprite, the first
		// sprite in the atlas is used instead.
		node._image.spriteName = go.name;

		if (!node._image.isValid)
		{
			node._image.spriteName = node._image.atlas.spriteList[0].name;
		}

		go.transform.localScale = Vector3.one;

		// "_lvl_" nodes always switch to the panel atlas's research icon, overriding the sprite
		// chosen above.
		if (name.Contains("_lvl_"))
		{
			node._image.atlas = _panelAtlas;
			node._image.spriteName = "tech_research_icon";
			node._image.depth = 1;
		}
		go.transform.localPosition = new Vector3(width, depth, -25);
		// Stored so DrawLinks can look up the node; an ID that repeats within one tree would throw
		// here.
		nodeIndex.Add(name, go);

		node._border.color = GetColor(treeNode);
		if (!treeNode.IsAvailable && !treeNode.IsBluilt)
		{
			node._image.color = _notAvailableColor;
		}

		node._image.GetComponent<UIDragPanelContents>().draggablePanel = _contents.GetComponent<UIDraggablePanel>();

		GameObject labelGO = new GameObject();
		UILabel label = labelGO.AddComponent<UILabel>();
		label.font = _labelFont;
		labelGO.name = name + " label";
		// The label key combines the current district and the node ID, so the same node ID can
		// have different text in different districts.
		label.text = L10NUtils.Localize("TRINITY_" + _districtID + "_" + name);
		label.width = 70;
		label.height = 30;
		label.depth = 2;
		label.maxLineCount = 2;
		label.overflowMethod = UILabel.Overflow.Ellipse;
		label.pivot = UIWidget.Pivot.Top;
		labelGO.transform.parent = _contents;
		// The label hangs 26 units below the node's centre with its top pivot, and at z -14
		// compared with the node's -25.
		labelGO.transform.localPosition = new Vector3(width
		                                              , depth - 26f
		                                              , -14f);
		labelGO.transform.localScale = Vector3.one;
	}


	/// <summary>
	/// obj is the node's image, so its parent is the node GameObject, whose name is the node ID
	/// passed to the BuildingScreen popup.
	/// </summary>
	public void OnClickBuildingButton(GameObject obj)
	{
		ControllerData data = new ControllerData();
		data.TypeOfUI = UITypes.PANEL;
		data.Animated = true;
		GameObject ui = _stateManager.InstantiateUI("PopupWindow", data,
		                                           "BuildingScreen",  obj.transform.parent.name, _districtID, null);
		_stateManager.ShowUI(ui);
	}

	public void RegisterUpgradePress(OnUpgradeButtonClick callback)
	{
		this._buttonCallBack -= callback;
		this._buttonCallBack += callback;
	}
}
