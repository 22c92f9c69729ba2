using UnityEngine;
using Belvevik.Kotr.Services.ClientConfig;
using Belvevik.Shared.Utility;

namespace Belvevik.Kotr.Services
{
	/// <summary>
	/// Places the settlement's building art (atlases and assets from the client config) into the
	/// settlement scene's holders. Created with the other session managers by ClientSingleton.
	/// </summary>
	public class SettlementBuildingsManager
	{
		public BelvevikPackedTexture.BelvevikAtlasGroup NewSettlementAtlases { get; private set; }

		/// <summary>
		/// Makes the atlas group the settlement's meshes map into, once per session.
		/// </summary>
		public void LoadAtlases()
		{
			if (NewSettlementAtlases == null)
			{
				NewSettlementAtlases = new BelvevikPackedTexture.BelvevikAtlasGroup();
			}
		}

		/// <summary>
		/// Adds the asset's mesh, drawn unlit and transparent, under holder: at the asset's spot when positioned, else at the
		/// holder's origin. With a collider asked for, the mesh gets one and it is returned; else null.
		/// </summary>
		public MeshCollider AddAssetToHolder(AssetConfig asset, GameObject holder, bool positioned, bool withCollider = false)
		{
			GameObject go = new GameObject(asset.LayerName);
			Mesh mesh = ClientSingleton.Instance.AssetBundleManager.LoadAsset(string.Format("meshes/{0}", asset.MeshName), typeof(Mesh)) as Mesh;
			MeshFilter mf = go.AddComponent<MeshFilter>();
			mf.mesh = mesh ?? new Mesh();
			go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
			go.transform.parent = holder.transform;
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = positioned ? new Vector3(asset.TopLeftX, -asset.TopLeftY - asset.Height, (float)asset.ZPos) : Vector3.zero;
			if (!withCollider)
			{
				return null;
			}
			MeshCollider collider = go.AddComponent<MeshCollider>();
			collider.sharedMesh = mf.mesh;
			return collider;
		}
	}
}
