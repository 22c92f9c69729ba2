/*
 * At start, keeps its game object active only when the game config's ShowDevTools flag is set.
 */
using UnityEngine;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Services.ClientConfig;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;

public class TestPanelDisabler : MonoBehaviour
{
	// Use this for initialization
	void Start() {
		GameConfig conf = ClientSingleton.Instance.GameConfig;
		gameObject.SetActive(conf.ShowDevTools);
	}
}
