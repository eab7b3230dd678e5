/*
 * Runs each level's loop: Update first releases later AI waypoint packs, then checks for death,
 * mission completion, or progress on objectives. Start records which objective targets exist in
 * the scene by tag or name. GameObjectiveLogic counts one cleared objective each time such a
 * target disappears, and the mission completes when clearObjective equals the objectiveList count.
 * A first death shows the revive panel. The static gamePaused, playerRevive and playerHealth are
 * shared with ApplicationManager, whose rewarded-video callback sets playerRevive.
 * HidePlayingScreen and ShowPlayingScreen switch controls, HUD and player physics off and back on
 * around pause, revive and completion.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class GameController : MonoBehaviour
{
    public GameObject[] NumberOfWaypoints;
    public bool[] AIPackActive;
    public List<GameObject> objectiveList;
    public GameObject player;
    public GameObject playerGun;
    public GameObject control;
    public GameObject healthBar;
    public GameObject gameOverUI;
    public GameObject reviveUI;
    public GameObject resumeUI;
    public GameObject cameraScript;
    public GameObject missionUI;
    public GameObject nextLevel;
    public GUISkin guiSkin;

    /// <summary>
    /// Static so ApplicationManager can read and set them; Start resets them because static values
    /// survive scene loads.
    /// </summary>
    public static bool gamePaused;
    public static bool playerRevive;
    public static float playerHealth;

    

    private FPSPlayer fpsPlayer;
    private GameObject fpsPlayerObject;
    private AdPlacementSample ads;

    private int TotalObjective;
    /// <summary>
    /// Counts cleared objectives; the mission is complete once this equals the objectiveList count
    /// taken in Start.
    /// </summary>
    public int clearObjective;

    private bool isEnemy;
    private bool isSniper;
    private bool isMachineGun;
    private bool deathAds;
    private bool isRevive;
    private bool delayTime;

    public bool explosivePick;
    public bool isExplosivePlace;

    /// <summary>
    /// Reference resolution for OnGUI scaling: on a 1104 x 621 screen both factors are 0.5, halving
    /// the 90-pixel pause button.
    /// </summary>
    private float width = 2208;
    private float height = 1242;

    /// <summary>
    /// Seconds of slowed time before the next-level panel appears; it drains by the scaled
    /// Time.deltaTime, so at timeScale 0.2 it lasts about five real seconds.
    /// </summary>
    private float gameSlowingTime = 1;

    private bool isFindBomb;

    public TouchController touchController;
    public CameraKick camKick;


    void Start()
    {
        playerHealth = 100;
        gamePaused = false;
        explosivePick = false;

        // Both lookups need the player object to be named exactly "!!!FPS Player" and to be active
        // at start.
        fpsPlayer = GameObject.Find("!!!FPS Player").GetComponent<FPSPlayer>();
        fpsPlayerObject = GameObject.Find("!!!FPS Player");

        if(PlayerPrefs.GetString("SliderSfx") == string.Empty)
        {
            AudioListener.volume = 1f;
        }
        else
        {
            AudioListener.volume = float.Parse(PlayerPrefs.GetString("SliderSfx"));
        }

         // When no sensitivity has been stored, 0.1 is applied and saved so later reads find a
         // value.
         if(PlayerPrefs.GetString("SliderSensitivity") == string.Empty)
        {
            touchController.touchZones[6].axisValScale = 0.1f;
             PlayerPrefs.SetString("SliderSensitivity","0.1");
        }
        else
        {
            touchController.touchZones[6].axisValScale = float.Parse(PlayerPrefs.GetString("SliderSensitivity"));
        }

        if (Application.platform != RuntimePlatform.WindowsEditor)
        {
            ads = GameObject.Find("AdsManager").GetComponent<AdPlacementSample>();
            ads.RequestInterstitial();
            ads.RequestLeadBoltInterstitial();
        }

        playerRevive = false;
        
        // Each probe below arms one objective only if its target is present now; a level without a
        // given target never counts that objective.
        TotalObjective = objectiveList.Count;

        if (GameObject.FindGameObjectWithTag("MachineGun") != null)
        {
            isMachineGun = true;
        }

        if (GameObject.FindGameObjectWithTag("Flesh") != null)
        {
            isEnemy = true;
        }

        if (GameObject.Find("SoldierNPCSniper") != null)
        {
            isSniper = true;
        }

        if(GameObject.Find("Old-timer bomb prefab") != null)
        {
            isFindBomb = true;
        }



    }

    void Update()
    {
       
        WaypointStatus();

        // Death is checked before completion, so a death on the frame the last objective clears
        // still goes to revive or game over.
        if (fpsPlayer.hitPoints < 1)
        {
            if (!playerRevive)
            {
                // Called every frame while dead, but isRevive lets only the first call act;
                // GameOver is guarded the same way by deathAds.
                RevivePlayer();
            }
            else
            {
                GameOver();
            }
        }

        else if (TotalObjective == clearObjective)
        {
            HidePlayingScreen();

            // Slow motion and the completion text are applied each frame until delayTime is set;
            // after that only the countdown keeps draining.
            if (!delayTime)
            {
                Time.timeScale = 0.2f;
                GameObject.Find("MissioCompletedText").GetComponent<Text>().enabled = true;
            }

            gameSlowingTime -= Time.deltaTime;


            if (gameSlowingTime <= 0 && !delayTime)
            {
                // Setting delayTime first stops both this block and the slow-motion block above
                // from running again, so the ad is shown once.
                delayTime = true;
                Time.timeScale = 1;
                nextLevel.SetActive(true);
                GameObject.Find("MIssionCompletedRect").SetActive(false);
                
                if(Application.platform != RuntimePlatform.WindowsEditor)
                {
                    ads.ShowAdmobIntertitial();
                }
            }
        }

        else
        {
            GameObjectiveLogic();
        }

    }

    void GameObjectiveLogic()
     {
        // Each target's disappearance is counted once because its flag is cleared here;
        // objectiveList must hold an entry with the matching name, or FindIndex returns -1 and the
        // indexer throws.
        if (isEnemy && GameObject.FindGameObjectWithTag("Flesh") == null)
            {
                int index = objectiveList.FindIndex(item => item.name == "Enemy");
                objectiveList[index].SetActive(true);
                clearObjective++;
                isEnemy = false;

            }

            if (isSniper && GameObject.Find("SoldierNPCSniper") == null)
            {
                int index = objectiveList.FindIndex(item => item.name == "Sniper");
                objectiveList[index].SetActive(true);
                clearObjective++;
                isSniper = false;
            }

            if (isMachineGun && GameObject.FindGameObjectWithTag("MachineGun") == null)
            {
                int index = objectiveList.FindIndex(item => item.name == "MachineGun");
                objectiveList[index].SetActive(true);
                clearObjective++;
                isMachineGun = false;
            }

            if (isFindBomb && GameObject.Find("Old-timer bomb prefab") == null)
            {
                int index = objectiveList.FindIndex(item => item.name == "TimerBomb");
                objectiveList[index].SetActive(true);
                explosivePick = true;
                clearObjective++;
                isFindBomb = false;
            }
     }

    void WaypointStatus()
    {

        // The length checks keep the indexes inside the array, and the AIPackActive flags, cleared
        // before Invoke, make each release happen once.
        if (NumberOfWaypoints.Length > 1)
        {
            // The first pack counts as cleared at one child or fewer, the second only at zero; the
            // third pack is released one second after the second clears.
            if (NumberOfWaypoints[0].transform.childCount <= 1 && AIPackActive[0])
            {
                AIPackActive[0] = false;
                Invoke("ActiveSecondAIPack", 0f);
            }
        }

        if (NumberOfWaypoints.Length > 2)
        {
            if (NumberOfWaypoints[1].transform.childCount <= 0 && AIPackActive[1])
            {
                AIPackActive[1] = false;
                Invoke("ActiveThirdAIPack", 1f);
            }
        }
    }

    void ActiveSecondAIPack()
    {
        NumberOfWaypoints[1].SetActive(true);
        AIPackActive[1] = true;
    }

    void ActiveThirdAIPack()
    {
        NumberOfWaypoints[2].SetActive(true);
        AIPackActive[2] = true;
    }

    void ActiveForthAIPack()
    {
        NumberOfWaypoints[3].SetActive(true);
        AIPackActive[3] = true;
    }

    void ActiveFifthAIPack()
    {
        NumberOfWaypoints[4].SetActive(true);
        AIPackActive[4] = true;
    }

    void ActiveSixthhAIPack()
    {
        NumberOfWaypoints[5].SetActive(true);
        AIPackActive[5] = true;
    }

    public void HidePlayingScreen()
    {
        healthBar.SetActive(false);
        playerGun.SetActive(false);
        player.GetComponent<InputControl>().enabled = false;
        player.GetComponent<FPSPlayer>().enabled = false;
        control.SetActive(false);
        cameraScript.GetComponent<SmoothMouseLook>().enabled = false;
        missionUI.SetActive(false);
        // All position and rotation axes are frozen so the body stays put while controls are off;
        // ShowPlayingScreen goes back to rotation-only freezing so walking works again.
        fpsPlayerObject.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY |  RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ;
        fpsPlayerObject.GetComponent<FPSRigidBodyWalker>().enabled = false;
        fpsPlayerObject.GetComponent<Ironsights>().enabled = false;
        camKick.enabled = false;
        GameObject.Find("RadarCamera").GetComponent<Camera>().enabled = false;
        GameObject.Find("AmmoText(Clone)").GetComponent<GUIText>().enabled = false;
        GameObject.Find("AmmoText2").GetComponent<GUIText>().enabled = false;
    }

    public void ShowPlayingScreen()
    {
        playerGun.SetActive(true);
        player.GetComponent<InputControl>().enabled = true;
        healthBar.SetActive(true);
        control.SetActive(true);
        player.GetComponent<FPSPlayer>().enabled = true;
        cameraScript.GetComponent<SmoothMouseLook>().enabled = true;
        missionUI.SetActive(true);
        fpsPlayerObject.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;
        fpsPlayerObject.GetComponent<FPSRigidBodyWalker>().enabled = true;
        fpsPlayerObject.GetComponent<Ironsights>().enabled = true;
        camKick.enabled = true;
        // GameObject.Find only sees active objects, so the radar camera and ammo text objects must
        // still be active here; HidePlayingScreen turned off only their components.
        GameObject.Find("RadarCamera").GetComponent<Camera>().enabled = true;
        GameObject.Find("AmmoText(Clone)").GetComponent<GUIText>().enabled = true;
        GameObject.Find("AmmoText2").GetComponent<GUIText>().enabled = true;
    }

    void OnGUI()
    {
        float widthRation = Screen.width / width;
        float heightRation = Screen.height / height;
        GUI.matrix = Matrix4x4.TRS(new Vector3(0,0,0), Quaternion.identity, new Vector3(widthRation,heightRation,1)); 
        // The pause button is drawn only while unpaused, alive and with the mission unfinished;
        // the button and the P key pause the same way, muting audio until ReumeGame restores it.
        if (!gamePaused && fpsPlayer.hitPoints > 1 && TotalObjective != clearObjective)
        {

            if (GUI.Button(new Rect(0, 15, 90, 90), string.Empty, guiSkin.customStyles[0]))
            {
                gamePaused = true;
                AudioListener.volume = 0;
                resumeUI.SetActive(true);
                HidePlayingScreen();
            }

            if (Input.GetKeyDown(KeyCode.P))
            {
                gamePaused = true;
                AudioListener.volume = 0;
                resumeUI.SetActive(true);
                HidePlayingScreen();
            }
        }
    }

    public void RevivePlayer()
    {
        if (!isRevive)
        {
            reviveUI.SetActive(true);
            // Copies the dying hit points into the shared static; the revive itself happens only
            // when the rewarded video completes in ApplicationManager.
            playerHealth = fpsPlayer.hitPoints;
            HidePlayingScreen();
            isRevive = true;

            if (Application.platform != RuntimePlatform.WindowsEditor)
            {
                ads.ShowAdmobIntertitial();
            }
            
        }
    }

    public void GameOver()
    {
        if(!deathAds)
        {

            if (Application.platform != RuntimePlatform.WindowsEditor)
            {
                ads.ShowLeadBoltInterstitial();
            }

            deathAds = true;
            // GameObject.Find only sees active objects, so these lookups, HidePlayingScreen's too,
            // have to run before the player and the ammo text are deactivated.
            HidePlayingScreen();
            GameObject.Find("!!!FPS Player").SetActive(false);
            GameObject.Find("AmmoText(Clone)").SetActive(false);
            gameOverUI.SetActive(true);
            // fpsPlayer was cached in Start, so reading hitPoints still works after its object is
            // deactivated.
            playerHealth = fpsPlayer.hitPoints;
        }
        
    }
}
