/*
 * Shows and hides the rooms listed in its inspector array. Every room is hidden at start, and
 * callers then pass the rooms that should stay visible. Only rooms in the array are ever hidden or
 * revealed, so list entries missing from the array are ignored.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DungeonHandler : MonoBehaviour
{
    [SerializeField] private RoomHandler[] rooms; // All of the rooms that are in the current dungeon
    
    private void Start()
    {
        if (rooms.Length == 0) return;
        
        HideEachRoom();
    }

    private void HideEachRoom()
    { // Hide each room in the array
        foreach (RoomHandler roomToHide in rooms)
        {
            roomToHide.HideRoom();
        }
    }

    public void HideAllButCurrentRooms(List<RoomHandler> currentRooms)
    {
        foreach (RoomHandler roomToHide in rooms)
        {
            if (!currentRooms.Contains(roomToHide))
            {
                roomToHide.HideRoom();
            }
        }
    }

    /// <summary>
    /// Revealing never hides anything; pair it with HideAllButCurrentRooms to switch the visible
    /// set.
    /// </summary>
    public void RevealCurrentRooms(List<RoomHandler> roomsToReveal)
    {
        foreach (RoomHandler roomToReveal in rooms)
        {
            if (roomsToReveal.Contains(roomToReveal))
            {
                roomToReveal.RevealRoom();
            }
        }
    }
}
