/*
 * Serializable group of UINode entries, with an autoplay flag and a controller tag.
 */
using System;
using UnityEngine;
using DG.Tweening;
[Serializable]
public class AnimNode
{

    public UINode[] nodes;

    public bool autoPlay;
    public UIAnimController.AnimNodeTag tag;
}
