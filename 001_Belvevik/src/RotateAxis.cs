using UnityEngine;

public class RotateAxis : MonoBehaviour {

	public Vector3 _axis = new Vector3(0f, 0f, 50f);

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// _axis is degrees per second on each axis; the default 50 on z is one turn in 7.2 s.
		transform.Rotate(_axis.x * Time.deltaTime, _axis.y * Time.deltaTime, _axis.z * Time.deltaTime);
	}
}
