/*
 * Shows or hides a room by switching every Renderer on it and its children. The list is gathered
 * once in Awake, so renderers added later are not switched.
 */
using UnityEngine;

public class RoomHandler : MonoBehaviour
{
    private Renderer[] _renderers; // Everything that is drawn in this room

    private void Awake()
    {
        _renderers = GetComponentsInChildren<Renderer>();
    }

    public void HideRoom()
    {
        SetRenderersEnabled(false);
    }

    public void RevealRoom()
    {
        SetRenderersEnabled(true);
    }

    private void SetRenderersEnabled(bool isEnabled)
    {
        foreach (Renderer roomRenderer in _renderers)
        {
            roomRenderer.enabled = isEnabled;
        }
    }
}
