/*
 * Runs an end-of-wave results panel. Show stores the per-type kill counts and wave number, resets
 * the bonus total and starts ScoreSpawning. ScoreSpawning fades in one row for each drone type
 * with kills, then a row for the clips left in the first weapon. It then starts
 * finalScoreSpawning, which totals the bonus, shows it, adds it to the game score and reports to
 * the leaderboards. skipScoreSpawning stops the row sequence and jumps straight to the final step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SocialPlatforms;

public class WaveResult : MonoBehaviour
{
    public Text title;
    public Text clipsKillsTitle;
    public Text pointsTitle;

    public Image pointsBar;
    public Image clipsKillsBar;
   
    public Text points;
    public Text clipsKills;

    public Image droneImage;
    public Text scoreTitle;
    public Text scoreBonus;
    public Image scoreGlow;

    public GameObject okButton;
    public Text finalBonusScoreTitle;
    public Text finalBonusScore;
    public Image finalScoreGlow;
    public Image medal;

    
    Color partialColor;
    Color droneColor;
    public Sprite[] sprites;
    /// <summary>
    /// rewards[i] is the points per kill for drone type i. The entry at index dronesStreak.Length
    /// is the points per remaining clip, so this array and sprites need at least
    /// dronesStreak.Length + 1 entries. With a five-entry streak and these defaults, each clip is
    /// worth 5.
    /// </summary>
    public int[] rewards = { 10, 15, 25, 35, 55 , 5};
    public int[] dronesStreak;
    public int WaveNum = 1;
    /// <summary>
    /// Reset to zero in Show and filled in once by finalScoreSpawning. Running the final step twice
    /// for one Show would count the bonus twice.
    /// </summary>
    int bonusScoreCounter;
    public int residualClips;
    public GameObject skipButton;
    /// <summary>
    /// Kept so skipScoreSpawning can stop the running row sequence.
    /// </summary>
    Coroutine scoreSpawningRoutine;

    /// <summary>
    /// Asks the game manager to move to the next wave, then deactivates the panel until Show is
    /// called again.
    /// </summary>
    public void ContinueWave()
    {
        DroneGameManager.Instance.ContinueToNextWave();
        this.gameObject.SetActive(false);
    }

    private void Awake()
    {
        partialColor = points.color;
        droneColor = droneImage.color;
    }

    /// <summary>
    /// Each row takes about 4.5 s of waits (0.7 + 1 + 0.6 + 1.5 + 0.7), after an initial 0.5 s
    /// delay. The skip button only appears after that delay.
    /// </summary>
    IEnumerator ScoreSpawning()
    {        
        yield return new WaitForSeconds(0.5f);
        skipButton.SetActive(true);
        clipsKillsTitle.text = "Kills";
        for (var i = 0; i < dronesStreak.Length; i++)
        {
            // Drone types with zero kills get no row. With a streak of {2,0,1,0,0}, only types 0
            // and 2 are shown.
            if (dronesStreak[i] > 0)
            {                
                droneImage.sprite = sprites[i];
                points.text = rewards[i].ToString();
                // Concatenating with the empty string turns the int into text.
                clipsKills.text = string.Empty + dronesStreak[i];
                scoreBonus.text = string.Empty + rewards[i] * dronesStreak[i];


                SoundManager.Instance.PlaySfx("Score_bob", gameObject);
                // These fades run in parallel. The 0.7 s wait lets the 0.5 s fades finish before
                // the points column appears.
                DOTween.ToAlpha(() => clipsKills.color, x => clipsKills.color = x, 1, 0.5f);
                DOTween.ToAlpha(() => droneImage.color, x => droneImage.color = x, 1, 0.5f);
                DOTween.ToAlpha(() => clipsKillsTitle.color, x => clipsKillsTitle.color = x, 1, 0.5f);
                DOTween.ToAlpha(() => clipsKillsBar.color, x => clipsKillsBar.color = x, 1, 0.5f);
                yield return new WaitForSeconds(0.7f);

                SoundManager.Instance.PlaySfx("Score_bob", gameObject);
                DOTween.ToAlpha(() => points.color, x => points.color = x, 1, 0.5f);
                DOTween.ToAlpha(() => pointsTitle.color, x => pointsTitle.color = x, 1, 0.5f);
                DOTween.ToAlpha(() => pointsBar.color, x => pointsBar.color = x, 1, 0.5f);

                yield return new WaitForSeconds(1f);

                SoundManager.Instance.PlaySfx("Score_blip", gameObject);
                DOTween.ToAlpha(() => scoreGlow.color, x => scoreGlow.color = x, 1, 0.3f);
                DOTween.ToAlpha(() => scoreBonus.color, x => scoreBonus.color = x, 1, 0.5f);
                DOTween.ToAlpha(() => scoreTitle.color, x => scoreTitle.color = x, 1, 0.5f);

                yield return new WaitForSeconds(0.6f);
                DOTween.ToAlpha(() => scoreGlow.color, x => scoreGlow.color = x, 0, 0.5f);

                yield return new WaitForSeconds(1.5f);

                // Every row element fades back to transparent so the next row can reuse the same
                // widgets.
                DOTween.ToAlpha(() => scoreBonus.color, x => scoreBonus.color = x, 0, 0.5f);
                DOTween.ToAlpha(() => points.color, x => points.color = x, 0, 0.5f);
                DOTween.ToAlpha(() => droneImage.color, x => droneImage.color = x, 0, 0.5f);
                DOTween.ToAlpha(() => clipsKills.color, x => clipsKills.color = x, 0, 0.5f);
                DOTween.ToAlpha(() => scoreTitle.color, x => scoreTitle.color = x, 0, 0.5f);
                DOTween.ToAlpha(() => clipsKillsTitle.color, x => clipsKillsTitle.color = x, 0, 0.5f);
                DOTween.ToAlpha(() => clipsKillsBar.color, x => clipsKillsBar.color = x, 0, 0.5f);
                DOTween.ToAlpha(() => pointsTitle.color, x => pointsTitle.color = x, 0, 0.5f);                
                DOTween.ToAlpha(() => pointsBar.color, x => pointsBar.color = x, 0, 0.5f);

                yield return new WaitForSeconds(0.7f);
            }
        }

        // The clip row appears only when clips remain. The clip count is read from the first
        // weapon manager, not from residualClips.
        if (DroneGameManager.playerManager.mWeaponManager[0].NumberOfClips > 0)
        {
            clipsKillsTitle.text = "Clips";
            // The clip row uses the sprite and reward stored one past the last drone type.
            droneImage.sprite = sprites[dronesStreak.Length];
            points.text = rewards[dronesStreak.Length].ToString();
            clipsKills.text = string.Empty + DroneGameManager.playerManager.mWeaponManager[0].NumberOfClips;
            scoreBonus.text = string.Empty + rewards[dronesStreak.Length] * DroneGameManager.playerManager.mWeaponManager[0].NumberOfClips;

            SoundManager.Instance.PlaySfx("Score_bob", gameObject);
            DOTween.ToAlpha(() => clipsKills.color, x => clipsKills.color = x, 1, 0.5f);
            DOTween.ToAlpha(() => droneImage.color, x => droneImage.color = x, 1, 0.5f);
            DOTween.ToAlpha(() => clipsKillsTitle.color, x => clipsKillsTitle.color = x, 1, 0.5f);
            DOTween.ToAlpha(() => clipsKillsBar.color, x => clipsKillsBar.color = x, 1, 0.5f);
            yield return new WaitForSeconds(0.7f);

            SoundManager.Instance.PlaySfx("Score_bob", gameObject);
            DOTween.ToAlpha(() => points.color, x => points.color = x, 1, 0.5f);
            DOTween.ToAlpha(() => pointsTitle.color, x => pointsTitle.color = x, 1, 0.5f);
            DOTween.ToAlpha(() => pointsBar.color, x => pointsBar.color = x, 1, 0.5f);

            yield return new WaitForSeconds(1f);

            SoundManager.Instance.PlaySfx("Score_blip", gameObject);
            DOTween.ToAlpha(() => scoreGlow.color, x => scoreGlow.color = x, 1, 0.3f);
            DOTween.ToAlpha(() => scoreBonus.color, x => scoreBonus.color = x, 1, 0.5f);
            DOTween.ToAlpha(() => scoreTitle.color, x => scoreTitle.color = x, 1, 0.5f);

            yield return new WaitForSeconds(0.6f);
            DOTween.ToAlpha(() => scoreGlow.color, x => scoreGlow.color = x, 0, 0.5f);

            yield return new WaitForSeconds(1.5f);

            DOTween.ToAlpha(() => scoreBonus.color, x => scoreBonus.color = x, 0, 0.5f);
            DOTween.ToAlpha(() => points.color, x => points.color = x, 0, 0.5f);
            DOTween.ToAlpha(() => droneImage.color, x => droneImage.color = x, 0, 0.5f);
            DOTween.ToAlpha(() => clipsKills.color, x => clipsKills.color = x, 0, 0.5f);
            DOTween.ToAlpha(() => scoreTitle.color, x => scoreTitle.color = x, 0, 0.5f);
            DOTween.ToAlpha(() => clipsKillsTitle.color, x => clipsKillsTitle.color = x, 0, 0.5f);
            DOTween.ToAlpha(() => clipsKillsBar.color, x => clipsKillsBar.color = x, 0, 0.5f);
            DOTween.ToAlpha(() => pointsTitle.color, x => pointsTitle.color = x, 0, 0.5f);
            DOTween.ToAlpha(() => pointsBar.color, x => pointsBar.color = x, 0, 0.5f);

            yield return new WaitForSeconds(0.7f);
        }

        // This is the only place the normal path starts the final step. Stopping this coroutine
        // early keeps it from running a second time after a skip.
        StartCoroutine(finalScoreSpawning());
    }

    IEnumerator finalScoreSpawning()
    {
        // Hiding the skip button here means skipping is only possible while rows are animating.
        SoundManager.Instance.PlaySfx("Score_whoosh", gameObject);
        skipButton.SetActive(false);
        // Kills times reward, summed over the types. Example: streak {2,0,1,0,0} with 3 clips
        // gives 10*2 + 25*1 + 5*3 = 60.
        for (var a = 0; a < dronesStreak.Length; a++)
        {
            bonusScoreCounter += rewards[a] * dronesStreak[a];
        }
        // Added even when no clip row was shown; with zero clips this adds 0.
        bonusScoreCounter += rewards[dronesStreak.Length] * DroneGameManager.playerManager.mWeaponManager[0].NumberOfClips;

        yield return new WaitForSeconds(0.1f);

        SoundManager.Instance.PlaySfx("Score_blip", gameObject);
        finalBonusScore.text = string.Empty + bonusScoreCounter;
        

        DOTween.ToAlpha(() => medal.color, x => medal.color = x, 1, 0.5f);
        DOTween.ToAlpha(() => finalScoreGlow.color, x => finalScoreGlow.color = x, 1, 0.5f);
        DOTween.ToAlpha(() => finalBonusScore.color, x => finalBonusScore.color = x, 1, 0.5f);
        // The bonus goes into the game score only when the title fade finishes, 0.5 s after it
        // starts.
        DOTween.ToAlpha(() => finalBonusScoreTitle.color, x => finalBonusScoreTitle.color = x, 1, 0.5f).OnComplete(() =>
        {
            DroneGameManager.Instance.IncreaseScore(bonusScoreCounter);
        });

        // Any exception from the Social API is caught, so the coroutine still reaches the OK
        // button.
        try
        {
            if (Social.localUser.authenticated)
            {
                // Only runs when the local user is authenticated. The callbacks just log whether
                // each report succeeded.
                Social.ReportScore(DroneGameManager.Instance.currentScore, "HIGH_SCORES_LEADERBOARD_ID", (bool success) =>
                {
                    Debug.Log("HighScore " + success + " " + DroneGameManager.Instance.currentScore);
                });

                // The level leaderboard receives currentLevel plus one.
                Social.ReportScore(DroneGameManager.Instance.currentLevel + 1, "HIGHER_LEVELS_LEADERBOARD_ID", (bool success) =>
                {
                    Debug.Log("Level reached " + success + " " + (DroneGameManager.Instance.currentLevel + 1));
                });
            }
        }
        catch { }
        yield return new WaitForSeconds(0.6f);
        DOTween.ToAlpha(() => finalScoreGlow.color, x => finalScoreGlow.color = x, 0, 0.5f);

        // The OK button is enabled only once the final total is on screen. Show hides it again.
        okButton.SetActive(true);
    }

    /// <summary>
    /// Must be called to open the panel, since it sets every field the coroutines read.
    /// </summary>
    public void Show(int[] streak, int clips, int wave)
    {        
        SoundManager.Instance.PlaySfx("Score_whoosh", gameObject);
        bonusScoreCounter = 0;
        okButton.SetActive(false);
        WaveNum = wave;
        dronesStreak = streak;
        residualClips = clips;
        title.text = "WAVE " + WaveNum.ToString();        
        // The object is activated before the coroutine starts, because StartCoroutine needs an
        // active GameObject.
        this.gameObject.SetActive(true);
        scoreSpawningRoutine = StartCoroutine(ScoreSpawning());
    }

    public void skipScoreSpawning()
    {
        SoundManager.Instance.PlaySfx("Score_skip", gameObject);
        // Stopping the coroutine handle also stops its own call to finalScoreSpawning, so the
        // final step starts only once.
        StopCoroutine(scoreSpawningRoutine);
        // Kills every active DOTween tween without completing it, including tweens outside this
        // panel, so no half-finished fade keeps running.
        DOTween.KillAll(false);
        // Snaps the row widgets to transparent before the final total is shown.
        HideElements();
        //residuals disappearing by default
        StartCoroutine(finalScoreSpawning());
    }

    /// <summary>
    /// Tweens with duration 0 make elements transparent at once. The four titles and bars fade over
    /// 0.5 s instead.
    /// </summary>
    public void HideElements()
    {
        DOTween.ToAlpha(() => medal.color, x => medal.color = x, 0, 0);
        DOTween.ToAlpha(() => finalBonusScore.color, x => finalBonusScore.color = x, 0, 0);
        DOTween.ToAlpha(() => finalBonusScoreTitle.color, x => finalBonusScoreTitle.color = x, 0, 0);
        DOTween.ToAlpha(() => droneImage.color, x => droneImage.color = x, 0, 0);
        DOTween.ToAlpha(() => clipsKills.color, x => clipsKills.color = x, 0, 0);
        DOTween.ToAlpha(() => points.color, x => points.color = x, 0, 0);
        DOTween.ToAlpha(() => scoreGlow.color, x => scoreGlow.color = x, 0, 0);
        DOTween.ToAlpha(() => scoreBonus.color, x => scoreBonus.color = x, 0, 0);
        DOTween.ToAlpha(() => scoreTitle.color, x => scoreTitle.color = x, 0, 0);
        DOTween.ToAlpha(() => clipsKillsTitle.color, x => clipsKillsTitle.color = x, 0, 0.5f);
        DOTween.ToAlpha(() => clipsKillsBar.color, x => clipsKillsBar.color = x, 0, 0.5f);
        DOTween.ToAlpha(() => pointsTitle.color, x => pointsTitle.color = x, 0, 0.5f);
        DOTween.ToAlpha(() => pointsBar.color, x => pointsBar.color = x, 0, 0.5f);
    }

    void Update()
    {

    }
}
