/*
 * Fills the dropdown on its own object with one "W x H" entry per configured resolution at start;
 * Resolution then applies the chosen entry in full screen.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class resolutionSelection : MonoBehaviour
{

    [SerializeField]
    Vector2Int[] resolutionsArray;

    TMP_Dropdown dropdown;
    // Start is called before the first frame update
    void Start()
    {
        dropdown = GetComponent<TMP_Dropdown>();
        Populate();
    }

    public void Populate ()
    {
        List<string> resolutions = new List<string>();

        foreach (Vector2 res in resolutionsArray)
        {
            string resolution = string.Format("{0} x {1}", res.x, res.y);
            resolutions.Add(resolution);
        }

        dropdown.ClearOptions();
        dropdown.AddOptions(resolutions);
    }

    public void Resolution()
    {
        // The dropdown index maps directly into resolutionsArray because Populate clears the
        // options and adds them in array order; changing the array without calling Populate would
        // break that mapping.
        Screen.SetResolution(resolutionsArray[dropdown.value].x, resolutionsArray[dropdown.value].y, true);
        Debug.Log(resolutionsArray[dropdown.value]);
        Debug.Log(Screen.currentResolution);

    }
}
