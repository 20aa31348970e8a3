using UnityEngine;

/// <summary>
/// Marks a waypoint's curve handle in the editor (drawn only there).
/// </summary>
public class WaypointBezierGizmo : MonoBehaviour
{
	public enum GizmoType {
		Cube,
	}

	public GizmoType gizmoType;
	public Vector3 gizmoSize = Vector3.one;
	public Color gizmoColor = Color.white;
}
