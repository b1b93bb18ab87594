/*
 * Holds one weapon's tuning values for other scripts to read; it has no behavior of its own.
 */
using UnityEngine;

public class Gun : MonoBehaviour
{

    public float timebWShots = .1f;
    public float heatpershot = 1f;
    public bool isAutomatic;
    public GameObject muzzleFlash;

    public int ShotDamage;

    public float ADSZoom;
    public AudioSource ShotSound;
}
