// Stand-in for UnityEngine.SpaceAttribute (Unity 5 API): a gap above a field in the inspector; kept, without effect here.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class SpaceAttribute : Attribute
	{
		public readonly float height;
		public SpaceAttribute(float height = 8f) { this.height = height; }
	}
}
