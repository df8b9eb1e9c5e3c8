/*
 * Drives the menu scene: it signs in through Play Games, wires up the Unibill purchase that
 * removes ads, and shows or hides each panel by setting its CanvasGroup's alpha and
 * blocksRaycasts. The player picks a course, whose number SelectMode stores as a scene index. Then
 * LoadNormal or practiceHole writes the static mode flag and starting hole that the gameplay
 * classes read, and loads that scene.
 */
using UnityEngine;
using UnityEngine.UI;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;

public class MainMenu : MonoBehaviour {

    /// <summary>
    /// Read by GamePlayMedium to skip scoring and keep replaying one hole.
    /// </summary>
    public static bool practiceModebool = false;

    public bool loggedIn;

    public GameObject loginPanel;
    public GameObject recordsPanel;
    public GameObject quitPanel;
    public GameObject selectModePanel;
    public GameObject selectCoursePanel;
    public GameObject holesPanel;

    public Button loginButton;
    public Button close;
    public Button removeadsbutton;

    /// <summary>
    /// Scene index loaded for play; set by SelectMode and 0 until then.
    /// </summary>
    public int course;

    private PurchasableItem[] items;

    private int showAds;

    void Start() {
        // Activate makes Play Games the Social backend, which showLeaderboards relies on when it
        // casts Social.Active.
        PlayGamesPlatform.Activate();
        Social.localUser.Authenticate(success =>
        {
            if (success)
            {
                Debug.Log("You've successfully logged in");
            }
            else
            {
                Debug.Log("Login failed for some reason");
            }
        });

        Unibiller.onBillerReady += onBillerReady;
        Unibiller.onTransactionsRestored += onTransactionsRestored;
        Unibiller.onPurchaseFailed += onFailed;
        Unibiller.onPurchaseCompleteEvent += onPurchased;
        Unibiller.onPurchaseDeferred += onDeferred;

        Unibiller.Initialise();
        course = 0;

        items = Unibiller.AllPurchasableItems;

        // A missing key reads as 0, which means ads are on.
        showAds = PlayerPrefs.GetInt("showAds");

        if (showAds == 1)
        {
            removeadsbutton.gameObject.SetActive(false);
        }


    }


    void onBillerReady(UnibillState state)
    {
    }

    void onTransactionsRestored(bool success)
    {
    }

    void onPurchased(PurchaseEvent e)
    {
        // Same id check as in the gameplay scene; both write the same PlayerPrefs key, so a
        // purchase here also hides the button there.
        if (e.PurchasedItem.Id.ToString() == "904167449")
        {
            removeadsbutton.gameObject.SetActive(false);
            showAds = 1;
            PlayerPrefs.SetInt("showAds", 1);
        }
    }

    void onDeferred(PurchasableItem item)
    {
    }

    void onFailed(PurchaseFailedEvent e)
    {
    }

    public void RemoveAds()
    {
        // Buys the first item that Unibill lists.
        Unibiller.initiatePurchase(items[0]);
    }


    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            quitPanel.GetComponent<CanvasGroup>().alpha = 1.0f;
            quitPanel.GetComponent<CanvasGroup>().blocksRaycasts = true;
        }

        // The button is hidden again on every frame while a purchase is recorded.
        if (showAds == 1)
        {
            removeadsbutton.gameObject.SetActive(false);
        }

    }


    public void Play()
    {
        selectCoursePanel.GetComponent<CanvasGroup>().alpha = 1.0f;
        selectCoursePanel.GetComponent<CanvasGroup>().blocksRaycasts = true;
    }

    /// <summary>
    /// Stores the chosen course and swaps the course panel for the mode panel.
    /// </summary>
    public void SelectMode(int courseSelected)
    {
        course = courseSelected;
        selectModePanel.GetComponent<CanvasGroup>().alpha = 1.0f;
        selectModePanel.GetComponent<CanvasGroup>().blocksRaycasts = true;


        selectCoursePanel.GetComponent<CanvasGroup>().alpha = 0;
        selectCoursePanel.GetComponent<CanvasGroup>().blocksRaycasts = false;
    }

    public void LoadNormal()
    {
        // Normal play starts both gameplay classes at hole 0; GamePlayMedium's NextHole advances
        // from there.
        practiceModebool = false;
        GamePlayEasy.currentHole = 0;
        GamePlayMedium.currentHole = 0;
        Application.LoadLevel(course);
    }

    public void Practice()
    {
        holesPanel.GetComponent<CanvasGroup>().alpha = 1.0f;
        holesPanel.GetComponent<CanvasGroup>().blocksRaycasts = true;

        selectModePanel.GetComponent<CanvasGroup>().alpha = 0;
        selectModePanel.GetComponent<CanvasGroup>().blocksRaycasts = false;

    }

    public void Rate()
    {
        Application.OpenURL("market://details?id=com.evtavik.minigolf");
    }

    public void More()
    {
        Application.OpenURL("market://search?q=pub:belneDex");
    }

    public void Records()
    {
        // A signed-out player gets the login panel instead of the records.
        if (Social.localUser.authenticated == false)
        {
            loginPanel.GetComponent<CanvasGroup>().alpha = 1.0f;
            loginPanel.GetComponent<CanvasGroup>().blocksRaycasts = true;
        }
        else if (Social.localUser.authenticated == true)
        {
            recordsPanel.GetComponent<CanvasGroup>().alpha = 1.0f;
            recordsPanel.GetComponent<CanvasGroup>().blocksRaycasts = true;
        }
    }

    public void Yes()
    {
        Application.Quit();
    }

    public void No()
    {
        Close();
    }

    public void showLeaderboards()
    {
        ((PlayGamesPlatform)Social.Active).ShowLeaderboardUI();
    }

    public void showAchievements()
    {
        Social.ShowAchievementsUI();
    }

    public void Quit()
    {
        Application.Quit();
    }

    /// <summary>
    /// Hides every panel, so No and SignIn both use it as a general back action.
    /// </summary>
    public void Close()
    {
        loginPanel.GetComponent<CanvasGroup>().alpha = 0;
        loginPanel.GetComponent<CanvasGroup>().blocksRaycasts = false;

        recordsPanel.GetComponent<CanvasGroup>().alpha = 0;
        recordsPanel.GetComponent<CanvasGroup>().blocksRaycasts = false;

        quitPanel.GetComponent<CanvasGroup>().alpha = 0;
        quitPanel.GetComponent<CanvasGroup>().blocksRaycasts = false;

        selectModePanel.GetComponent<CanvasGroup>().alpha = 0;
        selectModePanel.GetComponent<CanvasGroup>().blocksRaycasts = false;

        selectCoursePanel.GetComponent<CanvasGroup>().alpha = 0;
        selectCoursePanel.GetComponent<CanvasGroup>().blocksRaycasts = false;

        holesPanel.GetComponent<CanvasGroup>().alpha = 0;
        holesPanel.GetComponent<CanvasGroup>().blocksRaycasts = false;
    }

    public void SignIn()
    {
        Social.localUser.Authenticate(success =>
        {
            if (success)
            {
                Debug.Log("You've successfully logged in");
            }
            else
            {
                Debug.Log("Login failed for some reason");
            }
        });
        // Close runs at once and does not wait for the sign-in result.
        Close();
    }

    /// <summary>
    /// hole is the hole index that the practice scene will place and repeat; GamePlayMedium shows
    /// it as hole + 1.
    /// </summary>
    public void practiceHole(int hole)
    {
        GamePlayEasy.currentHole = hole;
        GamePlayMedium.currentHole = hole;
        practiceModebool = true;
        Application.LoadLevel(course);
    }

}
