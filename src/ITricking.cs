/*
 * Contract for an activatable object holding an integer tracking state code.
 */
using UnityEngine;

public interface ITricking
	{
	void SetActive (bool value);
	bool GetActive ();
	void UpdateTracking (int stateCode);
	int GetTrackingState ();
	}
