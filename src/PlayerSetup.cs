using UnityEngine;
using UnityEngine.Networking;

public class PlayerSetup : NetworkBehaviour {
    [SerializeField]
    private Behaviour[] componentsToKill;

    // Start is called before the first frame update
    void Start(){
        // Only the locally controlled player keeps the listed components enabled.
        if (!isLocalPlayer) {
            foreach (Behaviour b in componentsToKill) {
                b.enabled = false;
            }
        }
    }
}
