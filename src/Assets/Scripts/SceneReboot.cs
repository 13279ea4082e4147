using UnityEngine;
using Sound;

public class SceneReboot : MonoBehaviour {
	// Use this for initialization
	void Start ()
	{
		// Entering this scene immediately loads the root scene, restarting from there.
		SceneManager.Load(SceneId.SceneRoot);
	}
}
