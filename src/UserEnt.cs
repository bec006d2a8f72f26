using UnityEngine;



/// <summary>
/// Player record shown in the leaderboard and nearby lists; dist is filled in from nearby search
/// results.
/// </summary>
public class UserEnt
{
    
    public string name = string.Empty;
    public string urlImg = string.Empty;//profilepicture
    public int exp; // current player experience in points
    public int lvl;// player level
    public string UserId = string.Empty;
    public bool isTacticalUser;
    public float dist;
    public DataEntities.UserPublic userPublic;

}
