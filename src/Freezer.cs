/*
 * Deactivates this object's whole hierarchy while remembering each object's own active flag, then
 * puts those flags back. Freez records the flags in activityMap before deactivating; Unfreez
 * restores them and clears the map.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Object = UnityEngine.Object;

public class Freezer : MonoBehaviour
{
	private Dictionary<GameObject, bool> activityMap = new Dictionary<GameObject,bool>();

	private bool _freezed = true;

	public bool freezed
	{
		get { return _freezed; }
		set
		{
			if (value)
				Freez();
			else
				Unfreez();
		}
	}

	public void Unfreez()
	{
		foreach (KeyValuePair<GameObject, bool> keyValuePair in activityMap)
		{
			// Objects destroyed while frozen are skipped.
			if (keyValuePair.Key != null)
			{
				keyValuePair.Key.active = keyValuePair.Value;
			}
		}
		
		activityMap.Clear();
		_freezed = false;
	}

	public void Freez()
	{
		foreach (Transform t in gameObject.GetComponentsInChildren<Transform>())
		{
			activityMap[t.gameObject] = t.gameObject.active;
		}
		
		gameObject.SetActiveRecursively(false);
		_freezed = true;
	}
}
