/*
 * Holds the popup objects that Ui3DCoinLabel reuses to show collected coin values.
 */
using UnityEngine;

public class Ui3DCoinContainer : MonoBehaviour {
    public GameObject[] objects;
}
