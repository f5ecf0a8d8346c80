/*
 * Checks that the local player's camera rig turns with Q and E and zooms with the wheel, while
 * another player's rig ignores input. It also checks that a dungeon hides its rooms after the
 * first frame and that two calls switch room renderers on and off. Input is held for whole frames,
 * so each turn or zoom follows from the held time.
 */
using System;
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
using Xunit;

public class CameraDungeonTests : SceneTest
{
    [Fact]
    public void LocalPlayersCameraIsOnAndTurnsWithQAndEAndZoomsWithTheWheel()
    {
        GameObject localPlayer = Scene.Player(new Vector3(0, 0, 0), true);
        GameObject otherPlayer = Scene.Player(new Vector3(10, 0, 0), false);
        CameraMovement otherCamera = otherPlayer.GetComponentInChildren<CameraMovement>();
        Transform rig = localPlayer.GetComponentInChildren<CameraMovement>().transform;
        Transform orientation = Array.Find(localPlayer.GetComponentsInChildren<Transform>(), part => part.gameObject.name == "Orientation");
        Engine.Frame(0.1f);
        Assert.True(localPlayer.GetComponentInChildren<CinemachineVirtualCamera>().enabled);
        Assert.False(otherPlayer.GetComponentInChildren<CinemachineVirtualCamera>().enabled);

        // Turning is worked from the frame's deltaTime: 0.5 s of Q turns the rig 45° from +z to
        // (0.7071, 0, 0.7071). The Orientation child is expected to follow it.
        Input.heldKeys.Add(KeyCode.Q);
        Engine.Frame(0.5f);
        Assert.Equal(0.7071, rig.forward.x, 3);
        Assert.Equal(0.7071, rig.forward.z, 3);
        Assert.Equal(rig.forward, orientation.forward);
        Input.heldKeys.Clear();
        Input.heldKeys.Add(KeyCode.E);
        // One second of E turns it 90° the other way, past +z, to 45° on the other side, so x
        // becomes -0.7071.
        Engine.Frame(1f);
        Assert.Equal(-0.7071, rig.forward.x, 3);
        Assert.Equal(Vector3.forward, otherCamera.transform.forward);

        // A wheel step of 0.5 brings the local framing distance from its default 10 to 9; the
        // other player's stays at 10.
        Input.axes["Mouse ScrollWheel"] = 0.5f;
        Engine.Frame(0.1f);
        Assert.Equal(9f, localPlayer.GetComponentInChildren<CinemachineFramingTransposer>().m_CameraDistance);
        Assert.Equal(10f, otherPlayer.GetComponentInChildren<CinemachineFramingTransposer>().m_CameraDistance);
    }

    [Fact]
    public void DungeonHidesEveryRoomAtStartAndShowsOnlyTheCurrentOnes()
    {
        RoomHandler[] rooms = { Scene.Room("Hall"), Scene.Room("Crypt"), Scene.Room("Vault") };
        DungeonHandler dungeon = Scene.Dungeon(rooms);
        // A second dungeon with no rooms is added; it must not show any room or stop the first one
        // from hiding them.
        Scene.Dungeon();
        Engine.Frame(0.1f);
        Assert.All(rooms, room => Assert.False(room.GetComponent<Renderer>().enabled));

        dungeon.RevealCurrentRooms(new List<RoomHandler> { rooms[0], rooms[1] });
        Assert.Equal(new[] { true, true, false }, Array.ConvertAll(rooms, room => room.GetComponent<Renderer>().enabled));

        // Rooms left out of the list are hidden: Hall goes off, Crypt stays on and Vault stays
        // off.
        dungeon.HideAllButCurrentRooms(new List<RoomHandler> { rooms[1] });
        Assert.Equal(new[] { false, true, false }, Array.ConvertAll(rooms, room => room.GetComponent<Renderer>().enabled));
    }
}
