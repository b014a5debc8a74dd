// Stand-in for the game's grab areas: a part that a player grabs, firing its events.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;

public class PhysGrabObjectGrabArea : MonoBehaviour
{
    public class GrabArea
    {
        public UnityEvent grabAreaEventOnStart = new UnityEvent();
    }

    public List<GrabArea> grabAreas = new List<GrabArea> { new GrabArea() };

    private PlayerAvatar? latestGrabber;

    public PlayerAvatar? GetLatestGrabber()
    {
        return latestGrabber;
    }

    /// <summary>
    /// The host's call: an avatar grabs this part, which records it and fires each area's start event.
    /// </summary>
    public void Grab(PlayerAvatar grabber)
    {
        latestGrabber = grabber;
        foreach (var area in grabAreas)
        {
            area.grabAreaEventOnStart.Invoke();
        }
    }
}
