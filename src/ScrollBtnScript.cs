/*
 * Gives a UI button a press effect. On pointer down it quickly scales the listed transforms to
 * scaleOffset, and on pointer up it springs them back to 1 with an elastic ease.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class ScrollBtnScript : MonoBehaviour, IPointerDownHandler, IPointerUpHandler 
{
    [SerializeField]
    Transform[] objectsToScale;
    [SerializeField]
    float scaleOffset;
    Button btn;
    // Use this for initialization
    void Start()
    {
        // Cached once here; PressObjects reads it, so pointer events before Start would find it
        // null.
        btn = GetComponent<Button>();
    }
    public void OnPointerDown(PointerEventData evd)
    {
        PressObjects();
    }
    public void OnPointerUp(PointerEventData evd)
    {
        ReleaseObjects();
    }

    public void Click()
    {
        Log.Green("! CLICK !");
    }

    /// <summary>
    /// A non-interactable button skips the press scale. DOKill(false) stops running tweens without
    /// completing them, so the release spring is cut off mid-way.
    /// </summary>
    void PressObjects()
    {
        if (!btn.interactable)
        {
            return;
        }
        for (int i = 0; i < objectsToScale.Length; i++)
        {
            objectsToScale[i].DOKill(false);
            objectsToScale[i].DOScale(scaleOffset, 0.1f);
        }
    }

    /// <summary>
    /// Runs even when the button is not interactable; 0.4 s OutElastic with amplitude 2.
    /// </summary>
    public void ReleaseObjects()
    {
        for (int i = 0; i < objectsToScale.Length; i++)
        {
            objectsToScale[i].DOScale(1f, 0.4f).SetEase(Ease.OutElastic, 2f);
        }
    }

}
