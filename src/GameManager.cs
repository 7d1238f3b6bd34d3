/*
 * Runs one round of play. It stops every audio source, starts the normal music and, each frame
 * while the player is alive, shows the elapsed time, the player's air and the music track that
 * matches the air. When PlayerController reports drowning, GameOver freezes the timer and starts a
 * three-second delay. ShowResults then compares the survival time with the best time stored in
 * PlayerPrefs and saves it if the new one is longer. recordcolorCountdown serves first as that
 * delay and then as the half-second blink period of the new-record label; on the results screen
 * Space or joystick button 0 loads titleScene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    public GameObject Sonic;
    public GameObject water;

    private float time;

    public GameObject Results;
    public Text yourTimeText;
    public Text recordTimeMessage;
    public Text recordTimeText;
    public Text newRecord;

    public Text timeText;
    private int millisecondCount;
    private int secondCount;
    private int minuteCount;

    /// <summary>
    /// Cleared only by GameOver; once false, the time fields stop changing, so ShowResults reads
    /// the final time.
    /// </summary>
    private bool stillPlaying;

    public GameObject airText;

    public AudioSource normalBGM;
    public AudioSource drowningBGM;
    public AudioSource resultsBGM;

    public bool resultsShown;
    public bool record;

    public float recordcolorCountdown;

    public bool recordRed;

    public string titleScene;

    // Start is called before the first frame update
    void Start()
    {
        Results.SetActive(false);
        // FindObjectsOfType searches all loaded scenes, so this also silences sources kept alive
        // across scene loads before the round's music starts.
        foreach (AudioSource sound in FindObjectsOfType(typeof(AudioSource)) as AudioSource[]) {
                sound.Stop();
            }
        stillPlaying = true;
        resultsShown = false;
        record = false;
        normalBGM.Play();
        airText.GetComponent<Renderer>().sortingLayerName = "Text";
    }

    // Update is called once per frame
    void Update()
    {
        if (stillPlaying) {
            // Example: at 75.678 s, millisecondCount is (int)7567.8 % 100 = 67 (hundredths),
            // secondCount is 75 % 60 = 15 and minuteCount is (int)75.678 / 60 = 1, shown as
            // 1:15.67.
            millisecondCount = (int) (Time.timeSinceLevelLoad*100) % 100;
            secondCount = (int) Time.timeSinceLevelLoad % 60;
            minuteCount = (int) Time.timeSinceLevelLoad/60;
            UpdateTimerUI(timeText, minuteCount, secondCount, millisecondCount);

            UpdateAirUI();
            UpdateBGM();
        }
        
        // This check comes after the timer update, so the drowning frame is still counted;
        // GameOver runs once because it clears stillPlaying.
        if (Sonic.GetComponent<PlayerController>().hasDrowned && stillPlaying) {
            GameOver();
        }

        if (!stillPlaying && !resultsShown) {
            // Counts down the 3 seconds set by GameOver before the results panel appears.
            recordcolorCountdown -= Time.deltaTime;
            if (recordcolorCountdown <= 0)
                ShowResults();
        }

        if (resultsShown) {
            // record stuff
            if (record) {
                recordcolorCountdown -= Time.deltaTime;
                // Alternates the label between red and yellow every 0.5 s; each switch refills the
                // countdown.
                if (recordcolorCountdown <= 0 && !recordRed) {
                    newRecord.color = Color.red;
                    recordRed = true;
                    recordcolorCountdown = 0.5f;
                }
                else if (recordcolorCountdown <= 0 && recordRed) {
                    newRecord.color = Color.yellow;
                    recordRed = false;
                    recordcolorCountdown = 0.5f;
                }
            }
            
            // allow the user to exit
            if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.JoystickButton0))
                MenuReturn();
        }
    }

    /// <summary>
    /// Pads seconds and hundredths to two digits but not minutes, so (2, 5, 7) becomes "2:05.07".
    /// </summary>
    public void UpdateTimerUI(Text thisText, int minute, int second, int millisecond) {
            string millisecondString = millisecond.ToString();
            if (millisecond < 10) {
                millisecondString = "0" + millisecondString;
            }
            else if (millisecond == 0)
                millisecondString = "00";

            string secondString = second.ToString();
            if (second < 10) {
                secondString = "0" + secondString;
            }
            else if (second == 0)
                secondString = "00";

            thisText.text = minute + ":" + secondString + "." + millisecondString;
    }

    public void UpdateAirUI() {
        airText.GetComponent<TextMesh>().text = ((int) Sonic.GetComponent<PlayerController>().air).ToString();
    }

    public void UpdateBGM() {
        // A track is switched only when the wanted one isn't already playing, so calling this each
        // frame doesn't restart it. Above 15 air the normal track plays, and from above 0 up to 15
        // the drowning track plays; at 0 neither branch runs and GameOver stops both.
        if (Sonic.GetComponent<PlayerController>().air > 15 && !normalBGM.isPlaying) {
            normalBGM.Play();
            drowningBGM.Stop();
        }
        else if (Sonic.GetComponent<PlayerController>().air <= 15 && Sonic.GetComponent<PlayerController>().air > 0 && !drowningBGM.isPlaying) {
            normalBGM.Stop();
            drowningBGM.Play();
        }
    }

    private void GameOver() {
        stillPlaying = false;
        airText.SetActive(false);
        normalBGM.Stop();
        drowningBGM.Stop();
        recordcolorCountdown = 3;
    }

    public void ShowResults() {
        resultsShown = true;
        Results.SetActive(true);
        resultsBGM.Play();
        Debug.Log(minuteCount);
        Debug.Log(secondCount);
        Debug.Log(millisecondCount);
        UpdateTimerUI(yourTimeText, minuteCount, secondCount, millisecondCount);

        // A longer survival counts as a record, compared by minutes, then seconds, then
        // hundredths; an equal time does not. Missing keys read as 0, so any first finished round
        // longer than 0:00.00 is a record.
        if (minuteCount > PlayerPrefs.GetInt("recordMinute"))
            record = true;
        else if (minuteCount == PlayerPrefs.GetInt("recordMinute") && secondCount > PlayerPrefs.GetInt("recordSecond"))
            record = true;
        else if (minuteCount == PlayerPrefs.GetInt("recordMinute") && secondCount == PlayerPrefs.GetInt("recordSecond") && millisecondCount > PlayerPrefs.GetInt("recordMillisecond"))
            record = true;

        if (record) {
            PlayerPrefs.SetInt("recordMinute", minuteCount);
            PlayerPrefs.SetInt("recordSecond", secondCount);
            PlayerPrefs.SetInt("recordMillisecond", millisecondCount);

            // With recordRed false, the first toggle in Update, 0.5 s later, turns the label red.
            recordTimeMessage.gameObject.SetActive(false);
            recordTimeText.gameObject.SetActive(false);
            recordRed = false;
            recordcolorCountdown = 0.5f;
        }
        else {
            // Without a record, the new-record label is hidden and the stored best time is shown
            // instead.
            newRecord.gameObject.SetActive(false);
            UpdateTimerUI(recordTimeText, PlayerPrefs.GetInt("recordMinute"), PlayerPrefs.GetInt("recordSecond"), PlayerPrefs.GetInt("recordMillisecond"));
        }
    }

    public void MenuReturn() {
        SceneManager.LoadScene(titleScene);
    }
}
