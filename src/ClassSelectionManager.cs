/*
 * Runs the lobby screen where the player picks a class and a team. Start initializes the lobby and
 * indexes the child UiBtn components by GameObject name. StartLobby waits frame by frame until a
 * main player exists, applies the team for the match, and starts two coroutines: one writes the
 * countdown, the other reskins the class buttons whenever the static AskForChange flag is raised.
 * SwitchTeam pushes the selected team to the GameManager, then recolors the particles and halos.
 * The class handlers store the class in GameManager, mark one button selected and update the
 * player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClassSelectionManager : IZSingleton <ClassSelectionManager> {

    /// <summary>
    /// Static, so it outlives any single instance; ChangeQuery reads it to choose between the human
    /// and evolved sprite sets.
    /// </summary>
    public static Team selectedTeam = Team.HUMAN;
    public bool isTeamDeathmatch;

    public GameObject leftHalo, rightHalo;

    public Sprite humansHL, evolvedHL;
    public Sprite humanSel, evolvedSel;

    public Sprite hAssault, hSniper, hMedic, hEngineer;
    public Sprite eAssault, eSniper, eMedic, eEngineer;
    /// <summary>
    /// Keys are the button GameObject names; ChangeQuery and selectClass match them against
    /// "Assault", "Sniper", "Medic" and "Engineer".
    /// </summary>
    public Dictionary<string, UiBtn> classButtons;

    /// <summary>
    /// Set by SwitchTeam and cleared by ChangeQuery; while true, SwitchTeam skips UpdatePlayerTeam.
    /// </summary>
    public bool Change = false;

    GameManager gminstance;
	// Use this for initialization
	void Start () {
		IZSingleton<GameManager>.Instance.InitGMLobby ();
		classButtons = new Dictionary<string, UiBtn>();
        // Dictionary.Add throws if two child buttons share a GameObject name.
        foreach (UiBtn button in this.GetComponentsInChildren<UiBtn>()) {
            
            this.classButtons.Add( button.gameObject.name, button );

        }
	}

	public void StartLobby(){
		StartCoroutine(waitMatchRules());
	}

    IEnumerator waitMatchRules(){

		while (true) {

			GameManager gm = FindObjectOfType<GameManager> ();
			if (gm == null) {
				yield return null;
			}

			if (GameManager.playerManager.MainPlayer != null) {
				

				switchteamButton.GetComponent<TeamSwipe>().SelectTeamAtStart();


				// SwitchTeam is called only for an EVOLVED match team; for HUMAN the lobby keeps
				// its current look.
				if(GlobalGameManager.playerTeamForCurrentMatch == Team.EVOLVED){
					SwitchTeam();
				}

				StartCoroutine(ChangeQuery());
				StartCoroutine(startTimer());
				// startCountingHumans runs one second after the timer and reskin coroutines have
				// started.
				yield return new WaitForSeconds (1f);

				IZSingleton<GameManager>.Instance.startCountingHumans ();
				yield break;

			} else {
				yield return null;
			}

		}
	}

    public void UpdatePlayerTeam(){

        // Copies the team from the TeamSwipe into the static field; the GameManager is told only
        // once a main player exists.
        selectedTeam = teamSelector.selectedTeam;

        if (GameManager.playerManager.MainPlayer != null)
        {
            IZSingleton<GameManager>.Instance.ChangeTeam(selectedTeam);
        }
    }

	public GameObject switchteamButton;
	public GameObject evolvedBar;
	public GameObject TitleText;

	public string TitleTeam = "SELECT CLASS & TEAM";
	public string TitleDM = "SELECT CLASS";

	public TeamManager humanListManager;
	public TeamManager evolvedListManager;

	public UnityEngine.UI.Text timer;



	public void SwitchTeam(){

		// Only the first call after ChangeQuery resets Change updates the team; later calls replay
		// the visuals for the already stored selectedTeam.
		if(!Change){
			UpdatePlayerTeam();

			Change = true;
			foreach (KeyValuePair<string, UiBtn> btn in this.classButtons)
			{
				btn.Value.Change = true;

			}
		}


        // A Team value other than HUMAN or EVOLVED leaves particles and halos unchanged.
        if (selectedTeam == Team.HUMAN)
        {

			var rightMain = particleSystemRight.main;
			rightMain.startColor = humanColor;

			var leftMain = particleSystemLeft.main;
			leftMain.startColor = humanColor;

			leftHalo.GetComponent<Animator>().SetTrigger("SwitchToH");
			rightHalo.GetComponent<Animator>().SetTrigger("SwitchToH");

		}
        else if (selectedTeam == Team.EVOLVED)
        {

			var rightMain = particleSystemRight.main;
			rightMain.startColor = evolvedColor;

			var leftMain = particleSystemLeft.main;
			leftMain.startColor = evolvedColor;

			leftHalo.GetComponent<Animator>().SetTrigger("SwitchToE");
			rightHalo.GetComponent<Animator>().SetTrigger("SwitchToE");

		}

	}

	public TeamSwipe teamSelector;

	IEnumerator startTimer(){

		// Runs while the remaining time is zero or more; the cast truncates, so 9.7 shows as "09",
		// and the last value stays on screen once the time goes negative.
		while (IZSingleton<GameManager>.Instance.startMatchRemainingTime >=0) {
			timer.text = ((int)IZSingleton<GameManager>.Instance.startMatchRemainingTime).ToString("00");
			yield return null;
		}

	}




	public static bool AskForChange = false;

	public ParticleSystem particleSystemRight;
	public ParticleSystem particleSystemLeft;


    public Color humanColor;
    public Color evolvedColor;

	/// <summary>
	/// Never exits; it polls AskForChange every frame for the lifetime of the object.
	/// </summary>
	IEnumerator ChangeQuery(){

		while (true) {

			if (AskForChange) {

				foreach (KeyValuePair<string, UiBtn> btn in this.classButtons)
				{
					// Any team other than HUMAN gets the evolved sprites.
					if (ClassSelectionManager.selectedTeam == Team.HUMAN)
					{
						if (btn.Key == "Assault") { btn.Value.Fighter.sprite = hAssault; }
						if (btn.Key == "Sniper") { btn.Value.Fighter.sprite = hSniper; }
						if (btn.Key == "Medic") { btn.Value.Fighter.sprite = hMedic; }
						if (btn.Key == "Engineer") { btn.Value.Fighter.sprite = hEngineer; }

						btn.Value.Selected.sprite = humanSel; 
						btn.Value.Highlight.sprite = humansHL;
					}
					else
					{
						if (btn.Key == "Assault") { btn.Value.Fighter.sprite = eAssault; }
						if (btn.Key == "Sniper") { btn.Value.Fighter.sprite = eSniper; }
						if (btn.Key == "Medic") { btn.Value.Fighter.sprite = eMedic; }
						if (btn.Key == "Engineer") { btn.Value.Fighter.sprite = eEngineer; }

						btn.Value.Selected.sprite = evolvedSel; 
						btn.Value.Highlight.sprite = evolvedHL;
					}

					btn.Value.Change = false;

				}

				// Resetting both flags here lets the next SwitchTeam update the player team again.
				AskForChange = false;
				Change = false;
			}

			yield return null;
		}
	}

	// Update is called once per frame
	void Update () {
	}


	/// <summary>
	/// A matching name leaves exactly that button selected; an unknown name deselects them all.
	/// </summary>
	void selectClass(string ClassName){

		foreach (KeyValuePair<string, UiBtn> btn in this.classButtons)
		{

			if (btn.Key == ClassName)
			{
				btn.Value.IsSelected = true;
				
			}
			else
			{
				btn.Value.IsSelected = false;
			}
		}
	}

	/// <summary>
	/// Each class handler follows the same order: GameManager field, button state, then the player
	/// update.
	/// </summary>
	public void OnAssaultSelected()
	{
		IZSingleton<GameManager>.Instance.selectedClassType = PlayerClassType.ASSAULT;
		selectClass ("Assault");

		GameManager.playerManager.playerUpdateClass (PlayerClassType.ASSAULT);
		GameManager.playerManager.UpdatePlayer ();
	}
	public void OnSniperSelected()
	{
		IZSingleton<GameManager>.Instance.selectedClassType = PlayerClassType.SNIPER;
		selectClass ("Sniper");

		GameManager.playerManager.playerUpdateClass (PlayerClassType.SNIPER);
		GameManager.playerManager.UpdatePlayer ();
	}

	public void OnMedicSelected()
	{
		IZSingleton<GameManager>.Instance.selectedClassType = PlayerClassType.MEDIC;
		selectClass ("Medic");

		GameManager.playerManager.playerUpdateClass (PlayerClassType.MEDIC);
		GameManager.playerManager.UpdatePlayer ();
	}

	public void OnEngineerSelected()
	{
		IZSingleton<GameManager>.Instance.selectedClassType = PlayerClassType.ENGINEER;
		selectClass ("Engineer");

		GameManager.playerManager.playerUpdateClass (PlayerClassType.ENGINEER);
		GameManager.playerManager.UpdatePlayer ();
	}

		



}
