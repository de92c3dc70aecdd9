/*
 * Runs one round of a ring-stacking game: a ring slides back and forth above a stick, a tap drops
 * it under gravity, and each new spawn advances the score and a pool of twenty reused rings. Start
 * builds the pool and launches the _DoStart coroutine, which drops lastRing on each tap and clears
 * spawn so the public spawnNewRing may place the next pooled ring. Update mirrors the score to the
 * UI and calls PoolSpawn every frame; at score thresholds PoolSpawn fixes a plane at an old ring's
 * height and deactivates a block of pooled rings for reuse. GameOver shows the result panels,
 * stores the best score in PlayerPrefs and shows an interstitial ad unless the no-ads flag is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using GoogleMobileAds.Api;
using System;

public class GameManager : MonoBehaviour {

    public GameObject RingPrefab = null;
    public GameObject lastStick = null;
    public GameObject gameOverObject = null;
    /// <summary>
    /// Set in Start by the first GameManager; InsideCollider, PlaneCollision and MovePingPong reach
    /// the manager through it.
    /// </summary>
    public static GameManager gameManagerInstance = null;
    GameObject lastRing;
    /// <summary>
    /// Gate for spawnNewRing: true while a ring waits to be dropped; _DoStart clears it on each tap
    /// and spawnNewRing sets it again.
    /// </summary>
    public bool spawn = false;
    /// <summary>
    /// Number of rings spawned; its parity picks MovePingPong's axis, count % 4 picks the spawn
    /// side, and SclaeStick derives the stick height from it.
    /// </summary>
    public int count = 0;
    public Color[] colorArray;
    /// <summary>
    /// Awake reads indexes 3 to 5, so at least six textures are needed; spawnNewRing cycles through
    /// all of them by count.
    /// </summary>
    public Texture[] textureArray;

    /// <summary>
    /// Raised only in spawnNewRing; Update copies it to scoreText and PoolSpawn keys its recycling
    /// off it.
    /// </summary>
    private int score = 0;
    public Text scoreText = null;
    public Text gameOverText = null;
    public Text BestScoreText = null;
    public Text CurrentScoreText = null;
    public bool isGameOver = false;

    public Material materialBackground;
    public Material MaterialStickBase;

    /// <summary>
    /// Height above gameOverObject at which rings appear; it shrinks by 0.0001 on each spawn.
    /// </summary>
    float ringSpawnHeight = 1.8f;
    float scaleDownRing = 0.1f;
    public GameObject staticRing1;
    public GameObject staticRing2;
    public GameObject staticRing3;
    


    // Increase Scale of the stick
    float scaleStick;

    // Increase Scale of the Original Ring
    Vector3 ScaleRing = Vector3.one;
    public GameObject GameOverPanel;
    public GameObject BlackTransferentPanel;
    public GameObject GameOverScrollview;
    Animator animGameOver;
    GoogleMobileAds.Api.InterstitialAd interstitial;
    ObjectPoolScript objectPoolScript;
    /// <summary>
    /// Distance the camera rises on each SclaeStick call.
    /// </summary>
    float cameraScale = 0.35f;

    public static int c;
    public AudioSource GameAudioSource;
    /// <summary>
    /// Cleared on every spawn and set by InsideCollider when a ring's inner trigger touches the
    /// stick.
    /// </summary>
    public bool insideColision;
    public GameObject planePrefab;
    public GameObject planePrefab2;
    GameObject RingAt10Pos;
    GameObject RingAt20Pos;
    GameObject go;

    /// <summary>
    /// Stops the multiple-of-20 branch of PoolSpawn from repeating; Update clears it whenever score
    /// is a multiple of 9, so after firing at 20 it is cleared at 27 and the branch can fire again
    /// at 40.
    /// </summary>
    bool spawnedPlane = false;
    public GameObject pooledObject;
	public int pooledAmount = 20;
	public List<GameObject> pooledObjects;
    /// <summary>
    /// Index in pooledObjects of the ring spawnNewRing uses next; PoolSpawn winds it back to 0 or
    /// 10.
    /// </summary>
    int nextRingIndex = 0;
    public GameObject collisionPlane;

    public GameObject NoAdsButton;
    public GameObject rateUs;
    Animator rateAnim;


    void Awake()
    {
        System.GC.Collect();
        // Requested at load so a loaded ad can be ready when GameCompleted calls ShowInterstitial,
        // which does nothing if the ad is not loaded.
        RequestInterstitial();
        staticRing1.GetComponent<Renderer>().material.mainTexture = textureArray[3];
        staticRing2.GetComponent<Renderer>().material.mainTexture = textureArray[4];
        staticRing3.GetComponent<Renderer>().material.mainTexture = textureArray[5];

        // The Animator sits on the rate-us panel's first child, not on the panel itself.
        rateAnim = rateUs.transform.GetChild(0).GetComponent<Animator>();
    }

    public void ShowRateUs()
    {
        rateUs.SetActive(true);
    }

    void Start () {
		
		
		
        if(gameManagerInstance == null)
        {
            gameManagerInstance = this;
        }
        planePrefab.GetComponent<Rigidbody>().velocity = Vector3.zero;
        planePrefab2.GetComponent<Rigidbody>().velocity = Vector3.zero;

        pooledObjects = new List<GameObject>();

		// Each ring is named RingPrefab plus its index; PoolSpawn finds rings 0 and 10 by these
		// names, so renaming breaks that lookup.
		for (int i = 0; i < pooledAmount; i++) {
			GameObject obj = Instantiate(pooledObject);
			obj.name = "RingPrefab" + i.ToString();
			obj.SetActive(false);
			pooledObjects.Add(obj);
		}

        objectPoolScript = GetComponent<ObjectPoolScript>();

        animGameOver = GameOverPanel.GetComponent<Animator>();
        // Stays off until GameCompleted enables it and plays GameOverPanelIN.
        animGameOver.enabled = false;
        GameStart();
    }

    /// <summary>
    /// While the round runs this starts the tap loop; once isGameOver is set it reloads the scene
    /// with build index 0 instead.
    /// </summary>
    public void GameStart()
    {
        if (!isGameOver)
        {
            StartCoroutine(_DoStart());
        }
        else
        {
            Application.LoadLevel(0);
        }
    }

	void Update () {
        
        // int.Parse throws on non-numeric text, so scoreText must hold a number from the start.
        if (score != int.Parse(scoreText.text))
        {
            scoreText.text = score.ToString();
        }
        // During play Escape leaves for FirstScene; once the game-over panel is up it only closes
        // the rate-us panel, if open.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (!GameOverPanel.activeInHierarchy)
            {
                PlayerPrefs.SetInt("RingsCameFromPlayScene", 1);
                UnityEngine.SceneManagement.SceneManager.LoadScene("FirstScene", UnityEngine.SceneManagement.LoadSceneMode.Single);
            }
            else
            {
                if (rateUs.activeInHierarchy)
                {
                   
                    gameManagerInstance.CloseRateUsPanel();
                }
            }
        }


        if(score % 9 == 0)
        {
            spawnedPlane = false;
        }
        // Runs every frame but acts only when score sits on one of its thresholds.
        PoolSpawn();  

        // RingsNOADS is written by InApp_NoAds after a successful purchase.
        if(PlayerPrefs.GetInt("RingsNOADS") ==1)
        {
            NoAdsButton.SetActive(false);
        }
    }

    public void CloseRateUsPanel()
    {
        StartCoroutine(RateUsPanelInActive());
    }

    IEnumerator RateUsPanelInActive()
    {
        // Plays the exit animation, waits 0.5 s for it, then hides the panel and backdrop and
        // brings back the game-over scroll view.
        rateAnim.Play("GameOverPanelOut");
        yield return new WaitForSeconds(0.5f);
        rateUs.SetActive(false);
        BlackTransferentPanel.SetActive(false);
        GameOverScrollview.SetActive(true);
    }



	/// <summary>
	/// Recycles the pool in two halves. Traced: scores 1 to 20 use rings 0 to 19; at 20 the first
	/// branch deactivates rings 0 to 10 and sets nextRingIndex to 0; scores 21 to 30 use rings 0 to
	/// 9, leaving the index at 10; at 30 the second branch deactivates rings 11 to 19, so scores 31
	/// to 40 reuse rings 10 to 19, and at 40 the first branch fires again.
	/// </summary>
	void PoolSpawn()
	{
        if (score != 0 && (score % 20) == 0  && spawnedPlane == false)
        {
            spawnedPlane = true;
            nextRingIndex = 0;
            // GameObject.Find returns only active objects, so ring 10 must still be active here.
            RingAt10Pos = GameObject.Find("RingPrefab" + 10);
            planePrefab.SetActive(true);
            if (RingAt10Pos.GetComponent<Rigidbody>() != null)
            {
                // Removing the Rigidbody takes the ring out of physics before its height is read
                // for the plane.
                Destroy(RingAt10Pos.GetComponent<Rigidbody>());
            }
            planePrefab.transform.position = new Vector3(0, RingAt10Pos.transform.position.y, 0);

            // Keeps collisionPlane 0.5 units below planePrefab, changing only its y.
            collisionPlane.transform.position = new Vector3(collisionPlane.transform.position.x, planePrefab.transform.position.y - 0.5f, collisionPlane.transform.position.z);
            // Ring 10 is included, so the ring whose height was just read is deactivated too.
            for (int i = 0; i < 11; i++)
            {

                go = pooledObjects[i];

                if (go.GetComponent<Rigidbody>() != null)
                {
                    Destroy(go.GetComponent<Rigidbody>());
                }

                go.GetComponent<MovePingPong>().isRotating = true;


                // GetComponentsInChildren includes the ring itself; clearing the trigger flags
                // lets InsideCollider and BottonCollider fire again when the ring is reused.
                foreach (Transform child in go.GetComponentsInChildren<Transform>())
                {
                    if (child.gameObject.tag == "BottomCollider")
                    {
                        child.gameObject.GetComponent<BottonCollider>().triggered = false;
                    }
                    if (child.gameObject.tag == "InsideCollider")
                    {
                        child.gameObject.GetComponent<InsideCollider>().triggeredInside = false;
                    }
                }

                //let the ring pingpong enabled
                go.GetComponent<MovePingPong>().enabled = true;

                //Turn the ring off to be reused
                go.SetActive(false);
            }
		}
        else
        {
            // Unlike the branch above, this one leaves spawnedPlane unchanged, so its steps repeat
            // on each frame while the score stays at 30, 50, 70 and so on.
            if (score != 0 && score > 10 && (score % 10) == 0  && spawnedPlane == false)
            {
                // By these scores spawnNewRing has already brought the index to 10 (scores 21 to
                // 30 used rings 0 to 9).
                nextRingIndex = 10;
                RingAt20Pos = GameObject.Find("RingPrefab" + 0);
                planePrefab2.SetActive(true);
                if (RingAt20Pos.GetComponent<Rigidbody>() != null)
                {
                    Destroy(RingAt20Pos.GetComponent<Rigidbody>());
                }
                planePrefab2.transform.position = new Vector3(0, RingAt20Pos.transform.position.y, 0);
                collisionPlane.transform.position = new Vector3(collisionPlane.transform.position.x, planePrefab2.transform.position.y - 0.5f, collisionPlane.transform.position.z);

                // Rings 11 to 19 only; ring 10 stays as the next one to spawn.
                for (int i = 11; i < 20; i++)
                {
                    go = pooledObjects[i];

                    if (go.GetComponent<Rigidbody>() != null)
                    {
                        Destroy(go.GetComponent<Rigidbody>());
                    }

                    go.GetComponent<MovePingPong>().isRotating = true;

                    foreach (Transform child in go.GetComponentsInChildren<Transform>())
                    {
                        if (child.gameObject.tag == "BottomCollider")
                        {
                            child.gameObject.GetComponent<BottonCollider>().triggered = false;
                        }
                        if (child.gameObject.tag == "InsideCollider")
                        {
                            child.gameObject.GetComponent<InsideCollider>().triggeredInside = false;
                        }
                    }

                    //let the ring pingpong enabled
                    go.GetComponent<MovePingPong>().enabled = true;

                    //Turn the ring off to be reused
                    go.SetActive(false);
                }
            }
        }

		

	}

	// spawns a new ring from the pool
	public void spawnNewRing()
    {
        
        // Runs only after a tap in _DoStart has cleared spawn, and never after GameOver; setting
        // spawn again blocks a second ring until the next drop.
        if (!spawn && !isGameOver)
        {
            spawn = true;
            insideColision = false;
            count++;
            score++;
            c = 0;

            // nextRingIndex grows by one per spawn and only PoolSpawn winds it back, so it depends
            // on PoolSpawn acting at 20, 30, 40 and so on to stay inside the 20-ring pool.
            lastRing = pooledObjects[nextRingIndex];
            nextRingIndex++;
            gameOverObject.transform.parent = null;
            lastRing.transform.position = Vector3.zero;
            lastRing.transform.localRotation = Quaternion.identity;
            lastRing.SetActive(true);
            ringSpawnHeight -= 0.0001f;
            // count % 4 walks the ring round the stick: count 5 gives 1, so the ring appears at
            // (0, y + height, -2); even counts start on the x axis and odd ones on z, matching the
            // axis MovePingPong moves along for that parity.
            if (count % 4 == 0)
            {
                lastRing.transform.position = new Vector3(-2, gameOverObject.transform.position.y + ringSpawnHeight, 0);
            }
            else if (count % 4 == 1)
            {
                lastRing.transform.position = new Vector3(0, gameOverObject.transform.position.y + ringSpawnHeight, -2);
            }
            else if (count % 4 == 2)
            {
                lastRing.transform.position = new Vector3(2, gameOverObject.transform.position.y + ringSpawnHeight, 0);
            }
            else if (count % 4 == 3)
            {
                lastRing.transform.position = new Vector3(0, gameOverObject.transform.position.y + ringSpawnHeight, 2);
            }
            gameOverObject.transform.parent = lastStick.transform;
            ScaleRing = lastRing.transform.localScale;



            // Texture cycles with count: with six textures, count 7 gives index 1.
            lastRing.GetComponent<Renderer>().material.mainTexture = textureArray[count % textureArray.Length];
            lastRing.GetComponent<MovePingPong>().enabled = true;

        }
    }

    /// <summary>
    /// The first ring is a fresh RingPrefab instance, not a pooled one, and spawn starts true so
    /// spawnNewRing waits for the first tap.
    /// </summary>
    IEnumerator _DoStart()
    {
        

		lastRing = Instantiate(RingPrefab);
        lastRing.transform.position = new Vector3(0f, 3f, 0f);
        lastRing.GetComponent<MovePingPong>().enabled = true;

		spawn = true;
        // Polls input once per frame without end; each tap drops whatever lastRing is now, which
        // spawnNewRing replaces with the next pooled ring.
        while(true)
        {
            if (Input.GetMouseButtonDown(0) && !isGameOver )
            {
                spawn = false;
                
                if(lastRing.GetComponent<MovePingPong>().enabled)
                {
                   
                    lastRing.GetComponent<MovePingPong>().enabled = false;
                }


                //drop the ring on tap based on the physics
                lastRing.AddComponent<Rigidbody>();
                lastRing.GetComponent<Rigidbody>().useGravity = true;
            }                
            yield return 0;
        }
    }


    // increases the sacle of the stick
    public void SclaeStick()
    {
        
        // Stick height grows linearly with count: count 3 gives a y scale of 1 + 0.37 * 3 = 2.11,
        // while x and z stay at 2.
        scaleStick = 0.37f;
        lastStick.transform.localScale = new Vector3(2f, (1+scaleStick * count), 2f);

        // DOTween moves the camera up by cameraScale over 2 seconds, from its position at the
        // call.
        Camera.main.transform.DOMoveY(Camera.main.transform.position.y + cameraScale, 2);
    }

    public void GameOver ()
    {
        // The guard makes repeated calls, such as several ring parts hitting the plane, run
        // GameCompleted once.
        if (!isGameOver)
        {
            isGameOver = true;
            StartCoroutine(GameCompleted());
        }
    }

    IEnumerator GameCompleted()
    {
        // An unset key reads as 0, so the first positive score is stored.
        if(PlayerPrefs.GetInt("BestScoreBuilding") < score)
        {
            PlayerPrefs.SetInt("BestScoreBuilding", score);
        }
        BestScoreText.text = ("High Score : " + PlayerPrefs.GetInt("BestScoreBuilding").ToString());
        CurrentScoreText.text = ("Score : " + score.ToString());
        BlackTransferentPanel.SetActive(true);
        GameOverPanel.SetActive(true);
        GameOverScrollview.SetActive(true);
        animGameOver.enabled = true;
        animGameOver.Play("GameOverPanelIN");
        // Waits for the length of the animator's current state before the ad.
        yield return new WaitForSeconds(animGameOver.GetCurrentAnimatorStateInfo(0).length);

        
        // The interstitial is skipped once InApp_NoAds has set RingsNOADS to 1.
        if (PlayerPrefs.GetInt("RingsNOADS")==1)
        {
        }
        else
        {
            ShowInterstitial();
        }
    }
		
	/// <summary>
	/// Status 1 goes to FirstScene, 2 reloads Game; any other value only hides the panels.
	/// </summary>
	public void CloseGameOver(int status)
	{
		StartCoroutine (GameOverCoroutiens (status));
	}

	IEnumerator GameOverCoroutiens(int n)
	{
		yield return new WaitForSeconds (0.1f);
        
        GameOverPanel.SetActive (false);
        GameOverScrollview.SetActive(false);
        BlackTransferentPanel.SetActive (false);

		if (n ==1) 
		{
            UnityEngine.SceneManagement.SceneManager.LoadScene("FirstScene", UnityEngine.SceneManagement.LoadSceneMode.Single);
            PlayerPrefs.SetInt("RingsCameFromPlayScene", 1);
		}
		else if (n == 2) 
		{
            UnityEngine.SceneManagement.SceneManager.LoadScene("Game", UnityEngine.SceneManagement.LoadSceneMode.Single);
		}
	}

	public void PlaySound(AudioClip clip)
	{
		
		// An unset VolumeRings reads as 0 and plays; 2 mutes.
		if(PlayerPrefs.GetInt("VolumeRings") == 1 || PlayerPrefs.GetInt("VolumeRings") == 0 )
		{
			GameAudioSource.PlayOneShot (clip);
		}
		else if(PlayerPrefs.GetInt("VolumeRings") == 2)
		{
		}
	}

	/// <summary>
	/// Attaches only Loaded, FailedToLoad and Closed; the Opened, Closing and LeftApplication
	/// handlers below are not attached here.
	/// </summary>
	public void RequestInterstitial()
	{
		string adUnitId = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";
		// Create an interstitial.
		interstitial = new GoogleMobileAds.Api.InterstitialAd(adUnitId);

		// Register for ad events.
		interstitial.OnAdLoaded += HandleInterstitialLoaded;
		interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
		interstitial.OnAdClosed += HandleInterstitialClosed;

		// Load the interstitial with the request.
		AdRequest request = new AdRequest.Builder().Build();
		// Loads with a plain request, not the one from createAdRequest.
		interstitial.LoadAd(request);
	}

    // Returns an ad request with custom ad targeting.
    public AdRequest createAdRequest()
    {
        // Builds a targeted request with test devices, a keyword, gender, birthday, the
        // child-directed flag and a background colour extra.
        return new AdRequest.Builder()
                .AddTestDevice(AdRequest.TestDeviceSimulator)
                .AddTestDevice("0123456789ABCDEF0123456789ABCDEF")
                .AddKeyword("game")
				.SetGender(GoogleMobileAds.Api.Gender.Male)
				.SetBirthday(new DateTime(1985, 1, 1))
                .TagForChildDirectedTreatment(false)
                .AddExtra("color_bg", "9B30FF")
                .Build();
    }

	public void ShowInterstitial()
	{
		// If the ad has not finished loading, nothing is shown on that game over.
		if(interstitial.IsLoaded())
		{
            Debug.Log("interstitial.IsLoaded");
            interstitial.Show();
		}
	}

	public void HandleInterstitialLoaded(object sender, EventArgs args)
	{
		print ("HandleInterstitialLoaded event received.");
	}

	public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		print("HandleInterstitialFailedToLoad event received with message: " + args.Message);
	}

	public void HandleInterstitialOpened(object sender, EventArgs args)
	{
		print("Handle Interstitial Opened event received");
	}

	void HandleInterstitialClosing(object sender, EventArgs args)
	{
		print("Handle Interstitial Closing event received");
	}

	public void HandleInterstitialClosed(object sender, EventArgs args)
	{
		print("Handle Interstitial Closed event received");
	}

	public void HandleInterstitialLeftApplication(object sender, EventArgs args)
	{
		print("HandleInterstitialLeftApplication event received");
	}

}
