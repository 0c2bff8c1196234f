using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {

	public static T Instance { get; private set; }

	// The scene holds one T; the newest loaded is the instance.
	protected virtual void Awake () {
		Instance = this as T;
	}
}
