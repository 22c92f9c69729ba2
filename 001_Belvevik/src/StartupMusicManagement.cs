/*
 * Plays startup music that fades in with login progress. The clip starts 0.5 seconds after Start,
 * 10.5 seconds into the track. Each frame, volume is the progress value times the global music
 * volume, and it is forced to zero when the music is muted or its volume is zero.
 */
using UnityEngine;
using System.Collections;
using Belvevik.Kotr.Services;

[RequireComponent(typeof(AudioSource))]
public class StartupMusicManagement : MonoBehaviour
{
	AudioSource _musicComp;

	public SimpleProgressBar LoginProgress;
	AudioManager _audioMan;

	void Start() {
		_musicComp = gameObject.GetComponent<AudioSource>();

		StartCoroutine(DelayedMusicStart());

		_audioMan = ClientSingleton.Instance.AudioManager;
	}

	/// <summary>
	/// Missing references are fetched again every frame until they exist, because the audio manager
	/// may not be ready yet in Start.
	/// </summary>
	void Update() {
		if (_audioMan == null) {
			_audioMan = ClientSingleton.Instance.AudioManager;
		}

		if (_musicComp == null) {
			_musicComp = gameObject.GetComponent<AudioSource>();
		}

		if (LoginProgress == null) {
			Debug.LogError("StartupMusicManagement:Update => LoginProgress is null");
		}

		if (_audioMan != null && _musicComp != null && LoginProgress != null) {
			// For example, progress 0.5 with music volume 0.8 gives 0.4.
			_musicComp.volume = LoginProgress.Progress * _audioMan.MusicSourceManager.Volume;

			if (_audioMan.MusicSourceManager.Muted || _audioMan.MusicSourceManager.Volume == 0) {
				_musicComp.volume = 0;
			}
		}
	}

	/// <summary>
	/// Waits half a second, then seeks to 10.5 seconds before playing.
	/// </summary>
	IEnumerator DelayedMusicStart() {
		yield return new WaitForSeconds(0.5f);
		_musicComp.time = 10.5f;
		_musicComp.Play();

	}
}
