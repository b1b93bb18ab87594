/*
 * Gives its transform a kick rotation that fades: each RecoilWeapon call adds a random offset to a
 * target, and every frame the target eases back toward zero while the current rotation follows it.
 */
using UnityEngine;

public class Recoil : MonoBehaviour
{
    [Header("Recoil Settings")]
    private Vector3 currentRotation;
    private Vector3 targetRotation;

    [SerializeField]
    private float aimrecoilx;
    [SerializeField]
    private float aimrecoily;
    [SerializeField]
    private float aimrecoilz;


    [SerializeField]
    private float recoilx;
    [SerializeField]
    private float recoily;
    [SerializeField]
    private float recoilz;

    [SerializeField]
    private float snappiness;
    [SerializeField]
    private float returnSpeed;
    
    private void Update()
    {
        // Both steps scale by frame time: with returnSpeed 10 and 0.016 s frames, the target keeps
        // about 84 percent each frame.
        targetRotation = Vector3.Lerp(targetRotation, Vector3.zero, returnSpeed * Time.deltaTime);
        currentRotation = Vector3.Slerp(currentRotation, targetRotation, snappiness * Time.deltaTime);
        transform.localRotation = Quaternion.Euler(currentRotation);
    }

    public void RecoilWeapon(bool aim)
    {
        if (aim == true)
        {
            // Aim and hip fire each draw x and y from their own ranges, but both add the fixed
            // recoilz on z with no random spread.
            targetRotation += new Vector3(Random.Range(-aimrecoilx, aimrecoilx), Random.Range(-aimrecoily, aimrecoily), recoilz);
        }
        else
        {
            targetRotation += new Vector3(Random.Range(-recoilx, recoilx), Random.Range(-recoily, recoily), recoilz);
        }
    }


}
