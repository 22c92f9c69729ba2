/*
 * Temporarily forces a GameObject active, and its chain of ICascadeableActive parents with it,
 * then undoes that. RestoreActiveState must follow CascadeActiveState, because it relies on the
 * flags recorded there.
 */
using UnityEngine;

public class CascadableActiveComponent : MonoBehaviour, ICascadeableActive
  {
    private bool _selfWasActive;
    private bool _selfWasActiveInHeirarchy;

    public ICascadeableActive ParentContainer { get; set; }
    
    public void CascadeActiveState()
    {
      // Activation walks upward only when this object is inactive in the hierarchy, since an
      // inactive ancestor may be the cause. The same recorded flag lets the restore step skip
      // objects that were already visible.
      _selfWasActiveInHeirarchy = gameObject.activeInHierarchy;

      if (!_selfWasActiveInHeirarchy)
      {
        _selfWasActive = gameObject.activeSelf;

        gameObject.SetActive(true);

        if (ParentContainer != null)
          ParentContainer.CascadeActiveState();
      }
    }

    public void RestoreActiveState()
    {
      if (!_selfWasActiveInHeirarchy)
      {
        gameObject.SetActive(_selfWasActive);

        if (ParentContainer != null)
          ParentContainer.RestoreActiveState();
        else if (!gameObject.activeInHierarchy)
          Debug.LogWarning(this.name + ":: is not active and ParentContainer is null::" + gameObject.name);
      }
    }

    // Use this for initialization
    void Start ()
    {
      // The parent link is taken from the direct parent transform unless it was assigned before
      // Start.
      if(ParentContainer == null)
        ParentContainer = transform.parent.GetComponent(typeof(ICascadeableActive)) as ICascadeableActive;
    }
    }
