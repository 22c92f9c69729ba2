/*
 * Shows exactly one of four widgets for a troop's recruit action, chosen by a mode. Awake
 * instantiates each widget from its holder. Callers then switch TroopMode and use the getters to
 * fill in whichever widget is showing. Each real mode change runs UpdateMode, which enables the
 * widget paired with that mode and disables the other three.
 */
using UnityEngine;
using Belvevik.Shared.Utility.Locale;

namespace Belvevik.Kotr.View.Shared.Mil2
{
    public class TroopStateButton :  MonoBehaviour
    {
        [SerializeField]
        private Mode _mode;
        [SerializeField]
        private PrefabInstantiator _recruitHolder;
        [SerializeField]
        private PrefabInstantiator _cantAffordHolder;
        [SerializeField]
        private PrefabInstantiator _requiresBuildingHolder;
        [SerializeField]
        private PrefabInstantiator _viewQueuesHolder;

        private TimeButton _timeButton;
        private BuyResourcesButton _buyResourcesWidget;
        private RecruitLockedRequirement _requirementWidget;
        private ViewQueuesButton _viewQueuesButton;

        public Mode TroopMode { get { return _mode; }
            set
            {
                // Only a changed value triggers UpdateMode; assigning the current mode does
                // nothing.
                if (_mode != value)
                {
                    _mode = value;
                    UpdateMode();
                }
            }
        }

        public enum Mode
        {
            RECRUIT,
            CANT_AFFORD,
            REQUIRES_BUILDING,
            QUEUE_FULL
        }

        private void Awake()
        {
            // All four widgets must exist before any mode is applied, because UpdateMode
            // dereferences each of them.
            _timeButton = _recruitHolder.InstantiatePrefab<TimeButton>();
            _buyResourcesWidget = _cantAffordHolder.InstantiatePrefab<BuyResourcesButton>();
            _requirementWidget = _requiresBuildingHolder.InstantiatePrefab<RecruitLockedRequirement>();
            _viewQueuesButton = _viewQueuesHolder.InstantiatePrefab<ViewQueuesButton>();
            _viewQueuesButton.LocalizedLabelText = L10NUtils.Localize("view_queues_recruiters_description");
            TroopMode = Mode.RECRUIT;
            // This call is needed when the serialized mode is already RECRUIT. In that case the
            // setter above skips UpdateMode, and the widgets would keep their prefab visibility.
            UpdateMode();
        }

        private void UpdateMode()
        {
            // Each line compares against a single mode, so at most one widget is active. For
            // example, CANT_AFFORD enables only the buy-resources widget.
            _timeButton.gameObject.SetActive(_mode == Mode.RECRUIT);
            _buyResourcesWidget.gameObject.SetActive(_mode == Mode.CANT_AFFORD);
            _requirementWidget.gameObject.SetActive(_mode == Mode.REQUIRES_BUILDING);
            _viewQueuesButton.gameObject.SetActive(_mode == Mode.QUEUE_FULL);
        }

        public TimeButton GetRecruitWidget()
        {
            return _timeButton;
        }

        public RecruitLockedRequirement GetRequirementWidget()
        {
            return _requirementWidget;
        }

        public BuyResourcesButton GetResourcesWidget()
        {
            return _buyResourcesWidget;
        }

        public ViewQueuesButton GetViewQueuesButton()
        {
            return _viewQueuesButton;
        }
    }
}
