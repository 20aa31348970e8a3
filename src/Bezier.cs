using UnityEngine;

public static class Bezier
{
	/// <summary>
	/// Point at t on the quadratic curve from start to end pulled toward control; t is kept to 0..1
	/// when clamp is true.
	/// </summary>
	public static Vector3 Bezier2(Vector3 start, Vector3 control, Vector3 end, float t, bool clamp)
	{
		if (clamp)
			t = Mathf.Clamp01(t);

		float u = 1f - t;
		return u * u * start + 2f * u * t * control + t * t * end;
	}
}
