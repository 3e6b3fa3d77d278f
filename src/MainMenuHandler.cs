/*
 * Runs the main menu: it writes the Inspector version numbers to PlayerPrefs, keeps the version
 * label current, and starts scene build index 1 with the "gameload" preference set to 0 for a new
 * game or 1 for loading save slot 1. When a save already exists, PlayGame shows a confirmation
 * popup instead, whose YesButton deletes the save and starts fresh.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainMenuHandler : MonoBehaviour
{
    [Header("Game Settings")]
    public float gameVersion;
    public float buildVersion;
    public AudioSource audioPlayer;
    public GameObject newGamePrefab;

    [Header("Sounds")]
    public AudioClip uiConfirm;
    public AudioClip uiBack;
    public AudioClip uiCantSelect;
    public AudioClip uiLoad;
    public AudioClip uiSave;

    [HideInInspector] public GameObject versionText;

    private void Awake()
    {
        versionText = GameObject.Find("VersionText");

        PlayerPrefs.SetFloat("gameVersion", gameVersion);
        PlayerPrefs.SetFloat("buildVersion", buildVersion);

        SaveSystem.CheckSaveFile(1);
    }

    // Update is called once per frame
    void Update()
    {
        // With gameVersion 3 and buildVersion 2 the label reads "Version: Beta v0.3.2".
        versionText.GetComponent<Text>().text = "Version: Beta v0." + gameVersion + "." + buildVersion;
    }

    public void PlayGame()
    {
        // An existing save routes through the popup, parented under MainCanvas with its scale
        // reset to 1, so starting over waits for YesButton.
        if (SaveSystem.CheckSaveFile(1))
        {
            GameObject newGame = Instantiate(newGamePrefab);
            newGame.transform.SetParent(GameObject.Find("MainCanvas").transform);
            newGame.transform.localScale = new Vector3(1f, 1f, 1f);
        }
        else
        {
            PlayAudio("confirm");
            SceneManager.LoadScene(1);
            // LoadScene completes in the next frame, so this flag is written before the game
            // scene's scripts run.
            PlayerPrefs.SetInt("gameload", 0);
        }
    }

    public void LoadGame()
    {
        if (SaveSystem.CheckSaveFile(1))
        {
            PlayAudio("confirm");
            SceneManager.LoadScene(1);
            PlayerPrefs.SetInt("gameload", 1);
        }
        else
        {
            PlayAudio("cantselect");
        }
    }

    public void YesButton()
    {
        PlayAudio("confirm");
        SaveSystem.DeleteSaveFile(1);
        SceneManager.LoadScene(1);
        PlayerPrefs.SetInt("gameload", 0);
    }

    public void NoButton()
    {
        PlayAudio("back");
    }

    public void DeleteSave()
    {
        SaveSystem.DeleteSaveFile(1);
    }

    /// <summary>
    /// Unlike MainHandler.PlaySound, this plays regardless of the uisound preference; unknown
    /// commands play nothing.
    /// </summary>
    public void PlayAudio(string command)
    {
        if (command == "confirm")
        {
            audioPlayer.PlayOneShot(uiConfirm, 0.4f);
        }
        else if (command == "cantselect")
        {
            audioPlayer.PlayOneShot(uiCantSelect, 0.4f);
        }
        else if (command == "back")
        {
            audioPlayer.PlayOneShot(uiBack, 0.4f);
        }
        else if (command == "load")
        {
            audioPlayer.PlayOneShot(uiLoad, 1.1f);
        }
        else if (command == "save")
        {
            audioPlayer.PlayOneShot(uiSave, 0.8f);
        }
    }
}
