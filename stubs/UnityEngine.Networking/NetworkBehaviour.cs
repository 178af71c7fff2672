// Stand-in for Unity networking (UnityEngine.Networking): no network, only the local-player flag. Not the real library.
namespace UnityEngine.Networking
{
    public class NetworkBehaviour : MonoBehaviour
    {
        // Host side: settable, false as for an object no network spawned.
        public bool isLocalPlayer { get; set; }
    }
}
