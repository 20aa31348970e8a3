// Stand-in for UnityEngine.ContextMenu (Unity 5 API): marks a method the editor offers in a component's context menu; kept, without effect here.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class ContextMenu : Attribute
	{
		public readonly string menuItem;
		public ContextMenu(string itemName) { menuItem = itemName; }
	}
}
