/*
 * Lazily loads each type's shared asset from a Resources file named after the type, and tries
 * again on later calls while the asset is missing.
 */
using UnityEngine;

public class ScriptableObjectSingleton<T> : ScriptableObject where T : ScriptableObject {
	static T instance_;

	public static T instance {
		get {
			if (instance_ == null)
				instance_ = Resources.Load<T>(typeof(T).Name);
			return instance_;
		}
	}
}
