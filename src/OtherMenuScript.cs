/*
 * Runs the instructions or credits screen. It plays its own music unless music was carried over
 * from the main menu. Space or joystick button 0 returns to MainScene, keeping the music through
 * the same "MenuTransition" flag and DontDestroyOnLoad handoff that MainMenuScript uses.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class OtherMenuScript : MonoBehaviour
{
    public string MainScene;

    public AudioSource BGM;
    public AudioSource switchSound;

    
    // Unity Methods
    void Start(){
        if(!PlayerPrefs.GetString("MenuTransition").Equals("True"))
            BGM.Play();
        PlayerPrefs.SetString("MenuTransition", "False");
    }
    
    void Update(){
        if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.JoystickButton0)){
            switchSound.Play();
            PlayerPrefs.SetString("MenuTransition", "True");
            SceneManager.LoadScene(MainScene);
            DontDestroyOnLoad(BGM);
            DontDestroyOnLoad(switchSound);
        }
    }

}
