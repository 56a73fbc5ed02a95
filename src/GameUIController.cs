/*
 * Drives the in-game HUD. At start the level label shows the regular or challenge level, and the
 * score label is refreshed every frame from score. In the row of weapon icons, SetWeapons shows
 * one white icon per throw and UpdateWeapons darkens them as throws are used.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameUIController : MonoBehaviour {
	public static GameUIController instance;

	public Image[] remainKnife;

	[SerializeField]
	Text weaponsCountTextText;
	[SerializeField]
	Color fadeColor;

    public Text levelText;
    public Text scoreText;

	public int score;
    public Image[] starImage;

    void Awake() {
		if (instance == null) { instance = this; }
	}
    // Use this for initialization
    void Start()
    {

        if (!StartUIController.instance.isChallenge)
        {
            levelText.text = DataManager.instance.curLvl.ToString();
        }
        else
        {
            levelText.text = DataManager.instance.curChallengeLvl.ToString();
        }

    }
    void Update()
    {
        scoreText.text = score.ToString();
    }

    // setup indicate weapon's index
    public void CenterWeapons(float y) {
		float f = (y / 5f); 
		int newH = (int)(1136 * f);
	}

	// setup remaind weapons
	public void SetWeapons(int i) {
		for (int j = 0; j < remainKnife.Length; j++) {
			remainKnife[j].gameObject.SetActive(false);
		}

		for (int j = 0; j < i; j++) {
			remainKnife[j].gameObject.SetActive(true);

			remainKnife[j].color = new Color (1f, 1f, 1f, 1f);
		}
	}

    public void ShowHideWeapons(int i)
    {
    }
	// update remained weapon
	public void UpdateWeapons(int i) {
		// Called with the count after the decrement, so with 5 throws the first tap darkens
		// remainKnife[4] and the last tap darkens remainKnife[0].
		remainKnife[i].color = new Color(0f, 0f, 0f);
	}
}
