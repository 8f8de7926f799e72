/*
 * Lazy component singleton: first access creates a GameObject named after T and adds T.
 */
using UnityEngine;

public class BehaviourSingletonInit<T> : MonoBehaviour where T : MonoBehaviour {
	static T instance_;

	public static T instance {
		get {
			if (instance_ == null)
				instance_ = new GameObject(typeof(T).Name).AddComponent<T>();
			return instance_;
		}
	}
}
