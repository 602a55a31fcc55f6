/*
 * Defines serializable weapon, ammo and impact settings, and persists each weapon's current ammo.
 * SaveAll writes the player's weapons' current ammo counts, one line each, to encrypted prefs
 * under "Ammo"; LoadAll reads them back by position, so the weapon array order must match between
 * save and load.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;

#region Serializable Classes

[System.Serializable]
public class Weapon
{
    public string weaponName;
    public GameObject fpsWeapon;
    public GameObject tpsWeapon;
    public GameObject bullet;
    public GameObject muzzleFlush;
    public Transform fpsMuzzleFlashSpawn;
    public Transform tpsMuzzleFlashSpawn;

    public Sprite crosshair;
    public AudioClip shootSFX;
    public AudioClip reloadSFX;
    public AudioClip outOfAmmoSFX;

    public float attackTime = 1f;
    public float fireRate = 0.1f;
    public float spreadFactor = 0.2f;
    public float hitDistance = 20f;
    public int hitDamage = 30;

    public Ammo ammo;
    public Impact[] impacts;
    public Vector2[] sprayPattern;

    public Vector3 aimPosition;

    public float hitDelay;

    public bool isMelee;

    /// <summary>
    /// Returns the first impact whose tag equals the given tag, or null when none match.
    /// </summary>
    public Impact GetImpact(string tag)
    {
        Impact impact = null;

        foreach (Impact currentImpact in impacts)
        {
            if (currentImpact.tag == tag)
            {
                impact = currentImpact;
                break;
            }
        }

        return impact;
    }
}

[System.Serializable]
public class Ammo
{
    public string name;
    public int currentAmmo = 30;
    public int maximumAmmo = 30;
}

[System.Serializable]
public class Impact
{
    public string tag;
    public AudioClip impactSFX;
    public GameObject decal;
}

#endregion

#region Ammo Handler
public class AmmoHandler
{
    public static void SaveAll()
    {
        Weapon[] weapons = PlayerController.Instance.weapons;

        StringBuilder stringBuilder = new StringBuilder();

        foreach (Weapon weapon in weapons)
        {
            stringBuilder.AppendLine(weapon.ammo.currentAmmo.ToString());
        }

        EncryptedPlayerPrefs.SetString("Ammo", stringBuilder.ToString());
    }

    public static void LoadAll()
    {
        // Nothing is loaded when no "Ammo" key exists.
        if (PlayerPrefs.HasKey("Ammo"))
        {
            // Splitting on each newline character with empty entries removed handles both \n and
            // \r\n line endings.
            string[] ammo = EncryptedPlayerPrefs.GetString("Ammo").Split(System.Environment.NewLine.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
            
            Weapon[] weapons = PlayerController.Instance.weapons;

            // Stops at the shorter array, so extra saved lines are ignored and extra weapons keep
            // their current ammo.
            for (int i = 0; i < weapons.Length && i < ammo.Length; i++)
            {
                weapons[i].ammo.currentAmmo = int.Parse(ammo[i]);
            }
        }
    }
}
#endregion
