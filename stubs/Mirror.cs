// Stand-in for Mirror (networking): one process plays host and client, so a command runs where it is
// called and a SyncVar is a plain field. The host says which player is the local one.
using System;
using UnityEngine;

namespace Mirror
{
    public class NetworkBehaviour : MonoBehaviour
    {
        public bool isLocalPlayer;
    }

    public class SyncVarAttribute : Attribute { }

    public class CommandAttribute : Attribute { }
}
