/*
 * Fills one leaderboard row's three text fields with a player's name, kill count and death count.
 */
using UnityEngine;
using TMPro;

public class LeaderboardPlayer : MonoBehaviour
{
    public TMP_Text playerName;
    public TMP_Text killText; 
    public TMP_Text deathText;
    public void SetDeatils(string name, int kills, int deaths)
    {
        playerName.text = name;
        killText.text = kills.ToString();
        deathText.text = deaths.ToString();
    }
}
