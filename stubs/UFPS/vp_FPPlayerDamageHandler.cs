// Stand-in for UFPS's player damage handler, with the game's static OnPlayerDie event, and the
// player's head collider passing its headshots on to it.
using System;
using UnityEngine;

public class vp_FPPlayerDamageHandler : MonoBehaviour
{
    public static event Action OnPlayerDie;

    public float MaxHealth = 100;
    public float CurrentHealth = 100;

    public void Damage(float damage)
    {
        vp_FPPlayerEventHandler player = GetComponent<vp_FPPlayerEventHandler>();
        if (player.Dead.Active)
            return;
        CurrentHealth = Mathf.Max(0, CurrentHealth - damage);
        if (CurrentHealth > 0)
            return;
        player.Dead.Start();
        if (OnPlayerDie != null)
            OnPlayerDie();
    }

    public void HeadShot(float damage)
    {
        Damage(damage);
    }
}

// On the player's head collider (tagged "Head"): a bullet's HeadShot reaches the damage handler.
public class vp_HeadShotReceiver : MonoBehaviour
{
    void HeadShot(float damage)
    {
        GetComponentInParent<vp_FPPlayerDamageHandler>().HeadShot(damage);
    }
}
