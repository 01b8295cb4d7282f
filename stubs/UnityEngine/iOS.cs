// Stand-in for UnityEngine.iOS: src/ names the namespace and uses none of its members, so it holds
// only an empty type that makes the namespace exist.
namespace UnityEngine.iOS
{
	public static class Device { }
}
