// Unity's part for a scene of BRANOLIA: the objects that the scene and its prefabs would hold, built from
// the game's classes, with their serialized fields set as the scene sets them. The tests build theirs here too.
using System.Collections.Generic;
using System.Reflection;
using Cinemachine;
using FMODUnity;
using UnityEngine;
using UnityEngine.AI;
using State = EnemyMovement.EnemyState;

/// <summary>
/// Builds each object by hand for the host and the tests. A new GameObject joins Engine.objects at
/// once and each AddComponent is queued, so Awake runs only on the next Engine.Frame. Every
/// Engine.Set call here therefore lands before the Awake that reads the field, as PlayerHealth's
/// copy of maxHealth does.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Masks are built as 1 &lt;&lt; layer, so WallLayer 11 gives 2048; layer 0, the default of
    /// Create, is in none of the masks set here.
    /// </summary>
    public const int DestinationLayer = 8, PlayerLayer = 9, PlayerRagdollLayer = 10, WallLayer = 11;

    public static GameObject Create(string name, Vector3 position, Transform parent = null, int layer = 0)
    {
        GameObject gameObject = new GameObject(name) { layer = layer };
        gameObject.transform.position = position;
        // The parent is set after the position, and the parent setter keeps the world position, so
        // the given position is in world space for children too.
        gameObject.transform.parent = parent;
        return gameObject;
    }

    // A box collider: a wall
    public static Collider Box(string name, Vector3 position, int layer, Vector3 size)
    {
        // size is the full width of the box centred on the object, so 0.2 reaches 0.1 each way.
        Collider box = Create(name, position, null, layer).AddComponent<Collider>();
        box.size = size;
        return box;
    }

    /// <summary>
    /// DestinationLayer is what the enemy's destinationPointLayerMask selects; the host places two
    /// points 6 units either side of the enemy, inside its search radius of 15.
    /// </summary>
    public static Collider DestinationPoint(Vector3 position) => Box("DestinationPoint", position, DestinationLayer, new Vector3(0.2f, 0.2f, 0.2f));

    // The audio object, with an event path for each reference
    public static AudioManager Audio()
    {
        GameObject audio = Create("Audio", default);
        AudioManager audioManager = audio.AddComponent<AudioManager>();
        FMODEvents events = audio.AddComponent<FMODEvents>();
        foreach (PropertyInfo reference in typeof(FMODEvents).GetProperties())
        {
            // Only EventReference properties are filled, each with "event:/" plus its name;
            // Engine.Set also finds an auto-property's backing field.
            if (reference.PropertyType == typeof(EventReference)) Engine.Set(events, (reference.Name, new EventReference { Path = "event:/" + reference.Name }));
        }
        return audioManager;
    }

    public static RoomHandler Room(string name)
    {
        GameObject room = Create(name, default);
        // This Renderer is what RoomHandler.Awake collects through GetComponentsInChildren, so the
        // room can be hidden.
        room.AddComponent<Renderer>();
        return room.AddComponent<RoomHandler>();
    }

    public static DungeonHandler Dungeon(params RoomHandler[] rooms)
    {
        DungeonHandler dungeon = Create("Dungeon", default).AddComponent<DungeonHandler>();
        Engine.Set(dungeon, ("rooms", rooms));
        return dungeon;
    }

    // A player: a body that enemies see, a ragdoll body part and a camera rig whose virtual camera starts off
    public static GameObject Player(Vector3 position, bool isLocalPlayer)
    {
        GameObject player = Create("Player", position, null, PlayerLayer);
        player.AddComponent<Collider>();
        player.AddComponent<PlayerMovement>();
        // Set before the first frame, so PlayerHealth.Awake starts the player at 100; a 25-damage
        // hit leaves 75.
        Engine.Set(player.AddComponent<PlayerHealth>(), ("maxHealth", 100));
        player.AddComponent<PlayerRagdoll>();

        // The Spine's kinematic Rigidbody on PlayerRagdollLayer is what PlayerRagdoll collects and
        // what EnemyAttack's playerRigidbodiesLayerMask selects; the Player's own Collider on
        // PlayerLayer is what EnemyFOV sees.
        GameObject body = Create("Spine", position, player.transform, PlayerRagdollLayer);
        body.AddComponent<Collider>();
        body.AddComponent<Rigidbody>().isKinematic = true;

        GameObject orientation = Create("Orientation", position, player.transform);
        CameraMovement cameraMovement = Create("CameraRig", position, player.transform).AddComponent<CameraMovement>();
        cameraMovement.isLocalPlayer = isLocalPlayer;
        Engine.Set(cameraMovement, ("playerOrientation", orientation.transform), ("canRotate", true), ("canZoom", true),
            ("zoomSpeed", 2f), ("rotationSpeed", 90f));

        GameObject virtualCamera = Create("VirtualCamera", position + new Vector3(0, 10, -6), cameraMovement.transform);
        virtualCamera.AddComponent<CinemachineVirtualCamera>().enabled = false;
        virtualCamera.AddComponent<CinemachineFramingTransposer>();
        return player;
    }

    // An enemy facing forward, with its hips, its model and the weapon in its hand
    public static EnemyMovement Enemy(Vector3 position)
    {
        GameObject enemy = Create("Enemy", position);
        enemy.AddComponent<NavMeshAgent>();
        EnemyMovement enemyMovement = enemy.AddComponent<EnemyMovement>();
        Engine.Set(enemyMovement, ("destinationPointSearchRadius", 15f), ("destinationPointLayerMask", (LayerMask)(1 << DestinationLayer)),
            ("patrolSpeed", 2f), ("chaseSpeed", 4f));
        // With these values FOV accepts a target up to 60 degrees off forward within 10 units,
        // checked every 0.2 s; the host's player, 6 units straight ahead, passes both.
        Engine.Set(enemy.AddComponent<EnemyFOV>(), ("viewRadius", 10f), ("viewAngle", 120f), ("delay", 0.2f),
            ("targetMask", (LayerMask)(1 << PlayerLayer)), ("obstacleMask", (LayerMask)(1 << WallLayer)));
        Engine.Set(enemy.AddComponent<EnemyAttack>(), ("attackDamage", 25), ("attackForce", 5f),
            ("playerRigidbodiesLayerMask", (LayerMask)(1 << PlayerRagdollLayer)));
        Engine.Set(enemy.AddComponent<EnemyNoiseListener>(), ("waitBeforeInvestigatingSoundDelay", 2f),
            ("ignoreNoiseStates", new List<State> { State.Chase, State.Attack, State.WaitAfterAttack, State.Ragdoll, State.StandUp }),
            ("ignoreWaitStates", new List<State> { State.MoveToLastKnownPosition, State.InvestigateNoise }));

        GameObject hips = Create("Hips", position + new Vector3(0, 1, 0), enemy.transform);
        // EnemyRagdoll.Awake gathers this Rigidbody, and StartGetUpSequence moves the enemy under
        // these hips.
        hips.AddComponent<Rigidbody>().isKinematic = true;
        Engine.Set(enemy.AddComponent<EnemyRagdoll>(), ("hipsBone", hips.transform));

        GameObject model = Create("Model", position, enemy.transform);
        model.AddComponent<Animator>();
        model.AddComponent<EnemyAnimationEvents>();
        GameObject weapon = Create("Weapon", position + new Vector3(0.5f, 1, 0.5f), model.transform);
        // The collider starts disabled, so Physics queries skip it; the weapon lies under Model,
        // and EnemyWeapon.Awake reaches EnemyAttack on Enemy through GetComponentInParent.
        weapon.AddComponent<Collider>().enabled = false;
        weapon.AddComponent<EnemyWeapon>();
        return enemyMovement;
    }
}
