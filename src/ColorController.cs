/*
 * Tints the background sprite briefly on each FlashBG call: a coroutine sets flashColor, waits
 * flashTime seconds (0.05 by default) and then restores normalColor.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Flashes the background when a weapon hits the circle.
/// </summary>
public class ColorController : MonoBehaviour
{
    public static ColorController instance;

    [SerializeField] SpriteRenderer background;
    [SerializeField] Color normalColor = new Color(1f, 1f, 1f);
    [SerializeField] Color flashColor = new Color(0.85f, 0.85f, 0.85f);
    [SerializeField] float flashTime = 0.05f;

    void Awake()
    {
        instance = this;
    }

    public void FlashBG()
    {
        StartCoroutine(Flash());
    }

    IEnumerator Flash()
    {
        background.color = flashColor;
        // When flashes overlap, each one restores normalColor as its own wait ends.
        yield return new WaitForSeconds(flashTime);
        background.color = normalColor;
    }
}
