/*
 * Keeps the current run's distance and golden-tear count on screen and switches the menu,
 * tap-to-play, game-over, rewarded-ad, rune-reward and death-tutorial panels when other scripts
 * call it. Other scripts write distance, pointsThisGame, startGame and the record flags; Update
 * copies the first two into texts only while startGame is set. RestartAfterGameOver reads
 * recordBeated and recordMatched, so they must be set before it is called.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the run's score state and switches the menu, tap-to-play, game-over, rune reward and death
/// tutorial panels.
/// </summary>
public class UIManager : MonoBehaviour
{
    [Header("Score")]
    public float distance;
    public int highScore;
    public int pointsThisGame;
    public int gameOverNumber;
    public bool recordBeated;
    public bool recordMatched;
    public bool showRunesPanel;
    public bool startGame;

    [Header("Runes")]
    public GameObject[] uiRunes;

    [Header("Panels")]
    public GameObject menuPanel;
    public GameObject tapToPlayPanel;
    public GameObject gameOverPanel;
    public GameObject rewardedAdPanel;
    public GameObject runeRewardPanel;
    public GameObject deathTutorialPanel;

    [Header("Texts")]
    public Text distanceText;
    public Text goldenTearsText;
    public Text gameOverPointsText;
    public Text phraseText;
    public Text highScoreText;
    public Text recordText;
    public StringContainer phrases;

    void Update()
    {
        if (startGame)
        {
            // The cast truncates, so a distance of 12.9 shows as 12.
            distanceText.text = ((int)distance).ToString();
            goldenTearsText.text = pointsThisGame.ToString();
        }
    }

    public void StartGamePanel()
    {
        menuPanel.SetActive(false);
        tapToPlayPanel.SetActive(true);
    }

    public void DeactivatePanel()
    {
        tapToPlayPanel.SetActive(false);
    }

    public void GameOverStandard()
    {
        gameOverPanel.SetActive(true);
        gameOverPointsText.text = pointsThisGame.ToString();
        // Each game-over shows a newly drawn phrase from the phrases container.
        phraseText.text = phrases.GetRandomPhrase();
    }

    /// <summary>
    /// The game-over panel with the offer of a rewarded ad.
    /// </summary>
    public void GameOverScreen()
    {
        GameOverStandard();
        rewardedAdPanel.SetActive(true);
    }

    public void RuneMissionCompleted()
    {
        runeRewardPanel.SetActive(true);
        showRunesPanel = false;
        // The flag is saved through PlayerPrefs, so it outlasts the run and the launch.
        PlayerPrefs.SetInt("RuneRewardObtained", 1);
    }

    public void HideTutorialPanel()
    {
        // The death tutorial is hidden first, then the standard game-over panel is shown without
        // the rewarded-ad offer.
        deathTutorialPanel.SetActive(false);
        GameOverStandard();
    }

    /// <summary>
    /// Called after GameManager has compared the run with the stored best.
    /// </summary>
    public void RestartAfterGameOver()
    {
        gameOverPanel.SetActive(false);
        rewardedAdPanel.SetActive(false);
        runeRewardPanel.SetActive(false);
        menuPanel.SetActive(true);

        // Only a beaten record replaces highScore; a matched one leaves it as it is.
        if (recordBeated)
        {
            highScore = pointsThisGame;
        }

        highScoreText.text = highScore.ToString();
        // recordBeated wins over recordMatched, and with neither set the text is cleared.
        recordText.text = recordBeated ? "New record!" : recordMatched ? "Record matched!" : "";
    }
}
