/*
 * Shows the average frame rate since startup on this object's text component; for example, 600
 * frames over 10 seconds shows "60 FPS".
 */
using UnityEngine;
using TMPro;

public class FpsDisplay : MonoBehaviour
{
    public TMP_Text display_Text;

    void Start()
    {
        display_Text = GetComponent<TMP_Text>();
    }
    public void Update()
    {
        float fps = Time.frameCount / Time.time;
        display_Text.text = fps.ToString("00") + " FPS";
    }
}
