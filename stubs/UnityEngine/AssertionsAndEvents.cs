// Stand-in for the game engine (UnityEngine): the Assertions and Events namespaces, which src/ names on using lines only.
namespace UnityEngine.Assertions
{
	public static class Assert
	{
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();
}
