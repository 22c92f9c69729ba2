using System.Collections.Generic;
using UnityEngine;

public class WebMobileDisable : MonoBehaviour
{
	public UIEventListener.VoidDelegate onDone;

	public List<GameObject> EnableWeb;

	public List<GameObject> EnableMobile;

	void Start()
	{
		foreach(GameObject go in EnableWeb)
		{
			bool enable = false;
#if (UNITY_WEBPLAYER || UNITY_WEBGL)
			enable = true;
#endif
			go.SetActive(enable);
		}
		
		foreach(GameObject go in EnableMobile)
		{
			bool enable = false;
#if (UNITY_ANDROID || UNITY_IPHONE)
			enable = true;
#endif
			go.SetActive(enable);
		}

		if(onDone != null)
		{
			onDone(gameObject);
		}
	}
}
