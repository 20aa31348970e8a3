// Stand-in for UnityEngine.Behaviour (Unity 5 API): a component that can be switched on and off.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool enabledField = true;

		public bool enabled
		{
			get { return enabledField; }
			set { if (enabledField == value) return; enabledField = value; Engine.RefreshEnabled(this); }
		}

		public bool isActiveAndEnabled { get { return enabledField && go != null && go.activeInHierarchy; } }

		internal override bool EnabledSelf { get { return enabledField; } }
	}
}
