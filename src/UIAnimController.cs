/*
 * Drives tag-grouped UI entrance and exit tweens on RectTransforms with DOTween. Each AnimNodes
 * entry carries an autoPlay flag, a tag and a list of UINode settings. Start plays every autoPlay
 * group once, and PlayTag plays every group whose tag matches; both use the same per-node logic. A
 * node's type decides its target: AddOffset moves the node by its offset, ToOffset moves it to the
 * offset taken as an absolute anchored position, and FromOffset snaps it out by the offset and
 * tweens it back to where it was.
 */
using UnityEngine;
using DG.Tweening;

public class UIAnimController : MonoBehaviour
{

    public enum AnimNodeTag
    {
        Udefined,
        Start,
        Store,
        ToGame,
        FromGame
    }

    public enum AnimType
    {
        AddOffset,
        ToOffset,
        FromOffset
    }

    public AnimNode[] AnimNodes;

    /// <summary>
    /// Scratch target reused for every node. DOAnchorPos receives the Vector2 by value, so
    /// overwriting it for the next node does not change tweens already started.
    /// </summary>
    Vector2 nodeNewPos = Vector2.zero;

    private void Start()
    {
        for (int i = 0; i < AnimNodes.Length; i++)
        {
            if (AnimNodes[i].autoPlay)
            {
                for (int j = 0; j < AnimNodes[i].nodes.Length; j++)
                {
                    // Example with anchoredPosition (0, 100) and offsetPos (0, -500): FromOffset
                    // jumps to (0, -400) and tweens back to (0, 100), AddOffset tweens to (0,
                    // -400), and ToOffset tweens to (0, -500).
                    if (AnimNodes[i].nodes[j].type == AnimType.FromOffset)
                    {
                        nodeNewPos.x = AnimNodes[i].nodes[j].node.anchoredPosition.x;
                        nodeNewPos.y = AnimNodes[i].nodes[j].node.anchoredPosition.y;
                        AnimNodes[i].nodes[j].node.anchoredPosition += AnimNodes[i].nodes[j].offsetPos;
                        AnimNodes[i].nodes[j].node.DOAnchorPos(nodeNewPos, AnimNodes[i].nodes[j].speed).SetEase(AnimNodes[i].nodes[j].ease).SetDelay(AnimNodes[i].nodes[j].delay);
                    }
                    else if (AnimNodes[i].nodes[j].type == AnimType.AddOffset)
                    {
                        nodeNewPos.x = AnimNodes[i].nodes[j].node.anchoredPosition.x + AnimNodes[i].nodes[j].offsetPos.x;
                        nodeNewPos.y = AnimNodes[i].nodes[j].node.anchoredPosition.y + AnimNodes[i].nodes[j].offsetPos.y;
                        AnimNodes[i].nodes[j].node.DOAnchorPos(nodeNewPos, AnimNodes[i].nodes[j].speed).SetEase(AnimNodes[i].nodes[j].ease).SetDelay(AnimNodes[i].nodes[j].delay);
                    }
                    else if (AnimNodes[i].nodes[j].type == AnimType.ToOffset)
                    {
                        nodeNewPos.x = AnimNodes[i].nodes[j].offsetPos.x;
                        nodeNewPos.y = AnimNodes[i].nodes[j].offsetPos.y;
                        AnimNodes[i].nodes[j].node.DOAnchorPos(nodeNewPos, AnimNodes[i].nodes[j].speed).SetEase(AnimNodes[i].nodes[j].ease).SetDelay(AnimNodes[i].nodes[j].delay);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs every group with a matching tag, not just the first. Positions are read at call time,
    /// so replaying FromOffset or AddOffset while an earlier tween is still moving the node starts
    /// from its current mid-tween position.
    /// </summary>
    public void PlayTag(AnimNodeTag tag)
    {
        for (int i = 0; i < AnimNodes.Length; i++)
        {
            if (AnimNodes[i].tag == tag)
            {
                for (int j = 0; j < AnimNodes[i].nodes.Length; j++)
                {
                    if (AnimNodes[i].nodes[j].type == AnimType.FromOffset)
                    {
                        nodeNewPos.x = AnimNodes[i].nodes[j].node.anchoredPosition.x;
                        nodeNewPos.y = AnimNodes[i].nodes[j].node.anchoredPosition.y;
                        AnimNodes[i].nodes[j].node.anchoredPosition += AnimNodes[i].nodes[j].offsetPos;
                        AnimNodes[i].nodes[j].node.DOAnchorPos(nodeNewPos, AnimNodes[i].nodes[j].speed).SetEase(AnimNodes[i].nodes[j].ease).SetDelay(AnimNodes[i].nodes[j].delay);
                    }
                    else if (AnimNodes[i].nodes[j].type == AnimType.AddOffset)
                    {
                        nodeNewPos.x = AnimNodes[i].nodes[j].node.anchoredPosition.x + AnimNodes[i].nodes[j].offsetPos.x;
                        nodeNewPos.y = AnimNodes[i].nodes[j].node.anchoredPosition.y + AnimNodes[i].nodes[j].offsetPos.y;
                        AnimNodes[i].nodes[j].node.DOAnchorPos(nodeNewPos, AnimNodes[i].nodes[j].speed).SetEase(AnimNodes[i].nodes[j].ease).SetDelay(AnimNodes[i].nodes[j].delay);
                    }
                    else if (AnimNodes[i].nodes[j].type == AnimType.ToOffset)
                    {
                        nodeNewPos.x = AnimNodes[i].nodes[j].offsetPos.x;
                        nodeNewPos.y = AnimNodes[i].nodes[j].offsetPos.y;
                        AnimNodes[i].nodes[j].node.DOAnchorPos(nodeNewPos, AnimNodes[i].nodes[j].speed).SetEase(AnimNodes[i].nodes[j].ease).SetDelay(AnimNodes[i].nodes[j].delay);
                    }
                }
            }            
        }
    }

    
}

[System.Serializable]
public class UINode
{
    /// <summary>
    /// Settings for one animated element: speed is the tween duration in seconds, delay is the wait
    /// before the tween starts, and offsetPos is read according to type.
    /// </summary>
    public RectTransform node;
    public Vector2 offsetPos;
    public float speed;
    public float delay;
    public Ease ease;
    public UIAnimController.AnimType type;
}
