/*
 * Shows the local player's profile during a match and handles leaving it. Start finds whichever
 * match manager is in the scene, checking GameManager, then HeadshotGameManager, then
 * DroneGameManager. It copies that manager's main player name, class, score, kills and deaths into
 * the UI texts, then picks portrait and icon sprites by team and class. Leaving takes two steps:
 * OnLeaveMatchPressed opens a confirmation popup and OnNoPressed closes it. QuitMatch closes the
 * popup, hides the profile menu and asks the manager chosen by the same order to leave the match,
 * with the quitMatch flag tracking whether the popup is open.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class InGameProfileMenu : MonoBehaviour
{
    
    /// <summary>
    /// Portraits are indexed 0–3 for non-EVOLVED teams and 4–7 for EVOLVED, each in the order
    /// assault, sniper, medic, engineer, so at least eight entries are needed.
    /// </summary>
    public List<Sprite> classes;
    /// <summary>
    /// Class icons are indexed 0–3 in the same class order and are shared by both teams.
    /// </summary>
    public List<Sprite> classesIcon;

    public Image classImage;
    public Image classIcon;

    public Text scoreValue;
    public Text killsValue;
    public Text deathsValue;

    public Text className;
    public Text userName;
    
    /// <summary>
    /// Start and QuitMatch test these three in the same order, so when several are non-null both
    /// use the first one found.
    /// </summary>
    private GameManager gminstance;
    private HeadshotGameManager hsgminstance;
    private DroneGameManager drgminstance;

    /// <summary>
    /// True while the quit popup is shown; it keeps repeated presses from showing the popup twice
    /// or hiding one that is not shown.
    /// </summary>
    private bool quitMatch;

    public GameObject QuitPopup;

    /// <summary>
    /// Sets classImage and classIcon for a team and class. EVOLVED adds 4 to the portrait index and
    /// every other team uses the base index, so EVOLVED with SNIPER gives classes[5] and
    /// classesIcon[1]. A class type outside the four cases leaves both sprites unchanged.
    /// </summary>
    private void SelectTeamAndClass(Team team, PlayerClassType classType)
    {
        switch (team)
        {
            case Team.EVOLVED:
                switch (classType)
                {
                    case PlayerClassType.ASSAULT:
                        classImage.sprite = classes[4];
                        classIcon.sprite = classesIcon[0];
                        break;

                    case PlayerClassType.SNIPER:
                        classImage.sprite = classes[5];
                        classIcon.sprite = classesIcon[1];
                        break;

                    case PlayerClassType.MEDIC:
                        classImage.sprite = classes[6];
                        classIcon.sprite = classesIcon[2];
                        break;

                    case PlayerClassType.ENGINEER:
                        classImage.sprite = classes[7];
                        classIcon.sprite = classesIcon[3];
                        break;
                }
                break;

            default:
                switch (classType)
                {
                    case PlayerClassType.ASSAULT:
                        classImage.sprite = classes[0];
                        classIcon.sprite = classesIcon[0];
                        break;

                    case PlayerClassType.SNIPER:
                        classImage.sprite = classes[1];
                        classIcon.sprite = classesIcon[1];
                        break;

                    case PlayerClassType.MEDIC:
                        classImage.sprite = classes[2];
                        classIcon.sprite = classesIcon[2];
                        break;

                    case PlayerClassType.ENGINEER:
                        classImage.sprite = classes[3];
                        classIcon.sprite = classesIcon[3];
                        break;
                }
                break;
        }
    }

    // Use this for initialization
    void Start()
    {
        // FindObjectOfType returns null when no active object of that type exists, and that null
        // test chooses the branch below.
        gminstance = FindObjectOfType<GameManager>();
        hsgminstance = FindObjectOfType<HeadshotGameManager>();
        drgminstance = FindObjectOfType<DroneGameManager>();

        if (gminstance != null)
        {
            // Values are read once from the static playerManager of the manager found above and
            // are not refreshed while the menu stays open.
            userName.text = GameManager.playerManager.MainPlayer.username.ToString();
            className.text = GameManager.playerManager.MainPlayer.playerClassType.ToString();
            SelectTeamAndClass(GameManager.playerManager.MainPlayer.team, GameManager.playerManager.MainPlayer.playerClassType);
            scoreValue.text = GameManager.playerManager.MainPlayer.score.ToString();
            killsValue.text = GameManager.playerManager.MainPlayer.killCount.ToString();
            deathsValue.text = GameManager.playerManager.MainPlayer.deathCount.ToString();

        }
        else if (hsgminstance != null)
        {
            userName.text = HeadshotGameManager.playerManager.MainPlayer.username.ToString();
            className.text = HeadshotGameManager.playerManager.MainPlayer.playerClassType.ToString();
            SelectTeamAndClass(HeadshotGameManager.playerManager.MainPlayer.team, HeadshotGameManager.playerManager.MainPlayer.playerClassType);
            scoreValue.text = HeadshotGameManager.playerManager.MainPlayer.score.ToString();
            killsValue.text = HeadshotGameManager.playerManager.MainPlayer.killCount.ToString();
            deathsValue.text = HeadshotGameManager.playerManager.MainPlayer.deathCount.ToString();
        }
        else
        {
            // Reached when neither of the first two managers was found, and the drone manager's
            // player data is used in that case.
            userName.text = DroneGameManager.playerManager.MainPlayer.username.ToString();
            className.text = DroneGameManager.playerManager.MainPlayer.playerClassType.ToString();
            SelectTeamAndClass(DroneGameManager.playerManager.MainPlayer.team, DroneGameManager.playerManager.MainPlayer.playerClassType);
            scoreValue.text = DroneGameManager.playerManager.MainPlayer.score.ToString();
            killsValue.text = DroneGameManager.playerManager.MainPlayer.killCount.ToString();
            deathsValue.text = DroneGameManager.playerManager.MainPlayer.deathCount.ToString();
        }
    }

    public void OnLeaveMatchPressed()
    {
        if (!quitMatch)
        {
            // The popup is addressed by the name of the QuitPopup object.
            PopupManager.Instance.ShowCustomPopUp(QuitPopup.gameObject.name);
            quitMatch = true;
        }
    }

    public void OnNoPressed()
    {
        if (quitMatch)
        {
            PopupManager.Instance.HideCustomPopUp(QuitPopup.gameObject.name);
            quitMatch = false;
        }
    }

    /// <summary>
    /// Confirm handler for the quit popup. It closes the popup and clears the flag before leaving,
    /// so the menu is back in its closed state. The manager is chosen in the same order as Start,
    /// falling back to DroneGameManager.Instance.
    /// </summary>
    public void QuitMatch()
    {
        PopupManager.Instance.HideCustomPopUp(QuitPopup.gameObject.name);
        quitMatch = false;

        if (gminstance != null)
        {
            // The profile menu is hidden before LeaveMatch is called.
            IngameHud.Instance.HideProfileMenu();
            GameManager.Instance.LeaveMatch();
        }
        else if (hsgminstance != null)
        {
            IngameHud.Instance.HideProfileMenu();
            HeadshotGameManager.Instance.LeaveMatch();
        }
        else
        {
            IngameHud.Instance.HideProfileMenu();
            DroneGameManager.Instance.LeaveMatch();
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
