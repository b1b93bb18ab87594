using Photon.Realtime;
using TMPro;
using UnityEngine;

/// <summary>
/// One entry of the room browser. Lancher clones the template once per joinable room.
/// </summary>
public class RoomButton : MonoBehaviour
{
    [SerializeField] TMP_Text buttonText;

    private RoomInfo info;

    public void SetButtonDetails(RoomInfo inputInfo)
    {
        info = inputInfo;
        buttonText.text = info.Name;
    }

    // Wired to the button's OnClick.
    public void OpenRoom()
    {
        Lancher.instance.JoinRoom(info);
    }
}
