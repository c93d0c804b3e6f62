/*
 * Drives a run from start to game over and links the player, terrain, camera and UI. Start signs
 * in to Google Play Games, keeps the screen awake, finds the camera, UI and tutorial by tag and
 * picks a random music track. StartGame resets and arms the scene, PlayerMovement lets the player
 * slide and starts obstacles, and RestartAfterGameOver saves the score and resets the terrain two
 * seconds later. Update fades the slide sound and reports distance achievements. Scores and
 * achievements are only sent while the local user is signed in.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;
using System.Collections;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class GameManager : MonoBehaviour
{
    [Header("Scripts")]
    public PlayerController playerController;
    public TerrainController terrainController;
    CameraControl cameraControl;
    UIManager uiManager;
    Tutorial tutorial;

    [Header("Sounds")]
    public AudioSource music;
    public AudioSource startButtonSFX;
    public AudioSource deathSFX;
    public AudioSource coinSFX;
    public AudioSource slideSound;
    public AudioClip[] musicTracks;

    /// <summary>
    /// StartGame clears both flags, and PlayerMovement sets justOneStart once the player begins
    /// sliding.
    /// </summary>
    public bool restartOnce = false;
    public bool justOneStart = false;
    /// <summary>
    /// Holds the distance from the previous frame, so Update can detect the frame in which a
    /// threshold is crossed.
    /// </summary>
    float lastDistance;
    
    private void Start()
    {
        //PlayGames start.
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();

        // enables debug logging.
        PlayGamesPlatform.DebugLogEnabled = true;
        
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.Activate();
        SignIn();
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        cameraControl = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraControl>();
        uiManager = GameObject.FindGameObjectWithTag("UI").GetComponent<UIManager>();
        tutorial = GameObject.FindGameObjectWithTag("Tutorial").GetComponent<Tutorial>();
        // Integer Random.Range excludes its upper bound, so any index of musicTracks can be
        // chosen.
        music.clip = musicTracks[UnityEngine.Random.Range(0, musicTracks.Length)];
    }

    void Update()
    {
        // While not sliding, the slide sound loses one volume unit per second, so from full volume
        // it is silent after about a second; sliding snaps it back to full.
        if(!playerController.isSlidingTime)
        {
            slideSound.volume -= Time.deltaTime;
        }
        else
        {
            slideSound.volume = 1;
        }

        
        // Fires in the frame the distance passes each threshold, however large the frame's step.
        if (lastDistance < 5000 && uiManager.distance >= 5000)
        {
            Achievement5000Steps();
        }
        else if (lastDistance < 10000 && uiManager.distance >= 10000)
        {
            Achievement10000Steps();
        }
        else if (lastDistance < 25000 && uiManager.distance >= 25000)
        {
            Achievement25000Steps();
        }
        lastDistance = uiManager.distance;
    }

    // For sign in callback.
    public void SignInCallback(bool success)  
    {  
        if (success) {  
            Debug.Log("Desert Legacy: signed in!");  
            Debug.Log("Signed in as " + Social.localUser.userName);
        }  
        else 
        {  
            Debug.Log("Desert Legacy: sign in failed...");  
        }  
    }

    private void SignIn() {  
        // Authenticate is only called when no one is signed in, and its result arrives in
        // SignInCallback.
        if (!PlayGamesPlatform.Instance.localUser.authenticated) 
        {  
            // Sign in Google Play Games  
            PlayGamesPlatform.Instance.Authenticate(SignInCallback, false);  
        } else 
        {  
            Debug.Log("Signed in as " + Social.localUser.userName);
        }  
    } 

    public void StartGame()
    {        
        cameraControl.moveCamera = true;
        cameraControl.cameraGameOver = false;
        cameraControl.cameraReturn = false;

        restartOnce = false;
        justOneStart = false;

        // ResetPlayer must run first: it moves the player to its start height of 7, which
        // terrainController.lastPosY then copies.
        playerController.ResetPlayer();
        terrainController.lastPosY = playerController.gameObject.transform.position.y;
        
        startButtonSFX.Play(); 
        // The coroutine is started by name, so this string must match the method name.
        StartCoroutine("IncreaseMusicVolume");
        uiManager.StartGamePanel();
        playerController.FirstPan();
    }

    private IEnumerator IncreaseMusicVolume()
    {
        // Volume starts at 0.1 and gains 0.05 every quarter second until it reaches at least 0.7,
        // which takes about a dozen steps, or roughly three seconds.
        music.volume = 0.1f;
        if (!music.isPlaying) { music.Play(); }

        while (music.volume < 0.7f)
        {
            music.volume += 0.05f;
            yield return new WaitForSeconds(0.25f);
        }

        yield return null;
    }

    public void PlayerMovement()
    {
        justOneStart = true;
        uiManager.startGame = true;
        // Setting isSlidingTime lets PlayerController.Update start steering and moving the player.
        playerController.isSlidingTime = true;

        // During the tutorial, no obstacles are created here.
        if(!tutorial.showingTutorial)
        {
            terrainController.stopObstacleCreation = false;
            terrainController.CreateObstacle();
        }
        
        cameraControl.cameraFollow = true;

        uiManager.DeactivatePanel();
    }
    
    public void RestartAfterGameOver()
    {
        SaveHighScore();
        cameraControl.cameraReturn = true;
        cameraControl.cameraGameOver = false;
        uiManager.RestartAfterGameOver();
        // Obstacles are destroyed and the terrain is reset two seconds after the camera is told to
        // return.
        Invoke("CallDestroyObstacles", 2f);
    }

    void CallDestroyObstacles()
    {
        terrainController.DestroyObstacles();
        terrainController.ResetTerrain();
    }

    public void GoldenTearSound()
    {
        coinSFX.Play();
    }

    private void SaveHighScore()
    {
        // The stored best defaults to 0, so any positive score beats it on first play. Afterwards,
        // at most one of recordBeated and recordMatched is true, and neither is when the score is
        // lower. Only a beaten record is saved and reported.
        uiManager.highScore = PlayerPrefs.GetInt("HighScore", 0);
        if (uiManager.pointsThisGame > uiManager.highScore)
        {
            uiManager.recordBeated = true;
            uiManager.recordMatched = false;
            PlayerPrefs.SetInt("HighScore", uiManager.pointsThisGame);
            if (Social.localUser.authenticated) 
            {
                PlayGamesPlatform.Instance.ReportScore(uiManager.pointsThisGame, "LEADERBOARD_HIGHSCORE_ID", success => {  
                    Debug.Log("Leaderboard update");
                });
            }
        }
        else if (uiManager.pointsThisGame == uiManager.highScore)
        {
            uiManager.recordMatched = true;
            uiManager.recordBeated = false;
        }
        else
        {
            uiManager.recordMatched = false;
            uiManager.recordBeated = false;
        }
    }
    
    private void Achievement5000Steps()
    {
        if (Social.localUser.authenticated)
        {
            PlayGamesPlatform.Instance.ReportProgress("ACHIEVEMENT_5000_STEPS_ID", 100.0f, success => {  
                Debug.Log("Achievement");  
            });
        }
    }
    private void Achievement10000Steps()
    {
        if (Social.localUser.authenticated) 
        {  
            PlayGamesPlatform.Instance.ReportProgress("ACHIEVEMENT_10000_STEPS_ID", 100.0f, success => {  
                Debug.Log("Achievement");  
            });
        }
    }
    private void Achievement25000Steps()
    {
        if (Social.localUser.authenticated) 
        {  
            PlayGamesPlatform.Instance.ReportProgress("ACHIEVEMENT_25000_STEPS_ID", 100.0f, success => {  
                Debug.Log("Achievement");  
            });
        }
    }
}
