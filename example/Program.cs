// The start: Unity's part for one small scene of BRANOLIA. It builds the scene, runs its frames and does
// what the engine would: the clips' events, the player's keys and the loading of rooms.
using System;
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
using State = EnemyMovement.EnemyState;

AudioManager audioManager = Scene.Audio();
RoomHandler[] rooms = { Scene.Room("Hall"), Scene.Room("Crypt") };
DungeonHandler dungeon = Scene.Dungeon(rooms);
Scene.DestinationPoint(new Vector3(6, 0, 0));
Scene.DestinationPoint(new Vector3(-6, 0, 0));

GameObject player = Scene.Player(new Vector3(0, 0, 20), true);
GameObject mainCamera = Scene.Create("Main Camera", new Vector3(0, 10, 14));
mainCamera.AddComponent<Camera>();
Engine.Set(mainCamera.AddComponent<CameraWallDetection>(), ("player", player.transform), ("wallLayer", (LayerMask)(1 << Scene.WallLayer)));

EnemyMovement enemy = Scene.Enemy(new Vector3(0, 0, 0));
State shownState = enemy.CurrentState;
enemy.gameObject.SendMessage("OnDrawGizmos");

Run(0.1f);
audioManager.InitializeAmbience(FMODEvents.Instance.dungeonAmbience);
Run(12f, () => enemy.CurrentState == State.Patrol);
Run(3f);

Console.WriteLine("The player walks up to the enemy.");
player.transform.position = enemy.transform.position + enemy.transform.forward * 6;
Run(5f, () => enemy.CurrentState == State.Attack);

Console.WriteLine("The attack clip runs: its events fire.");
GameObject model = enemy.GetComponentInChildren<Animator>().gameObject;
model.SendMessage("EnableWeaponCollider");
enemy.GetComponentInChildren<EnemyWeapon>().gameObject.SendMessage("OnTriggerEnter", player.GetComponentInChildren<Rigidbody>().GetComponent<Collider>());
model.SendMessage("AttackAnimationComplete");
Console.WriteLine($"Player: health {player.GetComponent<PlayerHealth>().CurrentHealth}, {player.GetComponent<PlayerMovement>().CurrentState}");
Run(3f, () => enemy.CurrentState == State.Idle);

Console.WriteLine("The player holds Q, then scrolls.");
Input.heldKeys.Add(KeyCode.Q);
Run(0.5f);
Input.heldKeys.Clear();
Input.axes["Mouse ScrollWheel"] = 1f;
Run(0.1f);
Input.axes.Clear();
Console.WriteLine($"Camera: forward {player.GetComponentInChildren<CameraMovement>().transform.forward}, " +
                  $"distance {player.GetComponentInChildren<CinemachineFramingTransposer>().m_CameraDistance}");

dungeon.RevealCurrentRooms(new List<RoomHandler> { rooms[0] });
foreach (RoomHandler room in rooms) Console.WriteLine($"Room {room.gameObject.name}: {(room.GetComponent<Renderer>().enabled ? "shown" : "hidden")}");
audioManager.DestroyAmbience();

// Runs frames of a tenth of a second until the time is up or the condition holds, showing each new state of the enemy
void Run(float seconds, Func<bool> until = null)
{
    for (float time = 0; time < seconds && until?.Invoke() != true; time += 0.1f)
    {
        Engine.Frame(0.1f);
        if (enemy.CurrentState == shownState) continue;
        shownState = enemy.CurrentState;
        Console.WriteLine($"[{Time.time:F1} s] Enemy: {shownState}");
    }
}
