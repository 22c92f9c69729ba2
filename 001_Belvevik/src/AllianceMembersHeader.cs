/*
 * Exposes a write-only property that writes the alliance name into a serialized label.
 */
using UnityEngine;

public class AllianceMembersHeader : MonoBehaviour {

    [SerializeField]
    private UILabel _allianceName;

    public string AllianceName {
        set {
            _allianceName.text = value;
        }
    }
}
