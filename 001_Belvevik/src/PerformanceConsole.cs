/*
 * Lists device capabilities and the count and memory use of every loaded texture, audio clip and
 * GameObject in a popout panel, recomputed each frame in Update. Appear renames the panel so
 * Disappear can find and destroy it by name.
 */
using System;
using UnityEngine;

public class PerformanceConsole : PopoutPanel {
	
	private const string NAME = "PerformanceConsole";
	
	public UILabel _graphicsMemorySize = null;
	public UILabel _systemMemorySize = null;
	public UILabel _fillrate = null;
	public UILabel _processorCount = null;
	public UILabel _textureCount = null;
	public UILabel _textureMemoryUsage = null;
	public UILabel _audioCount = null;
	public UILabel _audioMemoryUsage = null;
	public UILabel _gameObjectCount = null;
	public UILabel _gameObjectUsage = null;
	
	public void Appear()
	{
		GameObject alertTarget = GameObject.FindWithTag("AlertTarget");
		this.transform.parent = alertTarget.transform;
		this.transform.localPosition = dismissPosition;
		this.transform.localScale = Vector3.one;
		
		RevealPanel();
		
		// Renamed after revealing so GameObject.Find in Disappear locates this instance.
		this.name = NAME;
	}
	
	public void Disappear()
	{
		GameObject panel = GameObject.Find(NAME);
		Destroy(panel);
	}
	
	private float memoryForUnityObjectArray(UnityEngine.Object[] objects)
	{
		// The profiler is switched on only for the duration of the measurement.
		Profiler.enabled = true;
		
		float totalMemory = 0f;
		
		foreach(UnityEngine.Object obj in objects)
		{
			// Dividing bytes by 1000 twice gives decimal megabytes; for example, 2,500,000 bytes
			// adds 2.5. An empty array returns 0.
			totalMemory += (float)Profiler.GetRuntimeMemorySize(obj) / 1000 / 1000;
		}
		
		Profiler.enabled = false;
		
		return totalMemory;
	}
	
	// Update is called once per frame
	void Update () {
		
		_graphicsMemorySize.text = SystemInfo.graphicsMemorySize.ToString();
		_systemMemorySize.text = SystemInfo.systemMemorySize.ToString();
		_fillrate.text = SystemInfo.graphicsPixelFillrate.ToString();
		_processorCount.text = SystemInfo.processorCount.ToString();
		
		// FindObjectsOfTypeAll also returns objects not in the scene, such as loaded assets, and
		// it runs every frame along with the memory sums.
		UnityEngine.Object[] textures = Resources.FindObjectsOfTypeAll(typeof(Texture));
		
		_textureCount.text = textures.Length.ToString();
		_textureMemoryUsage.text = memoryForUnityObjectArray(textures).ToString();
		
		UnityEngine.Object[] audioClips = Resources.FindObjectsOfTypeAll(typeof(AudioClip));
		
		_audioCount.text = audioClips.Length.ToString();
		_audioMemoryUsage.text = memoryForUnityObjectArray(audioClips).ToString();
		
		UnityEngine.Object[] gameObjects = Resources.FindObjectsOfTypeAll(typeof(GameObject));
		
		_gameObjectCount.text = gameObjects.Length.ToString();
		_gameObjectUsage.text = memoryForUnityObjectArray(gameObjects).ToString();
	}
}
