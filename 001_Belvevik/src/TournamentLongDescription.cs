/*
 * Holds the label for a tournament's long description, set through the write-only Text property.
 */
using UnityEngine;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model.Platform;

public class TournamentLongDescription : MonoBehaviour {

    [SerializeField]
    private UILabel _label;

    public string Text {
        set {
            _label.text = value;
        }
    }

}
