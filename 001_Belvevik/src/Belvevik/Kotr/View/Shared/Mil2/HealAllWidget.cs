/*
 * Builds a heal-all panel on wake-up. It instantiates a ResourcesWidget prefab and a TimeButton
 * prefab as children, places the button 80 units below the resources and registers the button with
 * its tutorial handler. The getters return these created instances once Awake has run.
 */
using UnityEngine;

using Belvevik.Shared.Utility;

namespace Belvevik.Kotr.View.Shared.Mil2
{
    public class HealAllWidget : MonoBehaviour
    {
        /////////////////////////////////////////////////////
        // VARIABLES

        #region VARIABLES

        [SerializeField]
        private ResourcesWidget _resources;
        [SerializeField]
        private TimeButton _timeButton;

        [SerializeField]
        private UILabel _text;

        #endregion

        /////////////////////////////////////////////////////
        // MONOBEHAVIOUR METHODS

        #region MONOBEHAVIOUR METHODS

        void Awake()
        {
            // Replaces any reference assigned in the inspector with a fresh prefab instance.
            _resources = Utilities.InstantiatePrefab("ResourcesWidget").GetComponent<ResourcesWidget>();
            // Setting the parent this way keeps the world transform, so local position and scale
            // are set afterwards to place the child relative to this widget.
            _resources.transform.parent = gameObject.transform;
            _resources.transform.localPosition = new Vector3(0, 0, 5);
            _resources.transform.localScale = Vector3.one;
            _resources.SetFlags(true, true, false, true, true);

            _timeButton = Utilities.InstantiatePrefab("TimeButton").GetComponent<TimeButton>();
            _timeButton.transform.parent = gameObject.transform;
            _timeButton.transform.localPosition = new Vector3(0, -80, 5);
            _timeButton.transform.localScale = Vector3.one;
            var timeButtonTutorialStateHandler = _timeButton.TutorialHandler;
			timeButtonTutorialStateHandler.FieldName = "tut_healall_button";
			timeButtonTutorialStateHandler.AdditionalInfo = null;
			timeButtonTutorialStateHandler.Value = null;
			// Set after the name and the two cleared values, so the handler is only marked ready
			// once they are in place.
			timeButtonTutorialStateHandler.ReadyToRegister = true;
        }

        #endregion

        /////////////////////////////////////////////////////
        // UI METHODS

        #region UI METHODS

        public ResourcesWidget GetResources()
        {
            return _resources;
        }

        public TimeButton GetTimeButton()
        {
            return _timeButton;
        }

        #endregion
    }
}
