/*
 * Controls one thrown weapon: Shot switches on its physics and trail, and OnTriggerEnter2D decides
 * what each contact does. Hitting a circle while in flight sticks the weapon to it, adds a point
 * and pulses the circle. Hitting another weapon in flight, or any obstacle, knocks the weapon away
 * in a spinning fall and reports the hit. Coins are collected on contact whether or not the weapon
 * is in flight. Each outcome calls into GameController, and all contacts are ignored while it
 * reports a level change.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class Weapon : MonoBehaviour
{

    GameController gc;
    [SerializeField]
    Rigidbody2D rb;
    [HideInInspector]
    public Transform tr;
    [SerializeField]
    TrailRenderer trail;
    [SerializeField]
    ParticleSystem parts;

    SpriteRenderer sr;

    /// <summary>
    /// True only between Shot and the first blocking hit. Weapon and circle contacts are ignored
    /// once it is false, but obstacle contacts are not.
    /// </summary>
    bool active;

    /// <summary>
    /// Set when the weapon sticks to a circle, so that a later obstacle hit can detach it before
    /// the fall tween.
    /// </summary>
    bool paranted;

    /// <summary>
    /// Base direction of the knock-away fall. It is scaled by 1000 when used, so the default drops
    /// the weapon 10 units. The sideways nudge is written into this field, so the nudge stays on
    /// the instance.
    /// </summary>
    public Vector3 pushDownVector = new Vector3(0, -0.01f, 0);

    /// <summary>
    /// With FastBeyond360, the z value of 1480 degrees is applied as a full spin of about four
    /// turns rather than the shortest path.
    /// </summary>
    public Vector3 rotVector = new Vector3(0, 0, 1480);

    public int score;

    public static Weapon _instance;

    private void Awake() {
        sr = GetComponent<SpriteRenderer>();
        _instance = this;
    }

    void Start()
    {
        gc = GameController.instance;
        
        tr = transform;
       
    }

    public void SetupWeapon(Color color)
    {
       
        trail.startColor = color;
        trail.endColor = new Color(color.r, color.g, color.b, 0);

        // The module is a handle onto the particle system, so setting enabled and color writes
        // through without reassigning it. The gradient keeps the weapon colour throughout and
        // fades alpha from 1 to 0 over each particle's life.
        var col = parts.colorOverLifetime;
        col.enabled = true;
        Gradient grad = new Gradient();
        grad.SetKeys(new GradientColorKey[] { new GradientColorKey(color, 0f), new GradientColorKey(color, 1.0f) }, new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0f, 1.0f) });

        col.color = grad;
    }

    //weapon shot
    public void Shot()
    {
        active = true;
        rb.simulated = true;
        trail.gameObject.SetActive(true);
    }

    //flash spr color
    void FlashColor(float t){
        // Shows the circle's flash overlay at 40% alpha; EndFlash clears it back to alpha 0 after
        // t seconds.
        Color alphaColor = new Color(1f, 1f, 1f, 0.4f);     
        CircleController._instance.flashSprite.color = alphaColor;
        StartCoroutine(EndFlash(t));
    }

    IEnumerator EndFlash(float t) { 
        yield return new WaitForSeconds(t);
        CircleController._instance.flashSprite.color = new Color(1f, 1f, 1f, 0f);      
    }

    //spr scale
    void OnSpriteHit(float t){
        // Shrinks the circle to 95% over t; NormalSprite then waits t and scales it back to 1 over
        // another t.
        CircleController._instance.transform.DOScale(new Vector3(0.95f, 0.95f, 0.95f), t);
        StartCoroutine(NormalSprite(t));        
    }

    IEnumerator NormalSprite(float t) {
        yield return new WaitForSeconds(t);
        CircleController._instance.transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), t);
    }

    //collider
    private void OnTriggerEnter2D(Collider2D other)
    {

        int layer = other.gameObject.layer;

        if (!gc.isChangeLvl) {

            //weapon
            if(layer == Layers.Weapon && active)
            {
                GameController.instance.isWeaponHit = true;
              
                active = false;
                rb.simulated = false;
                if(StartUIController.instance.isVibration==1)
                Handheld.Vibrate();
              
                // Nudges the fall sideways, away from the other object, by a random 0.005 to 0.01,
                // which the ×1000 scale turns into 5 to 10 units.
                if (other.transform.position.x > tr.position.x)
                {
                    pushDownVector.x -= Random.Range(0.005f, 0.01f);
                }
                else
                {
                    pushDownVector.x += Random.Range(0.005f, 0.01f);

                }
                trail.gameObject.SetActive(false);
                parts.gameObject.SetActive(true);
                gc.WeaponOnWeapon();
                tr.DOMove(tr.position + pushDownVector * 1000, 4f).SetEase(Ease.OutBack);
                tr.DORotate(rotVector, 4f, RotateMode.FastBeyond360).SetEase(Ease.OutBack);
                FlashColor(0.005f);                


            }
            //wall
            else if (layer == Layers.Obstacle)
            {
                GameController.instance.isWeaponHit = true;
                active = false;
                rb.simulated = false;
                if(StartUIController.instance.isVibration==1)
                Handheld.Vibrate();
                
                // Unparents first so the fall tween runs in world space instead of following the
                // circle.
                if (paranted)
                {
                    tr.parent = null;
                }
                if (other.transform.position.x > tr.position.x)
                {
                    pushDownVector.x -= Random.Range(0.005f, 0.01f);
                }
                else
                {
                    pushDownVector.x += Random.Range(0.005f, 0.01f);

                }
                trail.gameObject.SetActive(false);
                parts.gameObject.SetActive(true);
                gc.WeaponOnWeapon();
                tr.DOMove(tr.position + pushDownVector * 1000, 4f).SetEase(Ease.OutBack);
                tr.DORotate(rotVector, 4f, RotateMode.FastBeyond360).SetEase(Ease.OutBack);
                FlashColor(0.005f);
                
            }
            //coin
            else if (layer == Layers.Coin)
            {
                gc.WeaponOnCoin();
                other.gameObject.SetActive(false);
            }
            //goldencoin
            else if(layer == 12){
                gc.WeaponOnGoldenCoin();
                other.gameObject.SetActive(false);
            }
            //circle
            else if (layer == Layers.Circle && active)
            {
                // Parenting to the circle makes the weapon turn with it; paranted lets a later
                // obstacle hit undo this.
                tr.parent = other.transform;
                paranted = true;
                gc.WeaponOnCircle();
                trail.gameObject.SetActive(false);
                parts.gameObject.SetActive(true);
                active = false;              
                FlashColor(0.005f);
                GameUIController.instance.score++;
                OnSpriteHit(0.005f);

            }
        }
        
    }

   
}
