/*
 * Promo subscreen: the title screen activates it through Launch, the promo button opens the store
 * link with the system URL handler, and back hides it and hands control back to the stored title
 * screen.
 */
using UnityEngine;

public class LegoMovieGamePromo : MonoBehaviour {

    TitleScreen titleScreen;

    public string appStoreLink = "https://itunes.apple.com/app/idYOUR_APP_ID";

    public void Launch(TitleScreen titleScreen)
    {
        this.titleScreen = titleScreen;
        gameObject.SetActive(true);
    }

    public void OnPromoButtonPressed()
    {
        Application.OpenURL(appStoreLink);
    }

    public void OnBackButtonPressed()
    {
        gameObject.SetActive(false);
        titleScreen.ReturnFromSubscreen();
    }
}
