// Stand-in for UnityEngine.AddComponentMenu (Unity 5 API): names a script's place in the editor's component menu; kept, without effect here.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public readonly string componentMenu;
		public readonly int componentOrder;
		public AddComponentMenu(string menuName, int order = 0) { componentMenu = menuName; componentOrder = order; }
	}
}
