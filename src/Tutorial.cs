/*
 * Runs a first-play tutorial that pauses the player's slide at three depths to show messages and
 * resumes it on each tap. The last tap saves completion, turns on obstacle creation and reports an
 * achievement. Completion flags persist in PlayerPrefs, and when the first is already set, Start
 * only destroys the tutorial's object groups. It also offers calls to open a second tutorial
 * panel, which lowers the rune spawn chance, and to hide it through UIManager.
 */
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;

//Controlador do tutorial

public class Tutorial : MonoBehaviour
{
    #region variaveis

    //Player deve ter que passar por varias partes do tutorial enquanto faz coleta de coisas
    //Ex: Correr por baixo de obstaculos e coletar runas para ca
    private GameObject player;
    private PlayerController playerController;
    private TerrainController terrainController;
    private UIManager uiManager;
    public RuneController runeController;

    [SerializeField] private bool tutorialShown;
    public bool secondTutorialShown;
    public bool showingTutorial;
    #region MessageBoxes

    public Text textMessage1;
    private bool step1;

    public Text textMessage2;
    private bool step2;

    public Text textMessage3;
    private bool step3;

    #endregion 

    #region Objectos

    //Variavel com os objetos do grupos que vão ser controlados pelo tutorial
    public GameObject firstGroup;
    public GameObject secondGroup;

    //Var para salvar numa var local
    public GameObject panelTutorial;
    public GameObject panelSecondTutorial;
    #endregion
    #endregion variaveis

    //Testa a var salva no aparelho, caso seja falso o tutorial vai inicializar se tudo
    private void Start()
    {
        // Missing keys default to 0, so a fresh install reads both flags as not shown.
        tutorialShown = PlayerPrefs.GetInt("tutorialShown", 0) == 1;
        secondTutorialShown = PlayerPrefs.GetInt("secondTutorialShown", 0) == 1;
        terrainController = GameObject.FindGameObjectWithTag("Terrain").GetComponent<TerrainController>();
        uiManager = GameObject.FindGameObjectWithTag("UI").GetComponent<UIManager>();

        player = GameObject.FindGameObjectWithTag("Player");
        playerController = player.GetComponent<PlayerController>();

        if (tutorialShown)
        {
            Destroy(firstGroup);
            Destroy(secondGroup);
        }

        else
        {
            panelTutorial.SetActive(true);
            showingTutorial = true;
            // Obstacle rows stay off and the rune chance is raised to 200 while the tutorial runs.
            terrainController.stopObstacleCreation = true;
            runeController.chanceToSpawnRuneIfPossible = 200;
        }
    }

    private void Update()
    {
        if (showingTutorial)
        {
            if (player.transform.position.y < -4f && !step1)
            {
                playerController.isSlidingTime = false;
                textMessage1.gameObject.SetActive(true);
                step1 = true;
            }
        }

        // This tap check follows the trigger above in the same frame, so a press on the very frame
        // the slide stops dismisses the message at once.
        if (showingTutorial && Input.GetMouseButtonDown(0))
        {
            if (player.transform.position.y > -10 && step1 && !step2)
            {
                textMessage1.gameObject.SetActive(false);
                playerController.isSlidingTime = true;
            }
        }
        if (showingTutorial)
        {
            if (player.transform.position.y < -40f && !step2)
            {
                playerController.isSlidingTime = false;
                textMessage2.gameObject.SetActive(true);
                step2 = true;
            }
        }
        if (showingTutorial && Input.GetMouseButtonDown(0))
        {
            if ((player.transform.position.y < -40f) && step2 && !step3)
            {
                textMessage2.gameObject.SetActive(false);
                playerController.isSlidingTime = true;
            }
        }
        if (showingTutorial)
        {
            // Unlike the first two triggers this one has no step guard, so while the tutorial
            // shows it pauses the slide and shows the message every frame below -65 until the
            // final tap ends the tutorial.
            if (player.transform.position.y < -65f)
            {
                playerController.isSlidingTime = false;
                textMessage3.gameObject.SetActive(true);
                step3 = true;
            }
        }
        if (showingTutorial && Input.GetMouseButtonDown(0))
        {
            if (player.transform.position.y < -65f && step3)
            {
                textMessage3.gameObject.SetActive(false);
                playerController.isSlidingTime = true;
                terrainController.stopObstacleCreation = false;
                // Saving the flag makes Start skip the tutorial on later launches.
                PlayerPrefs.SetInt("tutorialShown", 1);
                tutorialShown = true;
                showingTutorial = false;
                Destroy(firstGroup);
                Destroy(secondGroup);
                panelTutorial.SetActive(false);
                Achievement();
            }
        }
    }

    public void ShowTutorialPanel()
    {
        panelSecondTutorial.SetActive(true);
        // The second panel is recorded as shown as soon as it opens, not when it is closed.
        PlayerPrefs.SetInt("secondTutorialShown",1);
        secondTutorialShown = true;
        runeController.chanceToSpawnRuneIfPossible = 50;

    }
    public void HideTutorialPanel()
    {
        uiManager.HideTutorialPanel();
    }

    private void Achievement()
    {
        // Reports only when a Play Games user is signed in; the callback logs the same message
        // whether or not reporting succeeded.
        if (Social.localUser.authenticated)
        {
            PlayGamesPlatform.Instance.ReportProgress("ACHIEVEMENT_ID_PLACEHOLDER", 100, (bool success) =>
            {
                Debug.Log("Achievement");
            });
        }
    }
}
