using UnityEngine;

public class DisableWhenMobile : MonoBehaviour {

	// Use this for initialization
	void Start () {
	// Runs unconditionally; Awake and OnEnable here have already run by Start.
	gameObject.SetActive(false);
	}
}
