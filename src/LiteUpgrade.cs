/*
 * Overlay message urging the player to get the full game from their platform's store. Prompt opens
 * the overlay and calls Initialize, which stops the inherited auto-close timer, shows the store
 * button for the current platform and sets the matching text. VisitStore opens the store and
 * closes the overlay.
 */
using UnityEngine;

public class LiteUpgrade : MessageMenu{
    public static bool lite = true;

    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }

    public void Initialize() {
        autoCloseTimer.Stop();

        bool ios = Application.platform == RuntimePlatform.IPhonePlayer;

        // storeButtons[0] serves iOS and storeButtons[1] every other platform.
        storeButtons[0].gameObject.SetActive(ios);
        storeButtons[1].gameObject.SetActive(!ios);

        string target = string.Empty;

        if (ios) {
            target = "Thanks for playing\nsnipe show Lite!\n\nVisit the app store to get the full game!";
        } else {
            target = "Thanks for playing\nsnipe show Lite!\n\nVisit the play store to get the full game!";
        }

        transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text = target;
    }

    public UnityEngine.UI.Button[] storeButtons;

    public void VisitStore() {
        OpenStore();
        Close();
    }

    public static void Prompt() {
        LiteUpgrade upgrade = MenuControl.sharedMenu.OverlayMenu("LiteUpgrade").GetComponent<LiteUpgrade>();
        upgrade.Initialize();
    }

    public static void OpenStore() {
        // Every platform other than iPhone, the editor included, opens the Google Play listing.
        bool ios = Application.platform == RuntimePlatform.IPhonePlayer;

        if (ios) {
            Application.OpenURL("https://itunes.apple.com/us/app/snipe-show/idYOUR_APP_STORE_ID?ls=1&mt=8");
        } else {
            Application.OpenURL("http://play.google.com/store/apps/details?id=com.zenvotro.snipeshow");
        }
    }
}
