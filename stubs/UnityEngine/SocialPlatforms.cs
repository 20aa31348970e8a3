// Stand-in for the namespace UnityEngine.SocialPlatforms (Unity 5 API): the game imports it and uses none of its types;
// this placeholder only makes the namespace exist.
namespace UnityEngine.SocialPlatforms
{
	internal static class NamespacePlaceholder
	{
	}
}
