/*
 * Casts a ray each frame from the main camera toward the player, limited to their distance and to
 * wallLayer, so only walls between camera and player can be hit.
 */
using UnityEngine;

public class CameraWallDetection : MonoBehaviour
{
    [Header("Wall Detection Settings")]
    [SerializeField] private Transform player;
    [SerializeField] private LayerMask wallLayer;

    private CameraMovement _cameraMovement;
    
    void Awake()
    {
        _cameraMovement = GetComponent<CameraMovement>();
    }

    // Update is called once per frame
    void Update()
    {
        // With no player assigned, the script does nothing.
        if (!player)
        {
            return;
        }
        
        // The raw vector's length gives the ray distance, and its normalized form gives the
        // direction.
        Vector3 cameraDirectionToPlayer = player.position - Camera.main.transform.position;
        Vector3 cameraForwardDirection = Camera.main.transform.forward;

        float distanceToPlayer = cameraDirectionToPlayer.magnitude;

        Physics.Raycast(Camera.main.transform.position, cameraDirectionToPlayer.normalized,
                out RaycastHit hit, distanceToPlayer, wallLayer);
    }
}
