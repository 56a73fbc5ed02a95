/*
 * Keeps the settings screen's sound, music and vibration toggle knobs in line with stored state:
 * Start places each knob directly, and the Move methods tween it when a toggle changes. A knob at
 * local x 79 means off (muted, or vibration 0) and at -79 means on. The vibration knob also swaps
 * sprites, index 1 for off and index 0 for on. Sound and music state is only read from
 * DataManager, while vibration is flipped here on StartUIController and saved to PlayerPrefs.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class SettingController : MonoBehaviour
{

    public Transform soundButtonImage;
    public Transform musicButtonImage;
    public Transform vibrationButtonImage;
    public Sprite[] vibrationBtnSprite;
    /// <summary>
    /// Set in Awake to the instance that woke most recently, so it is only usable once a settings
    /// object exists.
    /// </summary>
    public static SettingController _instance;
    // Use this for initialization
    void Awake() {
        _instance = this;
    }
    void Start()
    {
        if (DataManager.instance.soundMute)
        {
            soundButtonImage.localPosition = new Vector3(79, 0.0f, 0);
        }
        else {
            soundButtonImage.localPosition = new Vector3(-79, 0.0f, 0);

        }
        if (DataManager.instance.musicMute)
        {
            musicButtonImage.localPosition = new Vector3(79, 0.0f, 0);


        }
        else {
            musicButtonImage.localPosition = new Vector3(-79, 0.0f, 0);

        }
        // GetInt returns 0 for a missing key, so a first run shows vibration as off until the key
        // is written.
        if (PlayerPrefs.GetInt("Vibration") == 0)
        {
            vibrationButtonImage.localPosition = new Vector3(79, 0.0f, 0);
            vibrationButtonImage.GetComponent<Image>().sprite = vibrationBtnSprite[1];

        }
        else
        {
            vibrationButtonImage.localPosition = new Vector3(-79, 0.0f, 0);
            vibrationButtonImage.GetComponent<Image>().sprite = vibrationBtnSprite[0];
        }



    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Reads the mute flag without changing it, so the knob only lands on the right side if the
    /// flag already holds the new state when this is called; the 0.1 second tween starts from
    /// wherever the knob is now.
    /// </summary>
    public void SoundMove()
    {
        if (DataManager.instance.soundMute)
        {
            soundButtonImage.DOLocalMove(new Vector3(79, 0.0f, 0), 0.1f);

        }
        else {
            soundButtonImage.DOLocalMove(new Vector3(-79, 0.0f, 0), 0.1f);

        }

    }
    public void MusicMove()
    {

        if (DataManager.instance.musicMute)
        {
            musicButtonImage.DOLocalMove(new Vector3(79, 0.0f, 0), 0.1f);


        }
        else
        {
            musicButtonImage.DOLocalMove(new Vector3(-79, 0.0f, 0), 0.1f);

        }
    }

    /// <summary>
    /// Unlike the sound and music handlers, this flips the setting itself and saves it under the
    /// key Start reads, so the next Start shows the same side and sprite.
    /// </summary>
    public void VibrationMove()
    {
        if (StartUIController.instance.isVibration == 1)
        {
            vibrationButtonImage.DOLocalMove(new Vector3(79, 0.0f, 0), 0.1f);
            StartUIController.instance.isVibration = 0;
            PlayerPrefs.SetInt("Vibration", StartUIController.instance.isVibration);
            vibrationButtonImage.GetComponent<Image>().sprite = vibrationBtnSprite[1];

        }
        else
        {
            vibrationButtonImage.DOLocalMove(new Vector3(-79, 0.0f, 0), 0.1f);
            StartUIController.instance.isVibration = 1;
            PlayerPrefs.SetInt("Vibration", StartUIController.instance.isVibration);
            vibrationButtonImage.GetComponent<Image>().sprite = vibrationBtnSprite[0];
        }



    }
}
