/*
 * Drives the main menu. It plays music unless the player arrives from another menu, shows the
 * stored record time and loads the game, instructions or credits scene. The "MenuTransition"
 * string in PlayerPrefs tells the next menu's Start that music kept with DontDestroyOnLoad is
 * already playing, so it doesn't start a second copy. Each Start resets that flag to "False".
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MainMenuScript : MonoBehaviour
{
    public string GameScreen;
    public string Instructions;
    public string Credits;

    GameObject lastselect;
    
    public Text recordTime;

    public AudioSource BGM;
    public AudioSource switchSound;


    // Unity Methods
    void Start(){
        if(!PlayerPrefs.GetString("MenuTransition").Equals("True"))
            BGM.Play();
        PlayerPrefs.SetString("MenuTransition", "False");

        // Formats the record the same way as GameManager.UpdateTimerUI; with no stored record all
        // three keys read 0, giving "0:00.00".
        string millisecondString = PlayerPrefs.GetInt("recordMillisecond").ToString();
        if (PlayerPrefs.GetInt("recordMillisecond") < 10) {
            millisecondString = "0" + millisecondString;
        }
        else if (PlayerPrefs.GetInt("recordMillisecond") == 0)
            millisecondString = "00";

        string secondString = PlayerPrefs.GetInt("recordSecond").ToString();
        if (PlayerPrefs.GetInt("recordSecond") < 10) {
            secondString = "0" + secondString;
        }
        else if (PlayerPrefs.GetInt("recordSecond") == 0)
            secondString = "00";

        recordTime.text = "RECORD TIME:   " + PlayerPrefs.GetInt("recordMinute") + ":" + secondString + "." + millisecondString;


        // With the cursor locked, the buttons are driven through the EventSystem selection that
        // Update keeps alive.
        Cursor.lockState = CursorLockMode.Locked;

    }


    public void OnHighlight() {
        // Skips the highlight sound on a left-click frame, since the clicked button's handler
        // plays switchSound itself.
        if (!Input.GetMouseButtonDown(0))
            switchSound.Play();
    }

    public void StartGame () {
        switchSound.Play();
        SceneManager.LoadScene(GameScreen);
    }

    public void CheckInstructions(){
        switchSound.Play();
        PlayerPrefs.SetString("MenuTransition", "True");
        SceneManager.LoadScene(Instructions);
        // LoadScene finishes on a later frame, so marking the sources here still carries them into
        // the new scene, where the flag set above stops that scene from starting its own music.
        DontDestroyOnLoad(BGM);
        DontDestroyOnLoad(switchSound);
    }

    public void CheckCredits(){
        switchSound.Play();
        PlayerPrefs.SetString("MenuTransition", "True");
        SceneManager.LoadScene(Credits);
        DontDestroyOnLoad(BGM);
        DontDestroyOnLoad(switchSound);
    }

    public void QuitGame(){
        switchSound.Play();
        Application.Quit();
    }

    public void Update () {
		// need this to prevent the system from deselecting buttons when clicking on the button and then moving the mouse somewhere else
		// if nothing is selected, set the object to the last thing selected
		if (EventSystem.current.currentSelectedGameObject == null) {
			// Restores the last selected button so keyboard or joystick navigation always has a
			// starting point.
			EventSystem.current.SetSelectedGameObject (lastselect);
		}
		// otherwise, keep track of the last thing selected
		else {
			lastselect = EventSystem.current.currentSelectedGameObject;
		}
	}
}
