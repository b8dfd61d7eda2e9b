/*
 * An empty MonoBehaviour whose Start and Update do nothing.
 */
using UnityEngine;

public class UIgrid : MonoBehaviour {


	void Start () {
	}
	
	void Update () {
	}


}
