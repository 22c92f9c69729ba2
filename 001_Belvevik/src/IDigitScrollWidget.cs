/*
 * Contract for a scrolling digit widget that initialises, takes or updates object-array data, and
 * exposes an index.
 */
using UnityEngine;

public interface IDigitScrollWidget {
	void Init();
	void SetData(object[] data);
	void UpdateData(object[] data);
	
	int Index {
		get;
		set;
	}
}
