/*
 * Drives the menu and in-level UI buttons, and the revive-by-rewarded-video flow. Start builds the
 * static levelNames table. On Level Selection, Start also unlocks the buttons for levels marked
 * Visited or Done. Level loads hand a name to the LoadingObject's LoadingComponent, then send it
 * LoadNextLevel. WatchAds stores the weapon and shows a Chartboost rewarded video. When the video
 * completes, didCompleteRewardedVideo restores what GameController.HidePlayingScreen disabled and
 * sets GameController.playerRevive.
 */
using UnityEngine;
using System;
using StartApp;

public class ApplicationManager : MonoBehaviour
{
    public GameObject loadingComp;
    public GameObject levelLoadFadeObj;
    public GameObject fpsPlayer;
    public GameController gameController;
    private AdPlacementSample ads;
    public CameraKick camKick;
    private bool isRestart;
    public bool isMenu;
    private GameObject playerWeapon;
    public Animator settingAnimator;
    public Animator menuAnimator;
    private SMSceneManager sceneManager;
    /// <summary>
    /// Indexed one below the level: levelLock[0] covers the second level, since the first level is
    /// never locked.
    /// </summary>
    public GameObject[] levelLock;

    /// <summary>
    /// Static so the names filled in by Start stay available to NextLevel; fixed at six entries,
    /// SWATLevel1 to SWATLevel6.
    /// </summary>
    private static string[] levelNames = new string[6];

    void Start()
    {
        // Ads are set up only outside the Windows editor, and the Chartboost locations cached here
        // are the ones WatchAds and ClosePopup show.
        if(Application.platform != RuntimePlatform.WindowsEditor)
        {
            ads = GameObject.Find("AdsManager").GetComponent<AdPlacementSample>();
            ads.RequestBanner();
            ChartboostSDK.Chartboost.cacheRewardedVideo(ChartboostSDK.CBLocation.GameOver);
            ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.Default);
        }
       
        sceneManager = GameEnvironment.Instance.SceneManger;


        for (int i = 0; i < levelNames.Length; i++)
        {
            levelNames[i] = "SWATLevel" + (i + 1).ToString();
        }

        if (Application.loadedLevelName == "Level Selection")
        {


            for (int i = 0; i < sceneManager.Levels.Length; i++)
            {
                // The first level is always open and has no lock, which also keeps levelLock[i -
                // 1] from reaching index -1.
                if(string.Equals(levelNames[i], "SWATLevel1"))
                {
                    continue;
                }

                // Unlocks only when the scene manager's level at the same position has the
                // expected name; for example i = 2, SWATLevel3, Visited, deactivates levelLock[1].
                if (string.Equals(levelNames[i], sceneManager.Levels[i]))
                {
                   if(sceneManager.LevelProgress.GetLevelStatus(sceneManager.Levels[i]) == SMLevelStatus.NotVisited)
                   {
                       continue;
                   }
                   
                   if (sceneManager.LevelProgress.GetLevelStatus(sceneManager.Levels[i]) == SMLevelStatus.Done || sceneManager.LevelProgress.GetLevelStatus(sceneManager.Levels[i]) == SMLevelStatus.Visited)
                    {
                        levelLock[i - 1].SetActive(false);
                    }
                }
            }

        }


    }

    public void Quit()
    {
        // The app quits only when StartAppWrapper.onBackPressed returns false for this object.
        if (StartAppWrapper.onBackPressed(gameObject.name) == false)
        {
            exit();
        }
        
    }

    public void StartGame()
    {
        Application.LoadLevel("Level Selection");
    }

    public void RestartGame()
    {
        Application.LoadLevel(Application.loadedLevelName);
        GameObject levelLoad = Instantiate(levelLoadFadeObj) as GameObject;
        levelLoad.GetComponent<LevelLoadFade>().FadeAndLoadLevel(Color.black, 2f, true);
        // timeScale carries over between scenes, so it is put back to 1 in case the
        // mission-complete slow motion in GameController left it at 0.2.
        Time.timeScale = 1f;
    }

    public void Option(GameObject settingPanel)
    {
        menuAnimator.SetBool("OpenMenu", true);
        settingPanel.SetActive(true);
        settingAnimator.SetBool("OpenSetting", true);
    }

    public void Back()
    {
        menuAnimator.SetBool("OpenMenu", false);
        settingAnimator.SetBool("OpenSetting", false);
    }

    public void ReumeGame()
    {
        GameController.gamePaused = false;
        GameObject.Find("CanvasResume").SetActive(false);

         // Restores the volume that pausing set to 0; an empty stored value means full volume,
         // otherwise float.Parse throws if the stored string is not a number.
         if(PlayerPrefs.GetString("SliderSfx") == string.Empty)
        {
            AudioListener.volume = 1f;
        }
        else
        {
            AudioListener.volume = float.Parse(PlayerPrefs.GetString("SliderSfx"));
        }

        gameController.ShowPlayingScreen();
    }

    void exit()
    {
        Application.Quit();
    }

    public void WatchAds(GameObject weapon)
    {
        ChartboostSDK.Chartboost.showRewardedVideo(ChartboostSDK.CBLocation.GameOver);
        GameObject.Find("RevivePanel").SetActive(false);
        playerWeapon = weapon;
    }

    public void ClosePopup(GameObject showMenu)
    {
        showMenu.SetActive(true);
        GameObject.Find("RevivePanel").SetActive(false);
       
        ChartboostSDK.Chartboost.showInterstitial(ChartboostSDK.CBLocation.Default);
    }

    void didCompleteRewardedVideo(ChartboostSDK.CBLocation location, int reward)
    {
        Debug.Log(string.Format("didCompleteRewardedVideo: reward {0} at location {1}", reward, location));
        // Setting playerRevive makes GameController.Update send the next death to GameOver rather
        // than offer another revive.
        GameController.playerHealth = 100;
        fpsPlayer.GetComponent<FPSPlayer>().hitPoints = 100;
        GameController.playerRevive = true;
        gameController.ShowPlayingScreen();
        fpsPlayer.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;
        playerWeapon.SetActive(true);
        fpsPlayer.GetComponent<FPSRigidBodyWalker>().enabled = true;
        fpsPlayer.GetComponent<Ironsights>().enabled = true;
        camKick.enabled = true;
    }

    void didCloseRewardedVideo(ChartboostSDK.CBLocation location)
    {
        Debug.Log("didCloseRewardedVideo: " + location);
    }

    public void NextLevel()
    {
        // Treats build index 2 as levelNames[0]: at build index 3, current is 1 and the next name
        // is levelNames[2], SWATLevel3.
        int currentLevelIndex = Application.loadedLevel - 2;
        int nextLevelIndex = currentLevelIndex + 1;
        GameObject.Find("LoadingObject").GetComponent<LoadingComponent>().levelName = levelNames[nextLevelIndex];
        GameObject.Find("LoadingObject").SendMessage("LoadNextLevel");
        sceneManager.LoadNextLevel();
      
    }

    public void ReturnMenu()
    {
        Application.LoadLevel("Main Menu");
    }

    public void LoadLevels(string levelName)
    {
        foreach (string key in sceneManager.Levels)
        {

            // Levels still NotVisited are ignored, so a locked level cannot be loaded; nothing
            // happens when no key matches.
            if (string.Equals(levelName, key) && sceneManager.LevelProgress.GetLevelStatus(key) != SMLevelStatus.NotVisited)
            {
                GameObject.Find("LoadingObject").GetComponent<LoadingComponent>().levelName = key;
                GameObject.Find("LoadingObject").SendMessage("LoadNextLevel");

            }
        }
    }

    void OnEnable()
    {
        // Paired with OnDisable so Chartboost stops calling a disabled or destroyed manager.
        ChartboostSDK.Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;
        ChartboostSDK.Chartboost.didCloseRewardedVideo += didCloseRewardedVideo;
    }

    void OnDisable()
    {
        ChartboostSDK.Chartboost.didCompleteRewardedVideo -= didCompleteRewardedVideo;
        ChartboostSDK.Chartboost.didCloseRewardedVideo -= didCloseRewardedVideo;
    }
}
