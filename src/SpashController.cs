/*
 * Runs the first scene's startup. It sets input and frame-rate options, starts an async load of
 * build index 1 with activation held back, runs DataManager.Init, then releases the activation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;

public class SpashController : MonoBehaviour 
{
	/// <summary>
	/// Assigned in ShowLogo; StartGame needs it set first.
	/// </summary>
	AsyncOperation sceneLoader;
    public static SpashController _instance;
    public static bool isViewedAds;


    void Awake()
    {
        _instance = this;
        Input.multiTouchEnabled = false;
        Application.targetFrameRate = 60;
        
    }
	// Use this for initialization
	void Start () 
	{

		StartCoroutine(ShowLogo());

	}
	
    public void StartGame()
    {
        sceneLoader.allowSceneActivation = true;

    }
    public IEnumerator ShowLogo()
    {
		
		// Loading begins before DataManager.Init, but the scene cannot switch until StartGame sets
		// allowSceneActivation.
		sceneLoader = SceneManager.LoadSceneAsync (1);
		sceneLoader.allowSceneActivation = false;
        DataManager.Init();

        yield return new WaitForSeconds(0f);
       
		StartGame ();
		yield return 0;


    }
    

}
