/*
 * Steers and moves the sliding player from the horizontal pointer position and reacts to what it
 * touches. GameManager calls ResetPlayer and FirstPan when a run starts and sets isSlidingTime
 * when sliding begins. From then on, Update tilts the player toward the pointer, pushes it along
 * its tilt and updates the turning animation, until death or the camera's game-over state stops
 * it. Each reset rebuilds the skin from the saved choice and re-reads its animator and particle
 * systems. Obstacle triggers end the run once, and coin triggers add a point.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    [Header("Scripts")]
    public GameManager gameManager;
    UIManager uiManager;
    CameraControl cameraControl;
    ParticleController trailController;
    AdController adController;
    Tutorial tutorial;

    /// <summary>
    /// Downward trail speed, copied to the trail controller every sliding frame; FirstPan sets it
    /// to 0.2 and death sets it to 0.
    /// </summary>
    [HideInInspector] public float speed;
    public GameObject[] skinsPrefabs;
    
    Rigidbody rb;  
    public bool isSlidingTime;

    [Header("Camera")]
    Camera cam;
    public AnimationCurve jumpCurve;

    [Header("Forces & Speed")]
    public float maxInclination = 70f; 
    public float verticalExtraMoveMultiplier = 10f;
    public float force = 25f;
    public float maxSpeed = 6f;      
    public float rotationSpeed = 200f;
    public float curveBackSpeed = 3f;
    Vector3 initialPosition = new Vector3(0f, 7f, 0f);

    [Header("Sounds")]
    AudioSource sound;
    
    [Header("ParticleEffects")]
    public ParticleSystem playerAfterCoinParticles;
    public ParticleSystem rightSandParticles;
    ParticleSystem rightBurstParticles;
    public ParticleSystem leftSandParticles;
    ParticleSystem leftBurstParticles;
    public ParticleSystem dieParticles;
    float lastMouseX;
    public bool bigCurvesAllowed;

    //others
    public bool isDead;
    Animator playerAnim;
    /// <summary>
    /// lastTurningAnimNum keeps the value last sent to the animator, so UpdateTurningAnim only
    /// calls SetInteger when turningAnimNum changes among -1, 0 and 1.
    /// </summary>
    int lastTurningAnimNum = 0;
    int turningAnimNum = 0;

    void Start () 
    {   
        rb = GetComponent<Rigidbody>();
        cam = Camera.main;
        cameraControl = cam.GetComponent<CameraControl>();
        trailController = GetComponent<ParticleController>();
        trailController.velocity.y = 0;

        sound = GetComponent<AudioSource>();
        uiManager = GameObject.FindGameObjectWithTag("UI").GetComponent<UIManager>();
        adController = GameObject.FindGameObjectWithTag("Ads").GetComponent<AdController>();
        tutorial = GameObject.FindGameObjectWithTag("Tutorial").GetComponent<Tutorial>();
    }

    void GetPlayerComponents()
    {
        SetPlayerSkin();

        rightBurstParticles = rightSandParticles.transform.GetChild(0).GetComponent<ParticleSystem>();
        leftBurstParticles = leftSandParticles.transform.GetChild(0).GetComponent<ParticleSystem>();
        // GetChild(0) already returns the new skin here, because SetPlayerSkin moved it to the
        // first sibling slot.
        playerAnim = transform.GetChild(0).GetChild(0).GetComponent<Animator>();
    }

    void SetPlayerSkin()
    {
        // Destroy takes effect at the end of the frame, so the old skin stays a child for now;
        // SetAsFirstSibling below puts the new skin ahead of it at index 0.
        Destroy(transform.GetChild(0).gameObject);

        // With no saved choice, skin index 12 is used.
        GameObject player = Instantiate(skinsPrefabs[PlayerPrefs.GetInt("ActualSkin", 12)], Vector3.zero, Quaternion.identity);
        player.transform.SetParent(transform);
        player.transform.localScale = Vector3.one;
        player.transform.localPosition = Vector3.zero;
        player.transform.SetAsFirstSibling();
    }

    void Update()
    {
        if(isSlidingTime && !cameraControl.cameraGameOver)
        {
            Sliding();
            Movement();
            UpdateTurningAnim();
        }
    }

    void UpdateTurningAnim()
    {
        if(turningAnimNum != lastTurningAnimNum)
        {
            lastTurningAnimNum = turningAnimNum;
            playerAnim.SetInteger("Turning", turningAnimNum);
        }
    }

    public void FirstPan()
    {
        // Only acts before sliding starts; three seconds later the slalom sound fades in and big
        // curves are allowed.
        if(!isSlidingTime)
        {
            speed = 0.2f;
            trailController.velocity.y = -0.05f;
            StartCoroutine("IncreaseSlalomVolume");
        }
    }
    
    private System.Collections.IEnumerator IncreaseSlalomVolume()
    {
        yield return new WaitForSeconds(3f);
        bigCurvesAllowed = true;
        sound.volume = 0.1f;
        sound.Play();

        // Volume rises from 0.1 in steps of 0.05 every quarter second and reaches full after about
        // 18 steps, roughly four and a half seconds.
        while (sound.volume < 1f)
        {
            sound.volume += 0.05f;
            yield return new WaitForSeconds(0.25f);
        }

        yield return null;
    }

    void Movement()
    {
        // This is the player's local down axis after its z tilt. A 30 degree tilt gives about
        // (0.5, -0.87, 0), and the y part times 10 becomes -8.7.
        Vector3 inclinationForwardVector = transform.rotation * Vector3.down;
        inclinationForwardVector.y *= verticalExtraMoveMultiplier;

        // When the tilt points against the current horizontal velocity, the sideways push is
        // multiplied by curveBackSpeed (3 by default). Reversing direction therefore pushes harder
        // than leaning further the way the player already moves.
        float sideMultiplyer = Mathf.Sign(inclinationForwardVector.x) == Mathf.Sign(rb.velocity.x) ? 1 : curveBackSpeed;

        rb.AddForce((force*Time.deltaTime) * new Vector3(inclinationForwardVector.x*sideMultiplyer,
                                   inclinationForwardVector.y,
                                   inclinationForwardVector.z), ForceMode.Impulse);

        // Horizontal speed is capped at maxSpeed. Vertical speed stays between -maxSpeed times the
        // multiplier (-60 with defaults) and 0, so the player never rises. Z is zeroed to keep
        // motion in the x-y plane.
        rb.velocity = new Vector3 (Mathf.Clamp (rb.velocity.x, -maxSpeed, maxSpeed),
                                   Mathf.Clamp(rb.velocity.y, -maxSpeed * verticalExtraMoveMultiplier, 0),
                                   0);
    }

    void Sliding()
    {
        SpriteInclination();
        trailController.velocity.y = speed;
    }

    public void ResetPlayer()
    {
        rb.angularVelocity = Vector3.zero;
        rb.velocity = Vector3.zero;
        transform.position  = initialPosition;
        transform.rotation = Quaternion.identity;
        trailController.velocity.y = 0f;

        // ResetParticles also re-creates the skin, so a skin chosen since the last run appears
        // now.
        ResetParticles();
        isDead = false;
        uiManager.pointsThisGame = 0;
    }

    void ResetParticles()
    {
        GetPlayerComponents();
        dieParticles.gameObject.SetActive(false);
        leftSandParticles.Stop();
        rightSandParticles.Stop();
        leftBurstParticles.Stop();
        rightBurstParticles.Stop();
        bigCurvesAllowed = false;
    }

    void SpriteInclination()
    {
        // Maps pointer x to -1..1 from the screen centre. On a 1080-pixel-wide screen, x = 810
        // gives (810 - 540) / 540 = 0.5, a target tilt of 35 degrees with maxInclination 70.
        float mouseInput = (Input.mousePosition.x - (Screen.width/2)) / (Screen.width/2);
        mouseInput = Mathf.Clamp(mouseInput, -1.0f, 1.0f);
        float mouseInputSpeed = rotationSpeed * Time.deltaTime;
        float rotationAngle = 0;

        if(!tutorial.showingTutorial)
        {
            // A swipe past 90 percent toward an edge, while falling faster than 2 and moving
            // horizontally the other way, aims for a target tilt of 225 to 250 degrees at a fixed
            // 200 degrees per second.
            if(Mathf.Abs(mouseInput) > 0.9f && rb.velocity.y < -2.0f && Mathf.Sign(rb.velocity.x) != Mathf.Sign(mouseInput))
            {
                mouseInputSpeed = 200f * Time.deltaTime;
                rotationAngle = mouseInput * 250.0f;
            }
            else
            {
                rotationAngle = mouseInput * maxInclination;
            }
            
            // eulerAngles.z runs from 0 to 360; this maps it to -180..180, so a tilt of 350
            // compares as -10.
            float playerZRotation = transform.rotation.eulerAngles.z < 180 ? transform.rotation.eulerAngles.z : transform.rotation.eulerAngles.z - 360;

            // The tilt steps toward the target by this frame's turn amount only when it is more
            // than 5 degrees away; within 5 degrees it is left as is.
            if(rotationAngle >= playerZRotation + 5f)
            {
                transform.rotation = Quaternion.Euler(new Vector3 (0f, 0f, playerZRotation + mouseInputSpeed));
            }
            else if(rotationAngle < playerZRotation - 5f)
            {
                transform.rotation = Quaternion.Euler(new Vector3 (0f, 0f, playerZRotation - mouseInputSpeed));
            }

            CheckBigCurve();
        }
    }

    private void CheckBigCurve()
    {
        if(bigCurvesAllowed)
        {
            // A pointer move of more than a tenth of the screen width since the last check counts
            // as a big curve. Moving left sets turning to -1 and plays the right-side sand; moving
            // right does the opposite.
            if(Mathf.Abs(lastMouseX - Input.mousePosition.x) > Screen.width * 0.1f)
            {
                if(Input.mousePosition.x < lastMouseX) 
                {
                    turningAnimNum = -1;
                    rightSandParticles.Play();
                    rightBurstParticles.Play();
                    StartCoroutine("StopSideParticles", rightSandParticles);
                }
                else
                {
                    turningAnimNum = 1;
                    leftSandParticles.Play();
                    leftBurstParticles.Play();
                    StartCoroutine("StopSideParticles", leftSandParticles);
                }
            }

            lastMouseX = Input.mousePosition.x;
        }
    }

    /// <summary>
    /// After one second, clears the turning animation and stops the sand particles passed in; the
    /// burst particles are left alone.
    /// </summary>
    private System.Collections.IEnumerator StopSideParticles(ParticleSystem ps)
    {
        yield return new WaitForSeconds(1f);
        turningAnimNum = 0;
        ps.Stop();
        yield return null;
    }

    float Round(float rawFloat, float roundQuality)
    {
        // Floors to a multiple of roundQuality: Round(7.3, 0.5) gives 7.0.
        return (Mathf.Floor (rawFloat / roundQuality) * roundQuality);
    }

    void OnTriggerEnter(Collider other)
    {
        if(other.tag == "Obstacle" || other.tag == "BreakableObstacle")
        {
            // isDead makes the death handling run only once per run, even if several obstacle
            // colliders are touched; ResetPlayer clears it.
            if(!isDead)
            {   
                gameManager.deathSFX.Play();
                isDead = true;

                dieParticles.gameObject.SetActive(true);
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("GoldenTears", uiManager.pointsThisGame);
                
                uiManager.gameOverNumber ++;

                // Branch order sets priority: a completed rune mission takes this game over first,
                // then an unfinished tutorial, and only then the ad cycle.
                if(uiManager.showRunesPanel && tutorial.secondTutorialShown)
                {
                    uiManager.RuneMissionCompleted();
                }
                else if(!tutorial.secondTutorialShown) // If the player have not finished death tutorial will go to this.
                {
                    tutorial.ShowTutorialPanel();
                }
                else if(uiManager.gameOverNumber % 2 == 1) // If gameOverNumber is odd, no rewarded ad
                {
                    // The counter cycles 1 (standard), 2 (rewarded offer if 1-50 points), 3
                    // (interstitial after 1.4 s), then resets to 0. Skipped deaths can carry it
                    // past 3; the next odd count then shows the interstitial.
                    if (uiManager.gameOverNumber >= 3)  // Interstitial
                    {
                        Invoke("PlayInter", 1.4f);
                        uiManager.GameOverStandard();
                        adController.ReloadRewarded();
                        uiManager.gameOverNumber = 0;
                    }
                    else // No inter
                    {
                        uiManager.GameOverStandard();
                        adController.ReloadRewarded();
                        adController.ReloadInter();
                    }
                }
                else if(uiManager.gameOverNumber % 2 == 0) // If gameOverNumber is even, offer Rewarded Ad when points are between 1 and 50
                {
                    // Rewarded
                    if(uiManager.pointsThisGame >= 1 && uiManager.pointsThisGame <= 50)
                    {
                        // The rewarded offer only appears for 1 to 50 points; 0, or more than 50,
                        // gets the standard screen.
                        uiManager.GameOverScreen(); 
                    }
                    else
                    {
                        uiManager.GameOverStandard();
                    }

                    adController.ReloadInter();
                }

                cameraControl.cameraFollow = false;
                uiManager.startGame = false;
                isSlidingTime = false;
                cameraControl.CameraDieShake();
                speed = 0f;
            }
        }

        // Coins only count while alive, and the coin is destroyed so it is counted once.
        if(other.tag == "Coin" && !isDead)
        {
            playerAfterCoinParticles.Play();
            gameManager.GoldenTearSound();
            uiManager.pointsThisGame++;
            Destroy(other.gameObject);
        }
    }

    public void PlayInter()
    {
        adController.PlayIntersticial();
    }
}
