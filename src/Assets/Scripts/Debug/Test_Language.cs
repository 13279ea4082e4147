using UnityEngine;
using UI;

/// <summary>
/// Start and Update are empty, so this component has no runtime effect.
/// </summary>
public class Test_Language : MonoBehaviour {

	// Use this for initialization
	void Start () {	
	}
	
	// Update is called once per frame
	void Update () {

	}
}
