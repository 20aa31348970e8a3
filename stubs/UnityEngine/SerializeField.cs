// Stand-in for UnityEngine.SerializeField (Unity 5 API): a private field the serializer keeps (JsonUtility reads it).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}
}
