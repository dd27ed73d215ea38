// Stand-in for UnityEngine (engine modules): namespaces the game imports without using any member (UnityEngine.Networking, .Assertions, .AI).
namespace UnityEngine.Networking {
	public class UnityWebRequest { }
}

namespace UnityEngine.Assertions {
	public static class Assert { }
}

namespace UnityEngine.AI {
	public class NavMeshAgent : Behaviour { }
}
