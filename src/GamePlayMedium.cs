/*
 * Runs one scene of 18-hole minigolf. FixedUpdate watches the ball's speed, shows the aiming
 * controls once the ball has rested, turns it while an aim button is held and swings the power
 * bar, and the power button's second press hits the ball. Entering the hole trigger scores the
 * hole, and after a delay NextHole moves the ball to the next start; after the last hole it ends
 * the round, may show an ad, and reports scores and achievements. The static currentHole is set by
 * MainMenu before the scene loads, and in normal play NextHole advances it, so it holds one past
 * the index of the hole in play. Ad removal is bought through Unibill and stored as showAds in
 * PlayerPrefs, which both this class and MainMenu read.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using System.Linq;

public class GamePlayMedium : MonoBehaviour {

    /// <summary>
    /// Par for each of the 18 holes, indexed like holeStarts; NextHole reads it before advancing
    /// currentHole.
    /// </summary>
    private int[] par = new int[] {2,2,2,2,2,2,2,2,2,2,2,2,2,2,2,2,2,2 };
    private float power;
    private float aimSpeedMultiplier;
    /// <summary>
    /// lastPos is where the ball last came to rest; powerFunction copies it to beforeLastPos just
    /// before a shot, so an out-of-bounds ball is put back where that shot was taken.
    /// </summary>
    private Vector3 lastPos;
    private Vector3 beforeLastPos;
    /// <summary>
    /// Time.time at which the ball last dropped to the slow-speed threshold; the controls come back
    /// 0.5 s after it.
    /// </summary>
    private float timeBallStopped;
    /// <summary>
    /// Shared across scene loads and written by MainMenu; in normal play it holds the index of the
    /// next hole to place, so while a hole is played it is one past that hole's index.
    /// </summary>
    public static int currentHole = 0;

    /// <summary>
    /// True between the first and second press of the power button.
    /// </summary>
    bool firstPowerClick;
    bool aimLeft;
    bool aimRight;

    bool startPowerBar = false;
    bool ballIsMoving;

    /// <summary>
    /// inHole stops the hole trigger from scoring twice, and stops terrain contact from counting as
    /// out of bounds, until NextHole clears it.
    /// </summary>
    bool inHole;
    bool outOfBounds;

    /// <summary>
    /// 1 once ad removal has been bought, read from the PlayerPrefs key showAds.
    /// </summary>
    private int showAds;

    //UI Elements

    public Image powerBar;
    public AudioClip inHoleSound;
    public AudioClip hitSound;

    private AudioSource audios;

    /// <summary>
    /// Units of power per second; at 40 the bar takes 2.5 s to go from 0 to 100.
    /// </summary>
    private float powerBarSpeed = 40.0f;
    private bool increasePowerBar = true;

    public Rigidbody ball;

    public GameObject gui;
    public GameObject scoreCard;
    public GameObject playAgainButton;
    public GameObject quitPanel;

    public Text totalScoreText;
    public Text scoreText;
    public Text parText;
    public Text holeNumberText;

    private int holeScore;
    private int totalScore;
    /// <summary>
    /// Strokes on the current hole, out-of-bounds penalties included; cleared when the ball drops.
    /// </summary>
    private int shotCount;

    /// <summary>
    /// Lifetime count of holes finished in one stroke, loaded from PlayerPrefs and saved back at
    /// the end of each round.
    /// </summary>
    private int aces;
    private int newAces;
    private int roundsCompleted;

    private int frontScore;
    private int backScore;

    private int attempts;

    public Camera main;
    public Camera aerial;
    private Camera holeCam;

    /// <summary>
    /// Indexed by hole like holeStarts; holeCam is picked from it for the hole in play.
    /// </summary>
    public Camera[] holeCameras;

    private GameObject[] holeStarts;

    /// <summary>
    /// Scorecard cells, slot i for hole index i; slot 17 is written, so at least eighteen are
    /// expected.
    /// </summary>
    public GameObject[] scoreTexts;

    private PurchasableItem[] items;

    public Button removeadsbutton;

    GameObject[] aimBlocks;

    string achievementAce = "ACHIEVEMENT_ACE_ID";
    string achievement5Aces = "ACHIEVEMENT_5_ACES_ID";
    string achievement10Aces = "ACHIEVEMENT_10_ACES_ID";
    string achievement25Aces = "ACHIEVEMENT_25_ACES_ID";
    string achievement50Aces = "ACHIEVEMENT_50_ACES_ID";
    string achievement100Aces = "ACHIEVEMENT_100_ACES_ID";

    string leaderboardMediumHighScores = "LEADERBOARD_MEDIUM_HIGH_SCORES_ID";
    string leaderboardAces = "LEADERBOARD_ACES_ID";
    string leaderboardRoundsCompleted = "LEADERBOARD_ROUNDS_COMPLETED_ID";

    void Start() {
        audios = GetComponent<AudioSource>();
        main.gameObject.SetActive(true);

        // Start uses currentHole as it stands; in normal play NextHole replaces holeCam when it
        // places each hole.
        holeCam = holeCameras[currentHole];

        aces = PlayerPrefs.GetInt("aces");
        newAces = aces;
        roundsCompleted = PlayerPrefs.GetInt("roundsCompleted");

        // GetInt returns 0 for a missing key, so ads stay on until a purchase is recorded.
        showAds = PlayerPrefs.GetInt("showAds");

        if (showAds == 1) {
            removeadsbutton.gameObject.SetActive(false);
        }

        aimBlocks = GameObject.FindGameObjectsWithTag("AimBlock");

        // Sorted by object name so each index maps to a hole in name order rather than in the
        // order the tag search returns.
        holeStarts = GameObject.FindGameObjectsWithTag("HoleStart").OrderBy(go => go.name).ToArray();

        Unibiller.onBillerReady += onBillerReady;
        Unibiller.onTransactionsRestored += onTransactionsRestored;
        Unibiller.onPurchaseFailed += onFailed;
        Unibiller.onPurchaseCompleteEvent += onPurchased;
        Unibiller.onPurchaseDeferred += onDeferred;

        Unibiller.Initialise();
        // items[0] is the product that RemoveAds buys.
        items = Unibiller.AllPurchasableItems;

        // Places the ball on the first hole by running NextHole after a 0.01 s delay rather than
        // inside Start.
        StartCoroutine(Wait(0.01f));
    }

    

    void onBillerReady(UnibillState state)
    {
    }

    void onTransactionsRestored(bool success)
    {
        Debug.Log("Transactions restored.");
    }

    void onPurchased(PurchaseEvent e)
    {
        // Only the purchase whose item id matches this literal switches ads off; any other
        // purchase is ignored.
        if (e.PurchasedItem.Id.ToString() == "904167449")
        {
            removeadsbutton.gameObject.SetActive(false);
            showAds = 1;
            PlayerPrefs.SetInt("showAds", 1);
        }
    }

    void onDeferred(PurchasableItem item)
    {
        Debug.Log("Purchase deferred blud: " + item.Id);
    }

    void onFailed(PurchaseFailedEvent e)
    {
        Debug.Log("Purchase failed: " + e.PurchasedItem.Id);

        Debug.Log(e.Reason);
    }

    public void RemoveAds()
    {
        // Buys the first purchasable item; onPurchased then decides by id whether ads are removed.
        Unibiller.initiatePurchase(items[0]);
    }


    void FixedUpdate()
    {

        // Escape reveals the quit panel by making its CanvasGroup visible and clickable; No hides
        // it again.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            quitPanel.GetComponent<CanvasGroup>().alpha = 1.0f;
            quitPanel.GetComponent<CanvasGroup>().blocksRaycasts = true;
        }

        // Keeps the remove-ads button hidden on every step after a purchase.
        if(showAds == 1){
            removeadsbutton.gameObject.SetActive(false);
        }

        //Aiming left or right
        if (ball.velocity.magnitude <= 0.5f)
        {
            // A Terrain contact during the shot is acted on only once the ball slows: the ball
            // returns to where the shot started and a penalty stroke is added.
            if(outOfBounds){
                ball.transform.position = beforeLastPos;
                shotCount++;
                outOfBounds = false;
            }

            // Records the stop time only on the first slow step after movement, so the 0.5 s wait
            // counts from when the ball slowed and not from each step.
            if (ballIsMoving)
            {
                timeBallStopped = Time.time;
                ballIsMoving = false;
            }
            if (Time.time > timeBallStopped + 0.5f)   //This is how long the program waits after the ball has stopped to recognise it's satopped.
            {
                // Saved as the start point for the next shot's out-of-bounds reset.
                lastPos = ball.transform.position;
                GUIState(true); //Turns GUI on
                ballIsMoving = false;
            }

        }

        // Any speed above 0.5 hides the controls and marks the ball as moving, which blocks aiming
        // and the power button.
        if (ball.velocity.magnitude > 0.5f)
        {
            ballIsMoving = true;
            GUIState(false);    //Turns off the GUI
        }

        // Rotation is in degrees per fixed step and speeds up while held: 0.005 is added each step
        // until the value passes 1.5, so it tops out at 1.505 after about 300 steps.
        if (aimLeft && !ballIsMoving)
        {
            ball.transform.Rotate(0, -aimSpeedMultiplier, 0);

            if (aimSpeedMultiplier <= 1.5f)
            {
                aimSpeedMultiplier += 0.005f;
            }
        }

        if (aimRight && !ballIsMoving)
        {
            ball.transform.Rotate(0, aimSpeedMultiplier, 0);

            if (aimSpeedMultiplier <= 1.5f)
            {
                aimSpeedMultiplier += 0.005f;
            }
        }

        // Releasing both buttons resets the ramp so the next turn starts slow; holding both turns
        // the ball both ways, and the turns cancel out.
        if (!aimLeft && !aimRight)
        {
            aimSpeedMultiplier = 0;
        }

        // Power sweeps up to 100, then back down to 0, and repeats until the ball is hit; each
        // bound can be overshot by one step before the direction flips on the next step.
        if (startPowerBar)
        {

            if (increasePowerBar && power < 100f)
            {
                power += powerBarSpeed * Time.deltaTime;
            }
            else if (increasePowerBar && power >= 100f)
            {
                increasePowerBar = false;
            }
            else if (!increasePowerBar && power > 0f)
            {
                power -= powerBarSpeed * Time.deltaTime;
            }
            else if (!increasePowerBar && power <= 0f)
            {
                increasePowerBar = true;
            }
        }

        // fillAmount takes 0 to 1, so power 50 shows a half-full bar.
        powerBar.fillAmount = power / 100;     //Gets the value of the power and applies it to the fill amount in the power bar.

    }


    //////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////

    //When power button is pressed
    public void powerFunction() //This Function is Called from an Event on the power button
    {
        // Ignored while the ball moves. The first press starts the bar; the second saves the rest
        // position for out-of-bounds resets, fires the shot and stops the bar.
        if (!ballIsMoving)
        {
            if (firstPowerClick == true)
            {
                firstPowerClick = false;
                beforeLastPos = lastPos;
                hitBall();
                startPowerBar = false;
            }
            else
            {
                firstPowerClick = true;
                startPowerBar = true;
            }
        }
    }


    private void hitBall() //Called from the powerFunction function
    {
        audios.PlayOneShot(hitSound, 10f);
        // Force grows linearly with power along the ball's facing, which aiming sets: power 50
        // gives 5000.
        ball.AddRelativeForce(Vector3.forward * power * 100);
        ballIsMoving = true;
        // Clearing power empties the bar for the next shot.
        power = 0;
        shotCount++;
        scoreText.text = shotCount.ToString();

    }

    void OnCollisionEnter(Collision collision)
    {
        // Only flags the ball; FixedUpdate does the reset once it slows.
        if(!inHole && collision.gameObject.tag == "Terrain"){
            outOfBounds = true;
        }

    }

    void OnTriggerEnter(Collider col)
    {

        if (!inHole)
        {
            if (col.gameObject.tag == "Hole")
            {
                Debug.Log(currentHole);
                audios.PlayOneShot(inHoleSound, 10f);
                inHole = true;

                // Practice mode skips all scoring, but shotCount is still cleared and the next
                // setup still runs.
                if (MainMenu.practiceModebool == false)
                {
                    scoreCard.SetActive(true);
                    holeScore = shotCount;
                    // currentHole is one past the hole just played, so values 1 to 9 are the first
                    // nine holes: hole index 8 gives 9 and adds to frontScore, while index 9 gives
                    // 10 and adds to backScore.
                    if (currentHole < 10)
                    {
                        frontScore += holeScore;
                    }
                    else
                    {
                        backScore += holeScore;
                    }

                    // A one-stroke hole counts as an ace; the total is saved to PlayerPrefs only
                    // when the round ends.
                    if (holeScore == 1)
                    {
                        aces++;
                    }

                    // The cell is currentHole - 1 for the same reason; a currentHole of 0 goes to
                    // the last cell, 17, instead of index -1.
                    if (currentHole == 0)
                    {
                        scoreTexts[17].GetComponent<Text>().text = holeScore.ToString();
                    }
                    else
                    {
                        scoreTexts[currentHole - 1].GetComponent<Text>().text = holeScore.ToString();
                    }
                    totalScore = totalScore + holeScore;
                    totalScoreText.text = totalScore.ToString();
                }
                
                shotCount = 0;   //Reset shot counter

                // Leaves the ball in the hole for 2.5 s before NextHole moves it.
                StartCoroutine(Wait(2.5f));
                
            }

        }
    }


    //////////////////////////////////////////////////////////////

    //When the ball has stopped
    void GUIState(bool state)               //Called from if (ball.velocity.magnitude <= 0.5)
    {
        // Shows or hides the shot controls and the aim-marker meshes together.
        gui.gameObject.SetActive(state);

        foreach (GameObject aimBlock in aimBlocks)
        {
            aimBlock.GetComponent<MeshRenderer>().enabled = state;
        }
    }

    public void aimLeftfnc(bool on)
    {
        aimLeft = on;
    }

    public void aimRightfnc(bool on)
    {
        aimRight = on;
    }

    /// <summary>
    /// Clears the scorecard and the total, then starts a new round; currentHole was reset to 0 at
    /// round end, so NextHole places hole index 0.
    /// </summary>
    public void playAgain()
    {
        foreach(GameObject go in scoreTexts){
            go.GetComponent<Text>().text = string.Empty;
        }

        totalScoreText.text = string.Empty;
        totalScore = 0;

        playAgainButton.SetActive(false);
        scoreCard.SetActive(false);
        StartCoroutine(Wait(0.01f));
    }


    /// <summary>
    /// Delays NextHole by the given time; Start, playAgain and the hole trigger all move on through
    /// it.
    /// </summary>
    IEnumerator Wait(float seconds)     //Called from the above function
    {
        yield return new WaitForSeconds(seconds);
        NextHole();
    }


    private void NextHole()     //Called from the above function
    {
        // Returns to the main camera view for each new hole.
        main.gameObject.SetActive(true);
        holeCam.gameObject.SetActive(false);
        aerial.gameObject.SetActive(false);
        // Clearing inHole re-arms the hole trigger and terrain detection.
        inHole = false;
        ball.velocity = Vector3.zero;

        // Practice keeps the chosen hole: the ball goes back to its start each time and
        // currentHole is not advanced, so the number shown is currentHole + 1.
        if(MainMenu.practiceModebool == true){
            ball.position = holeStarts[currentHole].transform.position;
            ball.rotation = holeStarts[currentHole].transform.rotation;
            holeNumberText.text = (currentHole + 1).ToString();
            parText.text = par.ElementAt(currentHole).ToString();
            scoreText.text = "0";
        }else{

            // Places the hole at currentHole and then advances it: from 0, holeStarts[0] is used
            // and currentHole becomes 1.
            if(currentHole <18){
                parText.text = par[currentHole].ToString();
                ball.position = holeStarts[currentHole].transform.position;
                ball.rotation = holeStarts[currentHole].transform.rotation;
                holeCam = holeCameras[currentHole];
                currentHole++;
                scoreCard.SetActive(false);
            }else{
                // At 18 the round is over: the count of rounds rises, currentHole wraps to 0 for
                // playAgain, an ad may play, and scores and totals are reported and saved.
                roundsCompleted++;
                currentHole=0;

                // Ads stop once 100 rounds are finished, as well as after a purchase.
                if(showAds == 0 && roundsCompleted < 100){
                    ShowOptions options = new ShowOptions();
                    options.resultCallback = result => {
                        //Please don't granted teh player reward
                    };
                    Advertisement.Show(null, options);
                }
                SubmitScores();
                playAgainButton.SetActive(true);

                PlayerPrefs.SetInt("roundsCompleted", roundsCompleted);
                PlayerPrefs.SetInt("aces", aces);
            }

            // Checked against the already advanced currentHole: 8 or 17 initializes the ad
            // service, and 10 shows an ad.
            if(showAds == 0 && roundsCompleted < 100){
                if(currentHole == 8 || currentHole == 17){
                if (Advertisement.isSupported) { // If runtime platform is supported...
                    Advertisement.Initialize ("UNITY_ADS_GAME_ID", false); // ...initialize.
                } else {
                    Debug.Log ("Platform not supported");
                }
            }else if(currentHole == 10){
                    ShowOptions options = new ShowOptions();
                    options.resultCallback = result => {
                        //Please don't granted teh player reward
                    };
                    Advertisement.Show(null, options);
            }
            }
            

            // After advancing, currentHole equals the 1-based number of the hole just placed; at
            // round end it reads 0.
            holeNumberText.text = currentHole.ToString();
            scoreText.text = "0";
        }
        
    }

    public void SubmitScores()
    {
        // Reports only when signed in; otherwise nothing is sent.
        if (Social.localUser.authenticated == true) // If logged in
        {


            Social.ReportScore(totalScore, leaderboardMediumHighScores, success =>
            {
                // A failed report is retried once, as the answer may come later. attempts is one field
                // shared by all three reports and is never reset. After 20 failed retries in total,
                // retrying stops for the rest of this scene.
                if (success == false && attempts < 20)
                {
                    Social.ReportScore(totalScore, leaderboardMediumHighScores, success1 =>
                    {
                        if (success1)
                        {
                            success = true;
                        }
                        else
                        {
                            attempts++;
                        }
                    });
                }
            });

            Social.ReportScore(aces, leaderboardAces, success =>
            {
                if (success == false && attempts < 20)
                {
                    Social.ReportScore(aces, leaderboardAces, success1 =>
                    {
                        if (success1)
                        {
                            success = true;
                        }
                        else
                        {
                            attempts++;
                        }
                    });
                }
            });

            Social.ReportScore(roundsCompleted, leaderboardRoundsCompleted, success =>
            {
                if (success == false && attempts < 20)
                {
                    Social.ReportScore(roundsCompleted, leaderboardRoundsCompleted, success1 =>
                    {
                        if (success1)
                        {
                            success = true;
                        }
                        else
                        {
                            attempts++;
                        }
                    });
                }
            });


            // The 100-aces achievement gets aces as its progress value, so 37 aces reports 37.0;
            // the others report 100 once their count is reached. Each failed report is retried
            // once with no further handling.
            if (aces >= 1)
            {
                Social.ReportProgress(achievementAce, 100.0, (bool success) =>
                {
                    if (!success)
                    {
                        Social.ReportProgress(achievementAce, 100.0, (bool success1) =>
                        {
                        });
                    }
                });

                Social.ReportProgress(achievement100Aces, aces, (bool success) =>
                {
                    if (!success)
                    {
                        Social.ReportProgress(achievement100Aces, aces, (bool success1) =>
                        {
                        });
                    }
                });
            }

            if (aces >= 5)
            {
                Social.ReportProgress(achievement5Aces, 100.0, (bool success) =>
                {
                    if (!success)
                    {
                        Social.ReportProgress(achievement5Aces, 100.0, (bool success1) =>
                        {
                        });
                    }
                });
            }

            if (aces >= 10)
            {
                Social.ReportProgress(achievement10Aces, 100.0, (bool success) =>
                {
                    if (!success)
                    {
                        Social.ReportProgress(achievement10Aces, 100.0, (bool success1) =>
                        {
                        });
                    }
                });
            }

            if (aces >= 25)
            {
                Social.ReportProgress(achievement25Aces, 100.0, (bool success) =>
                {
                    if (!success)
                    {
                        Social.ReportProgress(achievement25Aces, 100.0, (bool success1) =>
                        {
                        });
                    }
                });
            }

            if (aces >= 50)
            {
                Social.ReportProgress(achievement50Aces, 100.0, (bool success) =>
                {
                    if (!success)
                    {
                        Social.ReportProgress(achievement50Aces, 100.0, (bool success1) =>
                        {
                        });
                    }
                });
            }


        }
    }

    public void home()
    {
        Application.LoadLevel(0);
    }

    public void Yes()
    {
        Application.Quit();
    }

    public void No()
    {
        // Hides the quit panel again and stops it from catching clicks.
        quitPanel.GetComponent<CanvasGroup>().alpha = 0;
        quitPanel.GetComponent<CanvasGroup>().blocksRaycasts = false;
    }

    public void showScorecard()
    {
        if (scoreCard.activeSelf == true)
        {
            scoreCard.SetActive(false);
        }
        else
        {
            scoreCard.SetActive(true);
        }
    }

    public void switchCamera()
    {
        // Cycles from main to aerial, to the hole camera, and back to main; if none is active,
        // nothing changes.
        if (main.gameObject.activeSelf)
        {
            main.gameObject.SetActive(false);
            aerial.gameObject.SetActive(true);
            holeCam.gameObject.SetActive(false);
        }
        else if (aerial.gameObject.activeSelf)
        {
            main.gameObject.SetActive(false);
            aerial.gameObject.SetActive(false);
            holeCam.gameObject.SetActive(true);
        }
        else if (holeCam.gameObject.activeSelf)
        {
            main.gameObject.SetActive(true);
            aerial.gameObject.SetActive(false);
            holeCam.gameObject.SetActive(false);
        }

    }


}
