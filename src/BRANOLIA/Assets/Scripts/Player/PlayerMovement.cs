using Mirror;

public class PlayerMovement : NetworkBehaviour
{
    [SyncVar] public PlayerState CurrentState;

    public enum PlayerState
    {
        Idle, // Standing on his feet
        Ragdoll, // Player is in ragdoll mode
        Death // Player has no health left
    }
}
