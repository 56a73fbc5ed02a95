/*
 * Runs the weapon shop screen. Each weapon button shows the weapon's sprite only once that weapon
 * is owned, and the button's frame sprite and tint show whether it is locked, equipped or being
 * viewed. Ownership is read from DataManager.allGuns using each entry's 1-based globalIndex, while
 * the button arrays, sprite arrays and weapons.arrows are all indexed by shop slot. FirstOpen lays
 * out the full state; after that, GunBtnTouched repaints only the newly touched and previously
 * viewed buttons, tracked through lastIndex. Update disables purchase pack buttons whose
 * PlayerPrefs keys exist.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class WeaponsUIController : MonoBehaviour
{
    DataManager dm;

    public static WeaponsUIController _instance;

    [SerializeField]
    Weapons weapons;

    //get main icon
    [SerializeField]
    Image weaponMainIcon;
    [SerializeField]
    public Image[] weaponBtnImg;
    [SerializeField]
    public Image[] weaponBtnIcon;
    [SerializeField]
    public Sprite[] weaponSpr;
    [SerializeField]
    Sprite btnInactiveSpr;
    [SerializeField]
    Sprite btnActiveSpr;
    [SerializeField]
    Sprite btnViewSpr;
    [SerializeField]
    Material weaponMainMat;

    /// <summary>
    /// Slot currently shown in the large icon. OnEnable runs before Start, so this already equals
    /// the equipped skin when Start calls FirstOpen.
    /// </summary>
    int curTouchWeaponIndex;

    public int videoWatched;
    public Transform watchRewardBtn;

    int num;

    public Text remainTextVideo;
    public Image remainImgVideo;
    public Text[] remainTextBoss;
    public Image[] remainImgBoss;

    //pack
    public GameObject pack1;
    public GameObject pack2;
    public GameObject pack3;
    public GameObject pack4;

    void Awake() {
        _instance = this;
    }

    void Start()
    {
        dm = DataManager.instance;



        //load gun icon
        for (int i = 0; i < 80; i++)
        {
            if (dm.allGuns[weapons.arrows[i].globalIndex - 1] > 0)
            {
                weaponBtnIcon[i].sprite = weaponSpr[i];
            }
        }

        FirstOpen();
        // On the first run this stores the inspector value of videoWatched; on later runs the
        // saved count is loaded instead.
        if(!PlayerPrefs.HasKey("RewardWatched"))
        {
            PlayerPrefs.SetInt("RewardWatched", videoWatched);
        }
        else
        {
            videoWatched = PlayerPrefs.GetInt("RewardWatched");
        }
        
        _instance.videoWatched = PlayerPrefs.GetInt("RewardWatched");

        curTouchWeaponIndex = DataManager.instance.curSkin;

    }

    public void GunBtnTouched(int index)
    {
      
        curTouchWeaponIndex = index;
       
        
        // Hides the large icon by scaling it to zero; IconWeaponAnimation grows it back to 0.8
        // over 0.2 seconds.
        weaponMainIcon.transform.localScale = new Vector3(0, 0, 0);
        
        //change color from touch
        UpdateBtns(index);
    }

    void OnEnable()
    {
        curTouchWeaponIndex = DataManager.instance.curSkin;
    }

    public void UpdateTextInfo(){
        remainTextVideo.text = StartUIController.instance.videoKnifeUnlocked + "/16 KNIVES UNLOCKED";
        // Dividing by 16.0f keeps the fill fractional, so 8 unlocked gives 0.5. The boss bars
        // below use 32, and both boss displays get the same values, so those arrays need two
        // entries.
        remainImgVideo.fillAmount = (StartUIController.instance.videoKnifeUnlocked / 16.0f);

        for (int i = 0; i < 2; i++)
        {
            remainTextBoss[i].text = StartUIController.instance.bossKnifeUnlocked + "/32 KNIVES UNLOCKED";
            remainImgBoss[i].fillAmount = (StartUIController.instance.bossKnifeUnlocked / 32.0f);
        }

        

    }

    void Update()
    {
        //pack info
        if(PlayerPrefs.HasKey("Pack1")){
            pack1.GetComponent<Button>().interactable = false;
        }
        if(PlayerPrefs.HasKey("Pack2")){
            pack2.GetComponent<Button>().interactable = false;
        }
        if(PlayerPrefs.HasKey("Bigpack")){
            pack3.GetComponent<Button>().interactable = false;
        }
        if(PlayerPrefs.HasKey("UnlockAll")){
            pack4.GetComponent<Button>().interactable = false;
            pack3.GetComponent<Button>().interactable = false;
            pack2.GetComponent<Button>().interactable = false;
            pack1.GetComponent<Button>().interactable = false;
        }
    }

    public void IconWeaponAnimation()
    {
        weaponMainIcon.transform.DOScale(0.8f, 0.2f);
    }

    public void FirstOpen()
    {
        // Loops over allGuns.Count slots and indexes weapons.arrows and the button arrays by the
        // same i, so those arrays must be at least that long.
        for (int i = 0; i < dm.allGuns.Count; i++)
        {
            if (dm.allGuns[weapons.arrows[i].globalIndex - 1] > 0)
            {
                weaponBtnIcon[i].sprite = weaponSpr[i];
            }

            // A locked slot gets the inactive frame unless it is being viewed. An owned slot gets
            // the white view frame when viewed, the active frame when equipped, and otherwise the
            // view frame tinted with uiColor.
            if (dm.allGuns[weapons.arrows[i].globalIndex - 1] == 0) {
                if (curTouchWeaponIndex == i)
                {
                    weaponBtnImg[i].sprite = btnViewSpr;
                    weaponBtnImg[i].color = Color.white;
                    weaponMainIcon.sprite = weaponSpr[i];
                }
                else
                {
                    weaponBtnImg[i].sprite = btnInactiveSpr;
                    weaponBtnImg[i].color = Color.white;
                }

                
            }
            else
            {
                if (curTouchWeaponIndex == i)
                {
                    weaponBtnImg[i].sprite = btnViewSpr;
                    weaponBtnImg[i].color = Color.white;
                    weaponMainIcon.sprite = weaponSpr[i];
                    // lastIndex is only set when the viewed slot is owned; otherwise it keeps its
                    // previous value, which is 0 at first.
                    lastIndex = i;
                }

                else if (dm.curSkin == i)
                {
                    weaponBtnImg[i].sprite = btnActiveSpr;
                    weaponBtnImg[i].color = Color.white;
                }
                else
                {
                    weaponBtnImg[i].sprite = btnViewSpr;
                    weaponBtnImg[i].color = weapons.uiColor;
                }
            }
                
        }

        weaponMainIcon.SetNativeSize();
    }

    int lastIndex;

    void UpdateBtns(int index)
    {
        if (dm.allGuns[weapons.arrows[index].globalIndex - 1] > 0)
        {
            weaponBtnIcon[index].sprite = weaponSpr[index];
        }

        // Repaints only when the selection moved. The touched button becomes the white view frame,
        // and the previous one returns to the tinted view frame if owned or to the inactive frame
        // if locked.
        if (curTouchWeaponIndex != lastIndex)
        {
            if (dm == null)
            {
                dm = DataManager.instance;
            }

            weaponBtnImg[curTouchWeaponIndex].sprite = btnViewSpr;
            weaponBtnImg[curTouchWeaponIndex].color = Color.white;
            if (dm.allGuns[weapons.arrows[lastIndex].globalIndex - 1] > 0)
            {
                weaponBtnImg[lastIndex].sprite = btnViewSpr;
                weaponBtnImg[lastIndex].color = weapons.uiColor;
            }
            else
            {
                weaponBtnImg[lastIndex].sprite = btnInactiveSpr;
                weaponBtnImg[lastIndex].color = Color.white;
            }
         
            lastIndex = curTouchWeaponIndex;
        }

        // Copies the button's icon sprite, so a locked weapon shows whatever icon its button
        // already has rather than the weapon sprite.
        weaponMainIcon.sprite = weaponBtnIcon[index].sprite;
        weaponMainIcon.SetNativeSize();
    }

}
