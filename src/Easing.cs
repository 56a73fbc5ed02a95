/*
 * Pairs an EaseAnimator2D mode with a Graph curve and a rate. The one-argument constructor
 * defaults these to Graph.Pow and 2, and the four static presets use it for their modes.
 */
using UnityEngine;

public struct Easing {
    public EaseAnimator2D ease;
    public Graph graph;
    public float rate;
    public Easing(EaseAnimator2D e, Graph g, float r) {
        ease = e;
        graph = g;
        rate = r;
    }
    public Easing(EaseAnimator2D e) {
        ease = e;
        graph = Graph.Pow;
        rate = 2;
    }
    /// <summary>
    /// Each getter builds a new struct value, so editing a returned preset's fields leaves later
    /// presets unchanged.
    /// </summary>
    public static Easing linear {
        get {
            return new Easing(EaseAnimator2D.Linear);
        }
    }
    public static Easing easeIn {
        get {
            return new Easing(EaseAnimator2D.EaseIn);
        }
    }
    public static Easing easeOut {
        get {
            return new Easing(EaseAnimator2D.EaseOut);
        }
    }
    public static Easing easeInOut {
        get {
            return new Easing(EaseAnimator2D.EaseInOut);
        }
    }
}
