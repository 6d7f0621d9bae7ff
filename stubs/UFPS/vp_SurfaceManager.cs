// Stand-in for UFPS's surface manager: impact effects are art, so spawning one reports where it hit.
using UnityEngine;

public class vp_ImpactEvent : Object
{
}

public static class vp_SurfaceManager
{
    public static bool SpawnEffect(RaycastHit hit, vp_ImpactEvent impactEvent, Object surfaceOverride, AudioSource audioSource, bool allowDecal)
    {
        Debug.Log("impact on " + hit.collider.name + " at " + hit.point);
        return true;
    }
}
