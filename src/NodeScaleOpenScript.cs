/*
 * Each time the object is enabled, it snaps to openScale and then tweens back to scale 1 over
 * openSpeed seconds with an OutBack ease.
 */
using UnityEngine;
using DG.Tweening;

public class NodeScaleOpenScript : MonoBehaviour
{

    [SerializeField]
    private Vector3 openScale = new Vector3(0.9f, 0.9f, 0.9f);
    [SerializeField]
    private float openSpeed = 0.2f;

    void Awake()
    {
        
    }

    void OnEnable()
    {
        this.transform.localScale = openScale;
        this.transform.DOScale(1, openSpeed).SetEase(Ease.OutBack);
    }


}
