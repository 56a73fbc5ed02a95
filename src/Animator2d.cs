/*
 * Animates a UI or scene object's position, scale, RectTransform size and Image alpha through
 * coroutines on this MonoBehaviour. Each public start method bumps animationId, starts one of the
 * COROUTINES routines, stores the Coroutine under that id and returns the id for StopAnimation.
 * The routines count remaining time down from animationTime, pass the remaining fraction through
 * ProgressFactorWithTime and write target − delta × factor, so factor 1 is the start and 0 the
 * target. When a routine ends it starts the optional finishRoutine on this same component, which
 * lets callers chain steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Animator2d : MonoBehaviour
{

    /// <summary>
    /// Null on non-UI objects; moves then fall back to transform.localPosition and ResizeBy refuses
    /// to run.
    /// </summary>
    private RectTransform rTransform;
    /// <summary>
    /// Read by FadeToValue, so FadeTo needs an Image on the same GameObject.
    /// </summary>
    private Image image;

    /// <summary>
    /// Last id handed out; the first call returns 1 and ids are not reused.
    /// </summary>
    private int animationId;
    /// <summary>
    /// Entries leave the map only through StopAnimation or StopAllAnimations, not when an animation
    /// finishes on its own.
    /// </summary>
    private Dictionary<int, Coroutine> coroutines = new Dictionary<int, Coroutine>();

    private void Awake()
    {
        rTransform = gameObject.GetComponent<RectTransform>();
        image = gameObject.GetComponent<Image>();
    }

    /// <summary>
    /// Рассчитать значение для проресса анимации
    /// </summary>
    static float FactorEaseInOut(float factor, float rate, Graph graph)
    {
        // Splits the range at 0.5 and joins an ease-out half to an ease-in half, meeting at 0.5.
        // With Normal and rate 2, factor 0.25 gives 0.25 × 0.5 = 0.125, and factor 0.75 gives
        // (0.75 + 1) × 0.5 = 0.875.
        if (factor < 0.5f)
        {
            factor *= 2;
            return FactorEaseOut(factor, rate, graph) * 0.5f;
        }
        else
        {
            factor = factor * 2 - 1;
            return (FactorEaseIn(factor, rate, graph) + 1) * 0.5f;
        }
    }

    /// <summary>
    /// Рассчитать значение для проресса анимации
    /// </summary>
    static float FactorEaseOut(float factor, float rate, Graph graph)
    {
        // rate is the exponent, and rate 1 makes every graph linear; Sqrt and Circle use 1/rate.
        // At rate 2 and factor 0.5, Normal gives 0.25, Sqrt 1 − √0.5 ≈ 0.29 and Circle 1 − √0.75 ≈
        // 0.13.
        switch (graph)
        {
            case Graph.Normal:
                return Mathf.Pow(factor, rate);
            case Graph.Sqrt:
                return 1 - Mathf.Pow(1 - factor, 1 / rate);
            case Graph.Circle:
                return 1 - Mathf.Pow(1 - Mathf.Pow(factor, rate), 1 / rate);
            default:
                return factor;
        }
    }

    /// <summary>
    /// Рассчитать значение для проресса анимации
    /// </summary>
    static float FactorEaseIn(float factor, float rate, Graph graph)
    {
        // Mirrors FactorEaseOut. At rate 2 and factor 0.5, Normal gives 0.75, so a move driven by
        // it has covered only 25% at half time and speeds up toward the end.
        switch (graph)
        {
            case Graph.Normal:
                return 1 - Mathf.Pow(1 - factor, rate);
            case Graph.Sqrt:
                return Mathf.Pow(factor, 1 / rate);
            case Graph.Circle:
                return Mathf.Pow(1 - Mathf.Pow(1 - factor, rate), 1 / rate);
            default:
                return factor;
        }
    }

    /// <summary>
    /// Расчет точки в пути Безье
    /// </summary>
    Vector3 CalculateBezierPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
    {
        // Cubic Bézier in Bernstein form: t = 0 returns p0, t = 1 returns p3, and t = 0.5 returns
        // (p0 + 3·p1 + 3·p2 + p3) / 8.
        float u = 1 - t;
        float tt = t * t;
        float uu = u * u;
        float uuu = uu * u;
        float ttt = tt * t;

        Vector3 p = uuu * p0;
        p += 3 * uu * t * p1;
        p += 3 * u * tt * p2;
        p += ttt * p3;

        return p;
    }

    /// <summary>
    /// Остановить все анимации
    /// </summary>
    public void StopAllAnimations()
    {
        // This also stops any finishRoutine already started from this component, because those run
        // as its coroutines too.
        StopAllCoroutines();
        coroutines.Clear();
    }

    /// <summary>
    /// Остановить анимацию по id
    /// </summary>
    public void StopAnimation(int animId)
    {
        // animId must still be in the map, because the dictionary indexer throws for an unknown or
        // already stopped id.
        StopCoroutine(coroutines[animId]);
        coroutines.Remove(animId);
    }

    /// <summary>
    /// Переместить в указанную точку
    /// </summary>
    public int MoveTo(Vector3 targetPosition, float animationTime, Easing easing = new Easing(), IEnumerator finishRoutine = null)
    {
        animationId++;

        // StartCoroutine runs MoveToPosition up to its first yield right away, so the start
        // position is read now and not on the next frame.
        var rtn = StartCoroutine(MoveToPosition(targetPosition, animationTime, easing, finishRoutine));

        coroutines.Add(animationId, rtn);
        return animationId;
    }

    /// <summary>
    /// Переместить на указанную дельту
    /// </summary>
    public int MoveBy(Vector3 deltaPosition, float animationTime, Easing easing = new Easing(), IEnumerator finishRoutine = null)
    {
        animationId++;

        // The delta is applied in the same space that MoveToPosition uses: anchoredPosition3D for
        // UI and localPosition otherwise.
        Vector3 startPosition = rTransform != null ? rTransform.anchoredPosition3D : transform.localPosition;

        var rtn = StartCoroutine(MoveToPosition(startPosition + deltaPosition, animationTime, easing, finishRoutine));
        coroutines.Add(animationId, rtn);

        return animationId;
    }

    /// <summary>
    /// Изменить масштаб до указанного значения
    /// </summary>
    public int ScaleTo(float targetScale, float animationTime, Easing easing = new Easing(), IEnumerator finishRoutine = null)
    {
        return ScaleTo(new Vector3(targetScale, targetScale, targetScale), animationTime, easing, finishRoutine);
    }

    /// <summary>
    /// Изменить масштаб до указанного значения
    /// </summary>
    public int ScaleTo(Vector3 targetScale, float animationTime, Easing easing = new Easing(), IEnumerator finishRoutine = null)
    {
        animationId++;

        var rtn = StartCoroutine(ScaleToValue(targetScale, animationTime, easing, finishRoutine));
        coroutines.Add(animationId, rtn);

        return animationId;
    }

    /// <summary>
    /// Изменить масштаб на указанное значение
    /// </summary>
    public int ScaleBy(Vector3 deltaScale, float animationTime, Easing easing = new Easing(), IEnumerator finishRoutine = null)
    {
        animationId++;

        // The target is fixed at call time, so (1, 1, 0) added to a scale of (1, 1, 1) animates to
        // (2, 2, 1).
        var rtn = StartCoroutine(ScaleToValue(transform.localScale + deltaScale, animationTime, easing, finishRoutine));
        coroutines.Add(animationId, rtn);

        return animationId;
    }

    /// <summary>
    /// Изменить размер высоты и ширины до указанного значения
    /// </summary>
    public int ResizeTo(Size targetSize, float animationTime, Easing easing = new Easing(), IEnumerator finishRoutine = null)
    {
        animationId++;

        var rtn = StartCoroutine(ResizeToValue(targetSize, animationTime, easing, finishRoutine));
        coroutines.Add(animationId, rtn);

        return animationId;
    }

    /// <summary>
    /// Изменить размер высоты и ширины на указанное значение
    /// </summary>
    public int ResizeBy(Size deltaSize, float animationTime, Easing easing = new Easing(), IEnumerator finishRoutine = null)
    {
        // Returns -1 without using an id. ResizeTo has no such check, but ResizeToValue reads
        // rTransform, so ResizeTo needs a UI object as well.
        if (rTransform == null)
        {
            Log.Red("ResizeBy is usable for UI objects only");
            return -1;
        }
        animationId++;
        // The size comes from rect, the laid-out size, so a 100×50 rect with a delta of (20, 0)
        // targets 120×50.
        Size currentSize = new Size(rTransform.rect.width, rTransform.rect.height);
        var rtn = StartCoroutine(ResizeToValue(currentSize + deltaSize, animationTime, easing, finishRoutine));
        coroutines.Add(animationId, rtn);

        return animationId;
    }

    /// <summary>
    /// Изменить прозрачность до указанного значения
    /// </summary>
    public int FadeTo(float targetAlpha, float animationTime, Easing easing = new Easing(), IEnumerator finishRoutine = null)
    {
        animationId++;

        var rtn = StartCoroutine(FadeToValue(targetAlpha, animationTime, easing, finishRoutine));
        coroutines.Add(animationId, rtn);

        return animationId;
    }


    /// <summary>
    /// Takes the remaining-time fraction and returns the share of the delta still left to cover. An
    /// ease value outside the three cases gives linear motion.
    /// </summary>
    public static float ProgressFactorWithTime(float factor, Easing easing)
    {
        switch (easing.ease)
        {
            case EaseAnimator2D.EaseIn:
                return FactorEaseIn(factor, easing.rate, easing.graph);
            case EaseAnimator2D.EaseOut:
                return FactorEaseOut(factor, easing.rate, easing.graph);
            case EaseAnimator2D.EaseInOut:
                return FactorEaseInOut(factor, easing.rate, easing.graph);
            default:
                return factor;
        }
    }

    #region COROUTINES

    IEnumerator MoveToPosition(Vector3 targetValue, float animationTime, Easing easing,  IEnumerator finishRoutine)
    {
        Vector3 position = rTransform != null ? rTransform.anchoredPosition3D : transform.localPosition;
        Vector3 deltaValue = targetValue - position;

        // Zero time jumps to the target and waits one frame. restTime then starts at 0, so the
        // loop and its division are skipped and finishRoutine still starts.
        if (animationTime == 0)
        {
            if (rTransform != null)
                rTransform.anchoredPosition3D = targetValue;
            else
                transform.localPosition = targetValue;

            yield return null;
        }

        float restTime = animationTime;
        while (restTime > 0)
        {
            // Time is subtracted before the first write, so the first frame already shows
            // progress.
            restTime -= Time.deltaTime;

            // Clamping makes the last factor ProgressFactorWithTime(0), which is 0 for every curve
            // here when rate is positive, so the object ends exactly on the target.
            if (restTime < 0)
                restTime = 0;

            // A 1 s linear move from x 0 to x 100 has restTime 0.7 after 0.3 s, so x = 100 − 100 ×
            // 0.7 = 30.
            float factor = ProgressFactorWithTime((restTime / animationTime), easing);
            if (rTransform != null)
                rTransform.anchoredPosition3D = targetValue - deltaValue * factor;
            else
                transform.localPosition = targetValue - deltaValue * factor;

            yield return null;
        }

        // The chained routine is not recorded in coroutines, so StopAnimation with this
        // animation's id does not reach it.
        if (finishRoutine != null)
            StartCoroutine(finishRoutine);
    }

    IEnumerator ScaleToValue(Vector3 targetValue, float animationTime, Easing easing, IEnumerator finishRoutine)
    {

        Vector3 deltaValue = targetValue - transform.localScale;

        if (animationTime == 0)
        {
            transform.localScale = targetValue;
            yield return null;
        }

        float restTime = animationTime;
        while (restTime > 0)
        {
            restTime -= Time.deltaTime;
            if (restTime < 0)
                restTime = 0;
            float factor = ProgressFactorWithTime((restTime / animationTime), easing);
            transform.localScale = targetValue - deltaValue * factor;
            yield return null;
        }

        if (finishRoutine != null)
            StartCoroutine(finishRoutine);
    }

    IEnumerator ResizeToValue(Size targetValue, float animationTime, Easing easing, IEnumerator finishRoutine)
    {

        Size deltaValue = targetValue - new Size(rTransform.rect.width, rTransform.rect.height);

        if (animationTime == 0)
        {
            // Adding the gap between the wanted and the current rect size to sizeDelta changes the
            // rect by exactly that gap whatever the anchors are; for stretched anchors, writing
            // sizeDelta directly would not give that size.
            rTransform.sizeDelta += new Vector2(targetValue.width - rTransform.rect.width, targetValue.height - rTransform.rect.height);
            yield return null;
        }

        float restTime = animationTime;
        while (restTime > 0)
        {
            restTime -= Time.deltaTime;

            if (restTime < 0)
                restTime = 0;

            float factor = ProgressFactorWithTime((restTime / animationTime), easing);
            Size newSize = targetValue - deltaValue * factor;
            rTransform.sizeDelta += new Vector2(newSize.width - rTransform.rect.width, newSize.height - rTransform.rect.height);

            yield return null;

        }

        if (finishRoutine != null)
            StartCoroutine(finishRoutine);
    }

    IEnumerator FadeToValue(float targetValue, float animationTime, Easing easing, IEnumerator finishRoutine)
    {

        // The colour is copied once, so only alpha animates and RGB is held at its start value for
        // the whole fade.
        Color _mColor = image.color;

        float deltaValue = targetValue - _mColor.a;

        if (animationTime == 0)
        {
            _mColor.a = targetValue;
            image.color = _mColor;
            yield return null;
        }

        float restTime = animationTime;
        while (restTime > 0)
        {
            restTime -= Time.deltaTime;
            if (restTime < 0)
                restTime = 0;

            float factor = ProgressFactorWithTime((restTime / animationTime), easing);
            // A fade from alpha 1 to 0 has a delta of −1, so factor 0.25 gives alpha 0.25.
            _mColor.a = targetValue - deltaValue * factor;

            image.color = _mColor;

            yield return null;
        }

        if (finishRoutine != null)
            StartCoroutine(finishRoutine);
    }

    #endregion
}
