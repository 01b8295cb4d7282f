using UnityEngine;
using STB;

/// <summary>
/// Both Unity callbacks are empty, so this component does nothing when attached.
/// </summary>
public class TestCompression : MonoBehaviour {

    // Use this for initialization
    void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
