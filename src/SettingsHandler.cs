/*
 * Keeps three mute toggles in step with PlayerPrefs and opens or closes the settings panel. Awake
 * loads each toggle from its stored key, where 1 means sound is on and so the toggle is unchecked.
 * Update writes the reverse back every frame. Opening and closing set the animator's "open" flag
 * and switch main's mode between Settings and Game.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SettingsHandler : MonoBehaviour
{

    private MainHandler main;
    private Animator animator;
    private GameObject muteMusic;
    private GameObject muteInGame;
    private GameObject muteUI;

    private GameObject savePopup;
    public bool overwriteSave;

    void Awake() {
        main = GameObject.Find("MainHandlerInstance").GetComponent<MainHandler>();
        animator = GetComponent<Animator>();
        muteMusic = transform.Find("MuteMusic").gameObject;
        muteInGame = transform.Find("MuteInGame").gameObject;
        muteUI = transform.Find("MuteUI").gameObject;

        // A missing key leaves the toggle at its scene default, which the first Update then
        // stores.
        if (PlayerPrefs.HasKey("ingamesound")) {
            if (PlayerPrefs.GetInt("ingamesound") == 1) {
                muteInGame.GetComponent<Toggle>().isOn = false;
            }else {
                muteInGame.GetComponent<Toggle>().isOn = true;
            }
        }

        if (PlayerPrefs.HasKey("uisound")) {
            if (PlayerPrefs.GetInt("uisound") == 1) {
                muteUI.GetComponent<Toggle>().isOn = false;
            }else {
                muteUI.GetComponent<Toggle>().isOn = true;
            }
        }

        if (PlayerPrefs.HasKey("music")) {
            if (PlayerPrefs.GetInt("music") == 1) {
                muteMusic.GetComponent<Toggle>().isOn = false;
            }else {
                muteMusic.GetComponent<Toggle>().isOn = true;
            }
        }
    }

    void Update()
    {
        // Saving every frame keeps PlayerPrefs matching the toggles with no save step; a checked
        // mute stores 0.
        if (muteInGame.GetComponent<Toggle>().isOn) {
            PlayerPrefs.SetInt("ingamesound",0);
        }else {
            PlayerPrefs.SetInt("ingamesound",1);
        }

        if (muteUI.GetComponent<Toggle>().isOn) {
            PlayerPrefs.SetInt("uisound",0);
        }else {
            PlayerPrefs.SetInt("uisound",1);
        }

        if (muteMusic.GetComponent<Toggle>().isOn) {
            PlayerPrefs.SetInt("music",0);
        }else {
            PlayerPrefs.SetInt("music",1);
        }
        
        
    }

    public void OpenSettings() {
        main.mode = MainHandler.Mode.Settings;
        animator.SetBool("open", true);
    }

    public void CloseSettings() {
        main.mode = MainHandler.Mode.Game;
        animator.SetBool("open", false);
    }

    /// <summary>
    /// Hides the panel but leaves main.mode at Settings.
    /// </summary>
    public void CloseSettingsTemp() {
        animator.SetBool("open", false);
    }

}
