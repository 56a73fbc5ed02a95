using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The target circle: picks its sprite for each stage and, on boss stages (every fifth), which
/// boss it is.
/// </summary>
public class CircleController : MonoBehaviour
{
    public static CircleController _instance;

    /// <summary>
    /// Boss names by boss number: 1-16 normal, 17-24 rare, 25-32 legendary.
    /// </summary>
    public enum CircleType
    {
        Apple = 1,
        Orange,
        Lemon,
        Melon,
        Cherry,
        Peach,
        Plum,
        Pear,
        Coconut,
        Pumpkin,
        Donut,
        Cookie,
        Pizza,
        Cheese,
        Barrel,
        Clock,
        Knight,
        Samurai,
        Viking,
        Ninja,
        Gladiator,
        Archer,
        Spartan,
        Pirate,
        Dragon,
        Phoenix,
        Griffin,
        Hydra,
        Kraken,
        Minotaur,
        Cerberus,
        Basilisk
    }

    public bool isBoss;
    public int bossChance;

    public Image[] shieldImg;
    public SpriteRenderer flashSprite;

    [SerializeField] Sprite[] circleSprites;
    [SerializeField] Sprite[] bossSprites;

    SpriteRenderer circleSprite;

    void Awake()
    {
        _instance = this;
        circleSprite = GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// In a challenge the boss follows the challenge level, so challenges go through the bosses
    /// in order; otherwise the boss is random.
    /// </summary>
    public void RandomSprite(int level, int challengeLevel)
    {
        isBoss = level % 5 == 0;

        if (isBoss)
        {
            if (StartUIController.instance.isChallenge)
            {
                bossChance = ((challengeLevel - 1) % 32) + 1;
            }
            else
            {
                bossChance = UnityEngine.Random.Range(1, 33);
            }

            circleSprite.sprite = bossSprites[bossChance - 1];

            for (int i = 0; i < shieldImg.Length; i++)
            {
                shieldImg[i].transform.localScale = Vector3.one;
            }
        }
        else
        {
            circleSprite.sprite = circleSprites[UnityEngine.Random.Range(0, circleSprites.Length)];
        }
    }
}
