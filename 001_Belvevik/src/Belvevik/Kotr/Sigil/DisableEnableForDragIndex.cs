using UnityEngine;

namespace Belvevik.Kotr.Sigil
{
    /// <summary>
    /// Sits on a sigil layer's draggable picker: Targets are shown unless the picker snaps to
    /// DisableIndex (index 0 is the "none" cell, which needs no colour picker).
    /// </summary>
    [RequireComponent(typeof(UIDraggablePanel))]
    public class DisableEnableForDragIndex : MonoBehaviour
    {
        public int DisableIndex;
        public GameObject[] Targets = new GameObject[0];

        void Awake()
        {
            GetComponent<UIDraggablePanel>().onSnapFinished += OnSnapFinished;
        }

        public void OnSnapFinished(int index)
        {
            foreach (GameObject target in Targets)
            {
                target.SetActive(index != DisableIndex);
            }
        }
    }
}
