/*
 * MultikillData counts kills per weapon signature. When any signature reaches two kills and
 * differs from the last rewarded one, it raises the static Multikill event once with itself,
 * records that signature, and clears all counts. Position holds where the latest kill happened.
 */
using System.Collections.Generic;
using UnityEngine;

public delegate void MultikillEvent(MultikillData data);

[System.Serializable]
public class MultikillData {
	private Dictionary<int,int> data;
	private Vector3 _Position;
	private int lastRewardedSignature;
	public static event MultikillEvent Multikill;

	public MultikillData() {
		data = new Dictionary<int, int>();
		lastRewardedSignature = 0;
	}
	
	public void Add(Weapon weapon, Vector3 Position) {
		if (!data.ContainsKey(weapon.signature)) {
			data.Add (weapon.signature, 1);
		} else {
			int value = data[weapon.signature];
			data[weapon.signature] = value + 1;
		}
		_Position = Position;

		bool isSet = false;
		foreach (KeyValuePair<int,int> pair in data) {
			if (pair.Value >= 2) {
				// Repeating the same weapon is not rewarded twice in a row. For example, after
				// signature 7 is rewarded, two more kills with 7 raise nothing, and its count
				// keeps growing.
				if (pair.Key != lastRewardedSignature) {
					if (Multikill != null) {
						Multikill(this);
						isSet = true;
						lastRewardedSignature = pair.Key;
						break;
					}
				}
			}
		}
		// Counts reset only after an event was raised, so with no subscriber they accumulate.
		if (isSet) {
			data = new Dictionary<int, int> ();
		}
	}

	public Vector3 Position {
		get {
			return _Position;
		}
	}
}
