/*
 * Sends the game's audio requests to the AkSoundEngine API by posting named events and setting
 * RTPC values. On awake it reads the master mute, SFX volume and music volume from PlayerPrefs
 * (using 100 when a key is missing), and starts menu music only in the Loading scene. Events are
 * posted on one of four container GameObjects or on the manager's own GameObject. Class voice
 * events are named by joining prefixEvent with a suffix, so SetupPlayerClass must run before Win,
 * Pain and the like if the player is not Human. Many wrappers swallow exceptions from the engine,
 * and pausing the application suspends the engine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

// Represents all the sounds used in the game, such as music, sound effects and voice overs
[Prefab("SoundManager")]
public class SoundManager : IZSingleton<SoundManager> 
{		

	public override void OnAwake()
	{
		gminstance = FindObjectOfType<GameManager>();			

		// The "Sound" key stores 0 for muted; any other value, or no key at all, unmutes by
		// setting the global Volume RTPC to 100.
		if(PlayerPrefs.HasKey("Sound"))
		{
			if(PlayerPrefs.GetInt("Sound") == 0)
			{				
				MuteSound();
			}
			else			
			{			
				UnmuteSound();
			}
		}	
		else
		{			
			UnmuteSound();
		}	




		// Stored volumes are passed straight to the RTPCs; a missing key falls back to 100, the
		// same level UnmuteSound uses for the master volume.
		if(PlayerPrefs.HasKey("SFX"))
		{			
			SetSFXVolume (PlayerPrefs.GetFloat("SFX"));
		}
		else
		{			
			SetSFXVolume(100);
		}
		if(PlayerPrefs.HasKey("BGM"))
		{			
			SetMusicVolume (PlayerPrefs.GetFloat("BGM"));
		}
		else
		{			
			SetMusicVolume(100);
		}

        // Menu music starts on its own only when the manager wakes in the scene named Loading; in
        // any other scene StartBGMmusic has to be called.
        if(SceneManager.GetActiveScene().name == "Loading")
        { 
            StartBGMmusic();
        }

        base.OnAwake();
    }

	/// <summary>
	/// The container chosen decides which GameObject an event plays on: music and leaderboard
	/// events use BGMContainer, taps and popups use SfxContainer, lobby countdowns use UIContainer
	/// and lobby voice uses VoiceContainer.
	/// </summary>
	public GameObject BGMContainer;
	public GameObject SfxContainer;
	public GameObject UIContainer;
	public GameObject VoiceContainer;

	#region
	public string MusicMenu;	
	public string ButtonTap;
	public string ErrorTap;
	public string PopUpTap;
	public string LobbyCountdown;
	public string LobbyCountdown5s;
	public string popupOpen;
	public string popupClose;
	public string notification;
    public string SFX_CountdownAppear1;
    public string SFX_CountdownAppear2;
    public string SFX_Count10to4;
    public string SFX_Count3to1;
    public string SFX_HudInit_1;
    public string SFX_HudInit_2;
    public string SFX_HudInit_3;
    #endregion

    #region Class Audio

    /// <summary>
    /// Joined with a suffix field to make a class voice event; for example "Human" + "Win" posts
    /// "HumanWin", and an evolved engineer gets "FEvolvedPain" for pain.
    /// </summary>
    public string prefixEvent = "Human";
	public string battleBegun = "BattleBegun";
	public string taunt = "Taunt";
	public string win = "Win";
	public string lose = "Lose";
	public string death = "Death";
	public string nearToDeath = "NearToDeath";
	public string nearToDeathStop = "NearToDeathStop";
	public string pain = "Pain";

	/// <summary>
	/// Prefixes that SetupPlayerClass chooses for players on the evolved team.
	/// </summary>
	private string mev = "MEvolved";
	private string fev = "FEvolved";

    #endregion

    private GameManager gminstance;	

	/// <summary>
	/// Guards StartBGMmusic and StopBGMmusic so that repeated calls post nothing.
	/// </summary>
	private bool ismusicPlaying;	

	/// <summary>
	/// If no GameManager is in the scene, this returns and prefixEvent keeps its value; otherwise
	/// an EVOLVED engineer gets FEvolved, any other EVOLVED class gets MEvolved, and every other
	/// team gets Human.
	/// </summary>
	public void SetupPlayerClass(){
		gminstance = FindObjectOfType<GameManager>();

		if (gminstance == null)
			return; 		

		if (GameManager.playerManager.MainPlayer.team == Team.EVOLVED){			
			if(GameManager.playerManager.MainPlayer.playerClassType == PlayerClassType.ENGINEER)
				prefixEvent = fev;
			else 
				prefixEvent = mev;
		}
		else
			prefixEvent = "Human";		
	}


	/// <summary>
	/// Any exception from posting is swallowed, so a sound failure never reaches the caller.
	/// </summary>
	public void ScoreNotification(string evt){
		try{
			AkSoundEngine.PostEvent(evt, gameObject);
		}catch{}	
	}

	public void AbilityActivation(string evt){
		try{
			AkSoundEngine.PostEvent(evt, gameObject);		
		}catch{}	
	}

	/// <summary>
	/// Unlike the guarded wrappers, these let exceptions propagate; the second overload posts on
	/// the given object instead of the manager.
	/// </summary>
	public void PlaySfx (string evt){
		AkSoundEngine.PostEvent(evt, gameObject);
	}

	public void PlaySfx (string evt, GameObject gobj){
		AkSoundEngine.PostEvent(evt, gobj);
	}


	/// <summary>
	/// Uses whatever prefixEvent holds at call time, so the voice follows the last SetupPlayerClass
	/// call.
	/// </summary>
	public void Lose()
	{	
		AkSoundEngine.PostEvent(prefixEvent + lose, gameObject);
	}

	public void Win()
	{
		AkSoundEngine.PostEvent(prefixEvent + win, gameObject);
	}

	/// <summary>
	/// Destroying the manager stops every sound playing in the engine, not only this manager's
	/// events.
	/// </summary>
	void OnDestroy()
	{		
		AkSoundEngine.StopAll();	
	}

	/// <summary>
	/// Setting the Volume RTPC to 0 mutes all audio; UnmuteSound restores it to 100.
	/// </summary>
	public void MuteSound()
	{		
		AkSoundEngine.SetRTPCValue("Volume", 0);		
	}

	public void UnmuteSound()
	{
		AkSoundEngine.SetRTPCValue("Volume", 100);
	}

	/// <summary>
	/// The value goes to the RTPC unchanged, so callers must use the same scale as the default of
	/// 100.
	/// </summary>
	public void SetSFXVolume(float value)
	{		
		AkSoundEngine.SetRTPCValue("VolumeSFX",value);
	}

	public void SetMusicVolume(float value)
	{
		AkSoundEngine.SetRTPCValue("VolumeBGM",value);
	}

	/// <summary>
	/// If posting throws, the flag stays false so a later call tries again.
	/// </summary>
	public void StartBGMmusic()
	{

		if (ismusicPlaying)
			return;

		try{		
			AkSoundEngine.PostEvent(MusicMenu, BGMContainer);
			ismusicPlaying = true;
		}catch{
			ismusicPlaying = false;}
	}

	/// <summary>
	/// The stop event is posted on the same BGMContainer as the start; if posting throws, the flag
	/// stays true so a later stop tries again.
	/// </summary>
	public void StopBGMmusic()
	{

        if (!ismusicPlaying)
            return;

        try{
            AkSoundEngine.PostEvent("StopMenuBGM", BGMContainer);
            ismusicPlaying = false;
        }catch{
            ismusicPlaying = true;}
    }

    public void ButtonPressed()
    {
        try{
            AkSoundEngine.PostEvent(ButtonTap, SfxContainer);
        }catch{}
    }

    public void ErrorPressed()
    {
        try{
            AkSoundEngine.PostEvent(ErrorTap, SfxContainer);
        }catch{}
    }

    public void PopupShow()
    {
        try{
            AkSoundEngine.PostEvent(PopUpTap, SfxContainer);
        }catch{}
    }

    /// <summary>
    /// True picks the five-second lobby countdown event, false the regular one.
    /// </summary>
    public void Countdown(bool _5sec)	
    {
        try{
            if(!_5sec)
                AkSoundEngine.PostEvent(LobbyCountdown, UIContainer);
            else
                AkSoundEngine.PostEvent(LobbyCountdown5s, UIContainer);
        }catch{}
    }			

    public void PopupOpen()
    {
        try{
            AkSoundEngine.PostEvent(popupOpen, SfxContainer);
        }catch{}
    }			

    public void PopupClose()
    {
        try{
            AkSoundEngine.PostEvent(popupClose, SfxContainer);
        }catch{}
    }			

    public void Notification()
    {
        try{
            AkSoundEngine.PostEvent(notification, SfxContainer);
        }catch{}
    }

    public void ChangeClass()
    {
        try{
            AkSoundEngine.PostEvent("LobbyChooseClass", SfxContainer);
        }catch{}
    }

    public void PlayerEnter(){

        try{
            AkSoundEngine.PostEvent("PlayerEnter", SfxContainer);
        }catch{}
    }

    public void PlayerLeave()
    {
        try{
            AkSoundEngine.PostEvent("PlayerLeave", SfxContainer);
        }catch{}
    }

    public void JoinLobby()
    {
        try{
            AkSoundEngine.PostEvent("JoinLobby", SfxContainer);
        }catch{}
    }

    /// <summary>
    /// Plays the lobby audio chat.
    /// </summary>
    /// <param name="EventName">Event name.</param>
    public void PlayLobbyVoice(string EventName)
    {
        try{
            AkSoundEngine.PostEvent(EventName, VoiceContainer);
        }catch{}
    }

    /// <summary>
    /// Posted on BGMContainer and ended by StopLeaderboardEvent, which posts LeaderboardEventStop
    /// on the same object.
    /// </summary>
    public void PlayeLeaderboardEvent(string evt)
    {
        try{
            AkSoundEngine.PostEvent(evt, BGMContainer);
        }catch{}
    }

    public void StopLeaderboardEvent()
    {
        try{
            AkSoundEngine.PostEvent("LeaderboardEventStop", BGMContainer);
        }catch{}
    }

    /// <summary>
    /// On any frame where Space is pressed, the regular lobby countdown plays.
    /// </summary>
    void Update()
    {
        try{
            if(Input.GetKeyDown(KeyCode.Space))
                Countdown(false);
        }catch{}
    }

    public void GameSceneSound (){
        StartCoroutine(startSound());
    }

    IEnumerator startSound(){
        yield return new WaitForSeconds(0.2f);
    }

    public void BattleStart()
    {				
		AkSoundEngine.PostEvent(prefixEvent + battleBegun, gameObject);			
    }

    public void Taunt()
    {
		AkSoundEngine.PostEvent(prefixEvent + taunt, gameObject);
    }

    public string HudDeactivationName;

    public void HudDeactivationSFX()
    {
        AkSoundEngine.PostEvent(HudDeactivationName, gameObject);
    }

    public void Pain()
    {
		AkSoundEngine.PostEvent(prefixEvent + pain, gameObject);
    }


    public void AppearCount()
    {
        AkSoundEngine.PostEvent(SFX_CountdownAppear1, gameObject);
    }

    public void AppearCount2()
    {
        AkSoundEngine.PostEvent(SFX_CountdownAppear2, gameObject);
    }

    public void Count10To4()
    {
        AkSoundEngine.PostEvent(SFX_Count10to4, gameObject);
    }

    public void HudInit1()
    {
        AkSoundEngine.PostEvent(SFX_HudInit_1, gameObject);
    }

    public void HudInit2()
    {
        AkSoundEngine.PostEvent(SFX_HudInit_2, gameObject);
    }

    public void HudInit3()
    {
        AkSoundEngine.PostEvent(SFX_HudInit_3, gameObject);
    }

    public void Count3To1()
    {
        AkSoundEngine.PostEvent(SFX_Count3to1, gameObject);
    }

    /// <summary>
    /// Null or empty names are skipped, so a weapon with no sound assigned posts nothing.
    /// </summary>
    public void playShootSound(string shootClip){

		if(!string.IsNullOrEmpty(shootClip))
			AkSoundEngine.PostEvent(shootClip, gameObject);
	}

	public void playShootBurstSound(string shootClip){

		if(!string.IsNullOrEmpty(shootClip))
			AkSoundEngine.PostEvent(shootClip, gameObject);
	}

	/// <summary>
	/// Only the release event is posted, and only when it is non-empty.
	/// </summary>
	public void stopShootBurstSound(string shootClip, string releaseClip){		
		
		if(releaseClip != null){

			if(!string.IsNullOrEmpty(releaseClip))
				AkSoundEngine.PostEvent(releaseClip, gameObject);
		}		
	}

	IEnumerator stopShootBurstDelay(){
		yield return new WaitForSeconds(0.1f);
	}

	public void playReloadSound(string reload){

		AkSoundEngine.PostEvent(reload, gameObject);
	}
	
	/// <summary>
	/// Posts the same event as Pain.
	/// </summary>
	public void playHitSound(){

		AkSoundEngine.PostEvent(prefixEvent + pain, gameObject);
	}

	public void playSpawndSound(string spawnSound){

		AkSoundEngine.PostEvent(spawnSound, gameObject);
	}

	public void playDeathSound(){

		AkSoundEngine.PostEvent(prefixEvent + death, gameObject);
	}

	internal void PlayNearToDeath()
	{
		AkSoundEngine.PostEvent(prefixEvent + nearToDeath, gameObject);
	}

	/// <summary>
	/// Sets any named RTPC, including Volume, VolumeSFX and VolumeBGM used above.
	/// </summary>
	public void RtpcValueUpdate(string rtpcName, float x){
		AkSoundEngine.SetRTPCValue(rtpcName, x);
	}

	public void playWinSound(){

	}

	public void playDefeatSound(){

	}

	public void playUnstoppableSound(){
		
	}

	/// <summary>
	/// The release event is posted before the empty-clip event; each is skipped when null or empty.
	/// </summary>
	public void playEmptyClipSound(string release, string EmptyClip){

		if (!string.IsNullOrEmpty (release)) {
			AkSoundEngine.PostEvent(release, gameObject);
		}		

		if (!string.IsNullOrEmpty (EmptyClip)) {
			AkSoundEngine.PostEvent(EmptyClip, gameObject);
		}		
	}

	/// <summary>
	/// The stop name is built from the current prefix, so it only matches the start event if
	/// SetupPlayerClass has not changed the prefix in between.
	/// </summary>
	internal void StopNearToDeath()
	{		
		AkSoundEngine.PostEvent(prefixEvent + nearToDeathStop, gameObject);
	}

	IEnumerator NearToDeath(){

		while(true){
			float neartodeathval = GameManager.playerManager.MainPlayer.GetHealth() /40f;				
			float timeRange = (neartodeathval) * 3 +4;			
			AkSoundEngine.PostEvent( prefixEvent + nearToDeath, gameObject);
			yield return new WaitForSeconds(timeRange);}		
	}
		
	public void AimStart(string aimStartSFX)
	{
		AkSoundEngine.PostEvent(aimStartSFX, gameObject);
	}

	public void playSwitchSound(string switchSFX)
	{
		AkSoundEngine.PostEvent(switchSFX, gameObject);
	}

	public void AimEnd(string aimEndSFX)
	{
		AkSoundEngine.PostEvent(aimEndSFX, gameObject);
	}	

	/// <summary>
	/// The engine is suspended while the application is paused and woken when it resumes.
	/// </summary>
	void OnApplicationPause(bool paused) {
		if (paused)
			AkSoundEngine.Suspend();
		else
			AkSoundEngine.WakeupFromSuspend();
	}
}
