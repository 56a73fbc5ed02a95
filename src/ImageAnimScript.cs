/*
 * Cycles a sprite through a serialized array, on either a SpriteRenderer or a UI Image as chosen
 * by the type field. PlayAnim caches the target component, picks a start index and restarts
 * AnimRoutine. The routine steps one sprite per animSpeed seconds, and after the last step it
 * shows sprite 0 for animDelay seconds. With autoPlay set, the animation restarts on every enable.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class ImageAnimScript : MonoBehaviour
{
    private enum Type { Sprite, Image };
    [SerializeField] private Type type;
    [SerializeField] private Sprite[] animSprites;

    private SpriteRenderer mainSpr;
    private Image mainImg;
    private int spritesCount, spriteIndex;

    /// <summary>
    /// The default animSpeed is 1/50, which is 0.02 seconds per sprite step.
    /// </summary>
    [SerializeField] float animSpeed = one_fiftieths, animDelay = 1f;
    const float one_fiftieths = 1f / 50f;
    WaitForSeconds animSpeedWait, animDelayWait;

    [SerializeField] bool autoPlay = true, randomSpr = true;

    // Use this for initialization
    void Start()
    {
        // Each wait object is built once and reused by every loop of AnimRoutine, so changing
        // animSpeed or animDelay after Start has no effect.
        animSpeedWait = new WaitForSeconds(animSpeed);
        animDelayWait = new WaitForSeconds(animDelay);
        if (autoPlay == true)
            PlayAnim();
    }
    void OnEnable()
    {
        // On the first activation OnEnable runs before Start, while the waits are still null; the
        // call from Start then restarts the routine with the real waits.
        if (autoPlay == true)
            PlayAnim();
    }

    public void PlayAnim()
    {
        if (type == Type.Sprite && mainSpr == null)
            mainSpr = GetComponent<SpriteRenderer>();

        if (type == Type.Image && mainImg == null)
            mainImg = GetComponent<Image>();

        spritesCount = animSprites.Length;
        // Range with int bounds excludes the upper bound, so with 4 sprites the random start is 0
        // or 1.
        if (randomSpr == true)
            spriteIndex = Random.Range(0, spritesCount - 2);
        else if (spriteIndex >= spritesCount - 1)
            spriteIndex = 0;
        // Stops any running loop first, so a repeated PlayAnim call leaves only one AnimRoutine
        // advancing the index.
        StopAllCoroutines();
        StartCoroutine(AnimRoutine());
    }

    void SetSpr()
    {
        if (type == Type.Sprite)
            mainSpr.sprite = animSprites[spriteIndex];
        else if(type == Type.Image)
            mainImg.sprite = animSprites[spriteIndex];
    }

    IEnumerator AnimRoutine()
    {
        while (true)
        {
            spriteIndex++;
            SetSpr();
            yield return animSpeedWait;

            // Example with 4 sprites starting at 0: it shows 1, 2, 3, then resets to 0 and holds
            // for animDelay before showing 1 again.
            if (spriteIndex >= spritesCount - 1)
            {
                spriteIndex = 0;
                SetSpr();
                yield return animDelayWait;
            }
        }
    }
}
