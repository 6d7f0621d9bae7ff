// Stand-in for UFPS's first-person player (vp_FPPlayerEventHandler, vp_FPCamera, vp_FPWeapon,
// vp_FPInputMobile): a small working player behind the events the game calls. Its weapons are the
// children of its vp_FPCamera named "1Deagle" ... "10AWP", "11Grenade" (index = the number).
using UnityEngine;

public class vp_FPPlayerEventHandler : MonoBehaviour
{
    public vp_Value<int> CurrentWeaponIndex;
    public vp_Value<int> CurrentWeaponAmmoCount;
    public vp_Value<int> CurrentWeaponClipCount;
    public vp_Value<float> Health;
    public vp_Value<bool> InputAllowGameplay;
    public vp_Attempt Fire;
    public vp_Attempt SetNextWeapon;
    public vp_Attempt<string> SetWeaponByName;
    public vp_Activity<int> SetWeapon;
    public vp_Activity Jump;
    public vp_Activity XMCrouch;
    public vp_Activity Dead;
    public float JumpDuration = 0.5f;
    public LayerMask FireMask = -1;

    Transform m_Camera;
    vp_FPWeapon[] m_Weapons;
    vp_FPWeapon m_Current;
    bool m_InputAllowed = true;

    void Awake()
    {
        vp_FPPlayerDamageHandler damageHandler = GetComponent<vp_FPPlayerDamageHandler>();
        m_Camera = GetComponentInChildren<vp_FPCamera>(true).transform;
        m_Weapons = m_Camera.GetComponentsInChildren<vp_FPWeapon>(true);
        CurrentWeaponIndex = new vp_Value<int>(() => m_Current == null ? 0 : m_Current.Index);
        CurrentWeaponAmmoCount = new vp_Value<int>(() => m_Current == null ? 0 : m_Current.LoadedRounds);
        CurrentWeaponClipCount = new vp_Value<int>(() => m_Current == null ? 0 : m_Current.ReserveBullets);
        Health = new vp_Value<float>(() => damageHandler.CurrentHealth, value => damageHandler.CurrentHealth = value);
        InputAllowGameplay = new vp_Value<bool>(() => m_InputAllowed, value => m_InputAllowed = value);
        Fire = new vp_Attempt(TryFire);
        SetNextWeapon = new vp_Attempt(TrySetNextWeapon);
        SetWeaponByName = new vp_Attempt<string>(name => TryWield(System.Array.Find(m_Weapons, w => w.name == name)));
        SetWeapon = new vp_Activity<int>();
        SetWeapon.StartWith = index => TryWield(System.Array.Find(m_Weapons, w => w.Index == index));
        Jump = new vp_Activity();
        Jump.StartCondition = () => m_InputAllowed && !Dead.Active;
        Jump.StartCallbacks = () => vp_Timer.In(JumpDuration, () => Jump.Stop());
        XMCrouch = new vp_Activity();
        Dead = new vp_Activity();
        Dead.StartCallbacks = () => { Wield(null); m_InputAllowed = false; };
    }

    // Wields a weapon the player owns; one weapon object is active at a time.
    bool TryWield(vp_FPWeapon weapon)
    {
        if (weapon == null || !weapon.Owned || Dead.Active)
            return false;
        Wield(weapon);
        return true;
    }

    void Wield(vp_FPWeapon weapon)
    {
        if (m_Current != null)
            m_Current.gameObject.SetActive(false);
        m_Current = weapon;
        if (m_Current != null)
            m_Current.gameObject.SetActive(true);
    }

    bool TrySetNextWeapon()
    {
        int start = System.Array.IndexOf(m_Weapons, m_Current);
        for (int i = 1; i <= m_Weapons.Length; i++)
        {
            if (TryWield(m_Weapons[(start + i + m_Weapons.Length) % m_Weapons.Length]))
                return true;
        }
        return false;
    }

    // Shoots a ray from the camera: "HeadShot" to a hit tagged "Head", "Damage" to anything else.
    bool TryFire()
    {
        if (m_Current == null || m_Current.LoadedRounds <= 0 || !m_InputAllowed)
            return false;
        m_Current.LoadedRounds--;
        RaycastHit hit;
        if (Physics.Raycast(m_Camera.position, m_Camera.forward, out hit, Mathf.Infinity, FireMask))
            hit.collider.SendMessageUpwards(hit.collider.tag == "Head" ? "HeadShot" : "Damage", m_Current.Damage, SendMessageOptions.DontRequireReceiver);
        if (m_Current.LoadedRounds == 0)
        {
            m_Current.LoadedRounds = Mathf.Min(m_Current.ClipSize, m_Current.ReserveBullets);
            m_Current.ReserveBullets -= m_Current.LoadedRounds;
        }
        return true;
    }
}

// A weapon of the player: its rounds, its clip and what one round does.
public class vp_FPWeapon : MonoBehaviour
{
    public bool Owned;
    public int LoadedRounds;
    public int ClipSize = 10;
    public int ReserveBullets;
    public float Damage = 35;

    // The number its name starts with.
    public int Index
    {
        get
        {
            int index = 0;
            for (int i = 0; i < name.Length && char.IsDigit(name[i]); i++)
                index = index * 10 + name[i] - '0';
            return index;
        }
    }
}

// Marks the player's camera.
public class vp_FPCamera : MonoBehaviour
{
}

public class vp_FPInputMobile : MonoBehaviour
{
    public float MouseLookSmoothWeight = 0.5f;
}
