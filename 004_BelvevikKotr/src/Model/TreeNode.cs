using System.Collections;
using System.Collections.Generic;

namespace Belvevik.Kotr.Model
{
	/// <summary>
	/// One upgrade in a district's tech tree, with its children. X and Y are left for the view to
	/// place the node.
	/// </summary>
	public class TreeNode : IEnumerable<TreeNode>
	{
		private List<TreeNode> _children = new List<TreeNode>();

		public TreeNode(string id)
		{
			ID = id;
		}

		public string ID { get; private set; }
		public TreeNode Parent { get; private set; }
		public bool IsBluilt { get; set; }
		public bool IsAvailable { get; set; }
		public float X { get; set; }
		public float Y { get; set; }

		public void Add(TreeNode child)
		{
			child.Parent = this;
			_children.Add(child);
		}

		public IEnumerator<TreeNode> GetEnumerator()
		{
			return _children.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
