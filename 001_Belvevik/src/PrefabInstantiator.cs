/*
 * Creates one instance of an inspector-assigned prefab on first request through the shared helper,
 * then hands out components from it.
 */
using UnityEngine;
using Belvevik.Shared.Utility;

[ExecuteInEditMode]
public class PrefabInstantiator : MonoBehaviour {

    [SerializeField]
    private GameObject _prefabToInstantiate = null;

    [SerializeField]
    private bool _refreshNow = false;

    private GameObject _object = null;

    public GameObject Object { get { return _object; } }

    public T InstantiatePrefab<T>() where T : Component {
        // Later calls reuse the cached instance whatever T is. A prefab must be assigned before
        // the first call.
        if (_object == null && _prefabToInstantiate != null) {
          _object = Utilities.InstantiatePrefab(_prefabToInstantiate, gameObject, true);
        }
        return _object.GetComponent<T>();
    }
}
