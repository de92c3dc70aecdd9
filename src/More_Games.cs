/*
 * Drives the menu overlays in scene 0, a more-games panel, an info panel and a rate-us panel, each
 * shown over a shared dark backdrop. Showing and hiding go through short coroutines that play the
 * panel animation and wait 0.5 s before toggling objects, and Escape closes whichever panel is
 * open or opens the more-games panel when none is.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Diagnostics;


public class More_Games : MonoBehaviour {

	public GameObject MoreGamesPanel;
	public GameObject BlackTransferentPanel;
	public static More_Games instance;


	public GameObject infoPanel;
	Animator infoAnim;

    public GameObject rateUsPanel;
    Animator rateAnim;

    void Start () 
	{
		instance = this;

		
        // The Animators are fetched only in scene 0, and the info and rate-us coroutines use them,
        // so those work only there.
        if ( Application.loadedLevel == 0)
        {
			rateAnim = rateUsPanel.GetComponent<Animator>();
			rateAnim.enabled = false;

            infoAnim = infoPanel.GetComponent<Animator>();
            infoAnim.enabled = true;
        }

	}
	
	// Update is called once per frame
	void Update ()
	{
        if (Application.loadedLevel == 0 && Input.GetKeyUp(KeyCode.Escape))
        {
            // Escape order: close the external more-games ad first, else open the more-games panel
            // if nothing shows, else close more-games, then info, then rate-us.
            if (CustomMoreGames.instance.MoreGamesShown)
            {
                CustomMoreGames.instance.CloseAd();
            }
            else
            {
                if (!MoreGamesPanel.activeInHierarchy && !infoPanel.activeInHierarchy && !rateUsPanel.activeInHierarchy)
                {
                    StartCoroutine(MorePanelActive());
                }
                else
                {
                    if (MoreGamesPanel.activeInHierarchy)
                    {
                        StartCoroutine(MorePanelInactive());
                    }
                    else
                    {
                        if (!MoreGamesPanel.activeInHierarchy && infoPanel.activeInHierarchy && !rateUsPanel.activeInHierarchy)
                        {
                            StartCoroutine(InfoPanelInactive());
                        }
                        else
                        {
                            if (rateUsPanel.activeInHierarchy)
                            {
                                StartCoroutine(RateUsPanelInActive());
                            }
                        }
                    }
                }
            }
        
        }
    }

    
    public void CloseRateUsPanel()
    {
        StartCoroutine(RateUsPanelInActive());
    }

	IEnumerator RateUsPanelActive()
	{
		BlackTransferentPanel.SetActive(true);
		rateAnim.enabled = true;
		rateAnim.Play("GameOverPanelIN");
		rateUsPanel.SetActive(true);
		yield return new WaitForSeconds(0.5f);
	}

	IEnumerator RateUsPanelInActive()
	{
		rateAnim.Play("GameOverPanelOut");
		yield return new WaitForSeconds(0.5f);
		rateUsPanel.SetActive(false);
		BlackTransferentPanel.SetActive(false);
	}

	IEnumerator MorePanelActive()
	{
		BlackTransferentPanel.SetActive(true);
		MoreGamesPanel.SetActive(true);
		yield return new WaitForSeconds(0.5f);
	}

	IEnumerator MorePanelInactive()
	{
		// Resets RingisLoadingAdShown before the panel hides.
		PlayerPrefs.SetInt("RingisLoadingAdShown", 0);

		yield return new WaitForSeconds(0.5f);
		MoreGamesPanel.SetActive(false);
		BlackTransferentPanel.SetActive(false);
	}

	public void MoreOk()
	{
        
        if (Application.loadedLevel == 0)
        {
            StartCoroutine(MorePanelInactive());
        }
		// Runs in any scene, while the panel is closed only in scene 0.
		CustomMoreGames.instance.ShowMoreGames();
	}

	public void MoreClose()
	{
		StartCoroutine(MorePanelInactive());
		// Kill runs right after the coroutine starts, so only its first step, the PlayerPrefs
		// write, happens before the process ends.
		Process.GetCurrentProcess().Kill();

	}

	public void OnMoreClicked()
	{
		MoreOk();

	}

	public void InfoPanelAcive()
	{
		StartCoroutine(InfoPanelActive());
	}

	public void ShowRateUs()
	{
		StartCoroutine(RateUsPanelActive());
	}

	public void InfoPanelInActive()
	{
		StartCoroutine(InfoPanelInactive());
	}

	IEnumerator InfoPanelActive()
	{
		BlackTransferentPanel.SetActive(true);
		infoAnim.enabled = true;
		infoAnim.Play("GameOverPanelIN");
		infoPanel.SetActive(true);
		yield return new WaitForSeconds(0.5f);
	}

	IEnumerator InfoPanelInactive()
	{
		infoAnim.Play("GameOverPanelOut");
		yield return new WaitForSeconds(0.5f);
		infoPanel.SetActive(false);
		BlackTransferentPanel.SetActive(false);
	}

}
