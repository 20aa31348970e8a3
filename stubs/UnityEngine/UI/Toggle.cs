// Stand-in for UnityEngine.UI.Toggle (Unity 5 API): an on/off switch; a new isOn value goes to the onValueChanged
// listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public class Toggle : Selectable
	{
		// Unity's ToggleEvent (a UnityEvent<bool>), kept small.
		[Serializable]
		public class ToggleEvent
		{
			readonly List<Action<bool>> listeners = new List<Action<bool>>();

			public void AddListener(Action<bool> call) { listeners.Add(call); }
			public void Invoke(bool value) { foreach (Action<bool> l in listeners.ToArray()) l(value); }
		}

		[SerializeField] bool m_IsOn;
		public ToggleEvent onValueChanged = new ToggleEvent();

		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value) return;
				m_IsOn = value;
				onValueChanged.Invoke(value);
			}
		}
	}
}
