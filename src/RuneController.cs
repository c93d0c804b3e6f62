/*
 * Runs a daily mission of four runes, kept in PlayerPrefs. Start loads the day's progress, or
 * clears it on a new day from 5:00 on, then shows the collected runes in the UI.
 * SetRuneInObstacleGroup may place the next missing rune into a given obstacle group, one rune at
 * a time. When a rune is touched, NewRuneCollected marks it, stamps the mission day and reports
 * achievements; collecting the fourth rune sets uiManager.showRunesPanel once per mission.
 */
using UnityEngine;
using UnityEngine.UI;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class RuneController : MonoBehaviour
{
    [SerializeField] GameObject runePrefab;
    [SerializeField] Sprite[] runeSprites;
    [Range(0, 100)] [SerializeField] public float chanceToSpawnRuneIfPossible = 50.0f;
    public int[] obtainedRunes;
    /// <summary>
    /// True while a placed rune has not been collected, which stops a second one from being placed.
    /// </summary>
    [HideInInspector] public bool isAnyRuneInGame;

    int todaysMissionAlreadyCompleted;

    UIManager uiManager;

    public AudioSource runeSound;

    void Start()
    {
        uiManager = GameObject.FindGameObjectWithTag("UI").GetComponent<UIManager>();
        RuneSet();
        CheckRunesForUI();
    }

    void RuneSet()
    {
        // There are four runes. Index i is stored under obtainedRune(i+1), so keys run from
        // obtainedRune1 to obtainedRune4, and 1 means collected.
        obtainedRunes = new int[4];

        int day = PlayerPrefs.GetInt("lastRuneDay", 0);
        int month = PlayerPrefs.GetInt("lastRuneMonth", 0);
        int todaysDay = System.DateTime.Now.Day;
        int todaysMonth = System.DateTime.Now.Month;
        int todaysHour = System.DateTime.Now.Hour;

        // A stamp from another day only resets progress from 5:00 on. For example, if the last
        // stamp is the 3rd, progress still loads at 3:00 on the 4th and is cleared at 5:00. The
        // stamp holds no year, so the same day and month a year later count as today.
        if(todaysDay != day || todaysMonth != month)
        {
            if(todaysHour > 4)
            {
                ResetRunes();
                return;
            }
        }
        
        LoadRunes();

    }

    void CheckRunesForUI()
    {
        // Only turns icons on, leaving icons for uncollected runes as they are; uiRunes needs at
        // least four entries.
        for (int i = 0; i < obtainedRunes.Length; i++)
        {
            if(obtainedRunes[i] == 1)
            {
                uiManager.uiRunes[i].SetActive(true);
            }
        }
    }

    void ResetRunes()
    {
        PlayerPrefs.SetInt("todaysMissionAlreadyCompleted", 0);

        for (int i = 0; i < obtainedRunes.Length; i++)
        {
            PlayerPrefs.SetInt("obtainedRune" + (i + 1), 0);
            obtainedRunes[i] = 0;
        }

        CheckRunesForUI();

        uiManager.showRunesPanel = false;

        PlayerPrefs.SetInt("RuneRewardObtained", 0);
    }

    void LoadRunes()
    {
        for (int i = 0; i < obtainedRunes.Length; i++)
        {
            obtainedRunes[i] = PlayerPrefs.GetInt("obtainedRune" + (i + 1), 0);
        }
    }

    public bool SetRuneInObstacleGroup(Transform obstacleGroup)
    {
        // Returns true only when a rune is placed, and no roll is made while one is already in
        // play.
        if(!isAnyRuneInGame && ChanceToSpawnARune()) 
        {    
            // Only descendants are searched; the group's own name is not checked.
            Transform runeSlot = obstacleGroup.RecursiveFindChild("RuneSlot");

            if(runeSlot != null)
            {
                InstantiateRune(runeSlot);
                isAnyRuneInGame = true;
                return true;
            }
            else
            {
                return false;
            }
        }     

        return false;
    }

    bool ChanceToSpawnARune()
    {
        // Gives an int from 1 to 99. With 50, values 1-50 pass, 50 of 99. A higher setting means
        // more spawns: 0 never passes, 100 and above always do.
        int randomNumber = Random.Range(1, 100);

        if(randomNumber <= chanceToSpawnRuneIfPossible)
        {
            return true;
        }

        return false;
    }

    void InstantiateRune(Transform runeSlot)
    {
        // Places the first uncollected rune, the same one NewRuneCollected later marks, so runes
        // come in index order.
        for (int i = 0; i < obtainedRunes.Length; i++)
        {
            if(obtainedRunes[i] == 0)
            {
                GameObject rune = Instantiate(runePrefab, runeSlot.position, Quaternion.identity);
                // Parented to the slot's parent, so the rune moves with the obstacle group.
                rune.transform.SetParent(runeSlot.parent);

                rune.GetComponent<SpriteRenderer>().sprite = runeSprites[i];
                // Named by its zero-padded index, for example Runa_02 for the third rune.
                rune.name = "Runa_" + i.ToString("D2");
                Debug.Log("The rune number " + i + " has been spawned.");
                break;
            }
        }
    }

    public void NewRuneCollected()
    {
        for (int i = 0; i < obtainedRunes.Length; i++)
        {
            if(obtainedRunes[i] == 0)
            {
                // The first-rune achievement is reported on every collection.
                AchievementFirstRune();
                runeSound.Play();
                obtainedRunes[i] = 1;
                
                uiManager.uiRunes[i].SetActive(true);
                PlayerPrefs.SetInt("obtainedRune" + (i + 1), 1);

                if(CheckForAllRunes())
                {
                    AchievementAllRunes();
                }

                // Clearing the flag lets SetRuneInObstacleGroup place the next rune.
                isAnyRuneInGame = false;

                // Stamping the mission's day makes a same-day relaunch load progress instead of
                // resetting it. A day begins at 5:00, so earlier hours stamp the day before.
                System.DateTime missionDay = System.DateTime.Now.AddHours(-5);
                PlayerPrefs.SetInt("lastRuneDay", missionDay.Day);
                PlayerPrefs.SetInt("lastRuneMonth", missionDay.Month);

                break;
            }
        }
    }

    public bool CheckForAllRunes()
    {
        bool allRunes = true;

        for (int i = 0; i < obtainedRunes.Length; i++)
        {
            if(obtainedRunes[i] == 0)
            {
                allRunes = false;
                break;
            }
        }

        // Once every rune is held, the stored flag makes this true only the first time in a
        // mission, and ResetRunes clears it. showRunesPanel makes PlayerController's next death
        // call RuneMissionCompleted.
        if(allRunes)
        {
            todaysMissionAlreadyCompleted = PlayerPrefs.GetInt("todaysMissionAlreadyCompleted", 0);

            if(todaysMissionAlreadyCompleted == 0)
            {
                PlayerPrefs.SetInt("todaysMissionAlreadyCompleted", 1);
                uiManager.showRunesPanel = true;
                return true;
            }
        }        

        return false;
    }
    
    public void AchievementFirstRune()
    {
        if (Social.localUser.authenticated)
        {
            PlayGamesPlatform.Instance.ReportProgress("ACHIEVEMENT_FIRST_RUNE_ID", 100.0f, success => {  
                Debug.Log("Achievement");  
            });
        }
    }
    public void AchievementAllRunes()
    {
        if (Social.localUser.authenticated)
        {
            PlayGamesPlatform.Instance.ReportProgress("ACHIEVEMENT_ALL_RUNES_ID", 100.0f, success => {  
                Debug.Log("Achievement");  
            });
        }
    }
}
