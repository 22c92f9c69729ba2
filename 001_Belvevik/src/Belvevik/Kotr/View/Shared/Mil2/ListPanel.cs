/*
 * Wraps a draggable panel that holds a grid column of rows. SetupNewRow makes a row draggable and
 * clickable. Relayout happens either at once through RefreshColumn, or, by setting Refresh, once
 * at the end of the frame in LateUpdate.
 */
using UnityEngine;

namespace Belvevik.Kotr.View.Shared.Mil2
{
    public class ListPanel : MonoBehaviour
    {
        /////////////////////////////////////////////////////
        // VARIABLES

        #region VARIABLES

        [SerializeField]
        private UIDraggablePanel _dragPanel;
        [SerializeField]
        private UIGrid _column;

        #endregion

        /////////////////////////////////////////////////////
        // PROPERTIES

        #region PROPERTIES
        
        public bool Refresh { get; set; }

        #endregion

        /////////////////////////////////////////////////////
        // U3D METHODS

        #region U3D METHODS

        private void Awake()
        {
            Refresh = false;
        }

        private void LateUpdate()
        {
            // Any number of Refresh sets within one frame collapse into a single relayout here.
            // The flag is cleared before the call.
            if (Refresh)
            {
                Refresh = false;
                RefreshColumn();
            }
        }

        #endregion

        /////////////////////////////////////////////////////
        // UI METHODS

        #region UI METHODS

        public void RefreshColumn()
        {
            // The grid is repositioned first, and then the drag panel's position is reset against
            // the new layout.
            _column.Reposition();
            _dragPanel.ResetPosition();
        }

        public Transform GetColumnTransform()
        {
            return _column.transform;
        }

        public void SetupNewRow(GameObject obj, Vector2 rowSize, UIEventListener.VoidDelegate clickCallback)
        {
            UIDragPanelContents dragContents = obj.AddComponent<UIDragPanelContents>();
            dragContents.draggablePanel = _dragPanel;
            BoxCollider collider = obj.AddComponent<BoxCollider>();
            // The collider is offset so the row's origin is its top-left corner. A 200×50 row gets
            // center (100, -25), spanning x 0 to 200 and y 0 to -50.
            collider.center = new Vector3(rowSize.x * 0.5f, -rowSize.y * 0.5f, 0);
            collider.size = new Vector3(rowSize.x, rowSize.y, 0);
            // Removing before adding keeps the callback registered once, even if the same object
            // is set up again.
            UIEventListener.Get(obj).onClick -= clickCallback;
            UIEventListener.Get(obj).onClick += clickCallback;
            RefreshColumn();
        }

        #endregion
    }
}
