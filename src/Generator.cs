/*
 * Builds an endless road ahead of the player and runs the police chase. In build index 1, Awake
 * spawns the player car and resets the chase. Start then lays three road blocks, and Update
 * recycles blocks, tops up civilian cars ahead of lastCarPos and retires the barricade once the
 * player has passed it. In other scenes Update only spawns cars on a timer. ChaseLevelUp lights
 * stars and places police through the pool manager, and activeBarr tells CreateNPCCar to leave a
 * gap before a barricade.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Generator : MonoBehaviour
{
    public Transform cameraTr;
    public GameObject player;
    private Transform plTr;
    public int roadSpawnLenght;
    public int carSpawnLenght;
    public Image star1;
    public Image star2;
    public Image star3;
    public Image star1_2;
    public Image star2_3;
    public Animation star1PS;
    public Animation star2PS;
    public Animation star3PS;
    public Animation star1_2PS;
    public Animation star2_3PS;
    public AudioSource starSound1;
    public AudioSource starSound2;
    public AudioSource starSound3;
    public AudioSource resetChase;
    /// <summary>
    /// Road blocks, cars and roadside girls are kept oldest first; each list is trimmed from the
    /// front when the pool takes an object back.
    /// </summary>
    private List<GameObject> allBlocks = new List<GameObject>();
    private List<GameObject> allCars = new List<GameObject>();
    private List<GameObject> allGirls = new List<GameObject>();
    private GameObject activeBarricade;
    private GameObject policeHelicopter;
    /// <summary>
    /// lastCarPos is where the next car is measured from, not the last car's own position.
    /// </summary>
    private Vector3 lastBlockPos;
    private Vector3 lastCarPos;
    private float lastCarLenght;
    private float playerCarLenght;
    private ObjectPoolManager poolManager;
    private int chaseLevel;
    /// <summary>
    /// True from barricade placement until the player is within 45 units of it; while it is set,
    /// CreateNPCCar skips spawning.
    /// </summary>
    private bool activeBarr = false;
    private float menuTimer;


    private bool isMenu = true;

    private void Awake()
    {
        poolManager = GetComponent<ObjectPoolManager>();
        // ChaseReset runs here before Start has fetched aScr, which is why it checks aScr for
        // null.
        if (SceneManager.GetActiveScene().buildIndex == 1)
        {
            SpawnPlayer();
            isMenu = false;
            ChaseReset();
        }

        // In other scenes, player must already be assigned in the inspector.
        plTr = player.transform;
    }

    private AudioEvent aScr;
    // Start is called before the first frame update
    void Start()
    {
        Prepare();
        aScr = Camera.main.GetComponent<AudioEvent>();
    }

    // Update is called once per frame
    void Update()
    {
        if (isMenu == false)
        {
            if (lastBlockPos.z - plTr.position.z < roadSpawnLenght)
            {
                UpdateRoad();
            }

            // lastCarPos stays zero until a first CreateNPCCar call, so cars are only topped up
            // after that call.
            if (lastCarPos.z != 0)
            {
                if (lastCarPos.z - plTr.position.z < carSpawnLenght)
                {
                    CreateNPCCar();
                }
            }

            if (activeBarricade != null)
            {
                float distance = activeBarricade.transform.position.z - player.transform.position.z;
                if (distance < 45f) activeBarr = false;
                // A barricade 100 units behind the player goes back to the pool, letting
                // ChaseLevelUp place a new one.
                if (distance < -100f)
                {
                    poolManager.HideGameObject(activeBarricade, "Barricade");
                    activeBarricade = null;
                }
            }
        }
        else
        {
            menuTimer -= Time.deltaTime;
            if (menuTimer <= 0)
            {
                menuTimer = Random.Range(1.2f, 3f);
                CreateNPCCar();
            }
        }
    }

    public void ChaseReset()
    {
        chaseLevel = 0;
        star1.color = star1_2.color = star2.color = star2_3.color = star3.color = Color.grey;
        if (aScr != null) aScr.PlayVoiceFX(false, false, false, false);
    }

    public void ChaseLevelUp()
    {
        int lastLevel = chaseLevel;
        // Capped at 5; each level lights one more of star1, star1_2, star2, star2_3 and star3,
        // with sounds at levels 1, 3 and 5.
        if (chaseLevel < 5)
        {
            ++chaseLevel;
            if (chaseLevel == 1)
            {
                star1.color = Color.yellow; star1PS.Play();
                starSound1.Play();
            }
            else
            {
                if (chaseLevel == 2)
                {
                    star1.color = star1_2.color = Color.yellow;
                    star1PS.Play(); star1_2PS.Play();                    
                }
                else
                {
                    if (chaseLevel == 3)
                    {
                        star1.color = star1_2.color = star2.color = Color.yellow;
                        star1PS.Play(); star1_2PS.Play(); star2PS.Play();
                        starSound2.Play();
                    }
                    else
                    {
                        if (chaseLevel == 4)
                        {
                            star1.color = star1_2.color = star2.color = star2_3.color = Color.yellow;
                            star1PS.Play(); star1_2PS.Play(); star2PS.Play(); star2_3PS.Play();
                        }
                        else
                        {
                            if (chaseLevel == 5)
                            {
                                star1.color = star1_2.color = star2.color = star2_3.color = star3.color = Color.yellow;
                                star1PS.Play(); star1_2PS.Play(); star2PS.Play(); star2_3PS.Play(); star3PS.Play(); starSound3.Play();
                            }
                        }
                    }
                }
            }

        }

        // Police cars join on reaching levels 1, 3 and 5; a barricade from level 3; a helicopter at 5.
        if (chaseLevel != lastLevel && (chaseLevel == 1 || chaseLevel == 3 || chaseLevel == 5))
        {
            poolManager.PlaceRandomPoliceRegularCar(new Vector3(0f, 0f, player.transform.position.z-15f));
        }

        // From level 3, whenever no barricade is active, off-screen cars are hidden and the
        // barricade goes 20 units past lastCarPos. activeBarr then holds back car spawns.
        if (chaseLevel > 2)
        {
            if (activeBarricade == null)
            {
                ClearWay();
                activeBarricade = poolManager.PlaceRandomPoliceBarricade(new Vector3(0f, 0f, lastCarPos.z + 20f));
                activeBarr = true;
            }
        }

        if (chaseLevel > 4)
        {
            // Placed once; nothing here clears policeHelicopter, so it is not replaced.
            if (policeHelicopter == null)
                policeHelicopter = poolManager.PlaceRandomPoliceHelicopter(new Vector3(0f, 0f, player.transform.position.z - 25f));
        }        

        // Unlike the call in ChaseReset, this one is unguarded, so it needs Start to have run.
        aScr.PlayVoiceFX(true, false, true, false);
    }

    void ClearWay()
    {
        for (int count = 0; count < allCars.Count; ++count)
        {
            // Only cars that no camera can see are deactivated, and they stay in allCars until
            // trimmed.
            if (allCars[count].GetComponent<Renderer>().isVisible == false)
                allCars[count].SetActive(false);
        }
    }

    void SpawnPlayer()
    {
        player = poolManager.PlacePlayerCar(PlayerPrefs.GetInt("CurPlayerCarNum"));
    }

    void Prepare()
    {
        // Places three blocks starting at -roadSpawnLenght with a fixed 36-unit spacing: with 36,
        // blocks sit at z -36, 0 and 36. UpdateRoad spaces blocks by roadSpawnLenght, so the two
        // spacings only match when it is 36.
        Vector3 spawnPos = -Vector3.forward * roadSpawnLenght - Vector3.up * 0.1f;
        for(int count=0; count<3; ++count)
        {
            GameObject block = poolManager.PlaceRandomRoad(spawnPos);
            spawnPos.z += 36;
            allBlocks.Add(block);
        }

        lastBlockPos = allBlocks[allBlocks.Count - 1].transform.position;
    }

    public void UpdateRoad()
    {
        // Adds one block past the front and returns the rearmost, so the road stays three blocks
        // long.
        Vector3 spawnPos = allBlocks[allBlocks.Count - 1].transform.position + Vector3.forward * roadSpawnLenght;
        GameObject block = poolManager.PlaceRandomRoad(spawnPos);
        allBlocks.Add(block);
        poolManager.HideGameObject(allBlocks[0], "RoadLine");
        allBlocks.RemoveAt(0);
        lastBlockPos = spawnPos;
        // 31 of the 100 values pass, about a 31% chance per block. A girl goes 8.8 units to either
        // side with a z offset of -5 to 4, turned to face the road; at most four are kept.
        if (Random.Range(0, 100) <= 30)
        {
            GameObject girl = null;
            if (Random.Range(0, 2)>0)
            {
                girl = poolManager.PlaceGirls(spawnPos + new Vector3(8.8f, 0.1f, Random.Range(-5, 5)));
                girl.transform.eulerAngles = new Vector3(0, -90f, 0);
            }
            else
            {
                girl = poolManager.PlaceGirls(spawnPos + new Vector3(-8.8f, 0.1f, Random.Range(-5, 5)));
                girl.transform.eulerAngles = new Vector3(0, 90f, 0);
            }

            allGirls.Add(girl);
            if(allGirls.Count > 4)
            {
                poolManager.HideGameObject(allGirls[0], "Girls");
                allGirls.RemoveAt(0);
            }
        }      
    }

    public void CreateNPCCar()
    {
        if (allCars.Count == 0)
        {
            // The first car goes 30 units ahead, or at z -25 in the menu, in the left or right
            // lane.
            Vector3 spawnPos = new Vector3(4f, 0f, 30f);
            if (isMenu) spawnPos.z = -25f;

            if (Random.Range(0, 2) == 0) spawnPos.x = -spawnPos.x;

            GameObject car = poolManager.PlaceRandomCivCar(spawnPos);
            allCars.Add(car);
            lastCarPos = spawnPos;
            lastCarLenght = car.GetComponent<Renderer>().bounds.size.z;
        }
        else
        {
            Vector3 spawnPos = lastCarPos + Vector3.forward * (10f + Random.Range(0f, 7f));
            // In the menu every car spawns at z -25 regardless of lastCarPos.
            if (isMenu) spawnPos.z = -25f;

            if (activeBarr)
            {
                // No car spawns while a barricade is pending, but lastCarPos still advances 15–22
                // units so spawning keeps pace.
                spawnPos.z += 5f;
                lastCarPos = spawnPos;
            }
            else
            {
                // The car is placed before spawnPos is extended; the extended point and a fresh
                // random lane become the base for the next car. For example, lastCarPos z 30 with
                // a gap of 12 places the car at 42; with a previous length of 4 and a new length
                // of 5, lastCarPos becomes 42 + 4 + 2.5 = 48.5.
                GameObject car = poolManager.PlaceRandomCivCar(spawnPos);
                float newCarLength = car.GetComponent<Renderer>().bounds.size.z;
                spawnPos.z += lastCarLenght + newCarLength * 0.5f;

                int rNum = Random.Range(0, 3);
                if (rNum == 0) spawnPos.x = -4f;
                if (rNum == 1) spawnPos.x = 0f;
                if (rNum == 2) spawnPos.x = 4f;

                allCars.Add(car);
                lastCarPos = spawnPos;
                lastCarLenght = newCarLength;
            }

            // At most ten cars are tracked; the oldest returns to the pool.
            if (allCars.Count > 10)
            {
                poolManager.HideGameObject(allCars[0], "Car");
                allCars.RemoveAt(0);
            }
        }
    }
}
