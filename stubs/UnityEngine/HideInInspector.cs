// Stand-in for UnityEngine.HideInInspector (Unity 5 API): hides a serialized field from the inspector; it stays serialized.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}
}
