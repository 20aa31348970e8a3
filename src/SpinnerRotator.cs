/*
 * Turns the assigned spinner -5 degrees about its local Z axis every frame, and does nothing while
 * none is assigned.
 */
using UnityEngine;
public class SpinnerRotator : MonoBehaviour {
	public Transform spinner;
	void Update () {

		if(spinner){
		spinner.Rotate(0,0,-5);
		}
	}
}
