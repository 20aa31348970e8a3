// Stands in for the Diffusion sharing plug-in's component. The scripts only look it up on the "Diffusion" object
// (GUIGame) and share through AndroidJavaObject calls themselves, so it carries nothing.
using UnityEngine;

public class Diffusion : MonoBehaviour
{
}
