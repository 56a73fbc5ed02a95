/*
 * Moves listed UI elements to alternate anchored positions when the screen is exactly 2436 by 1125
 * pixels, in either orientation. The editor buttons record each element's current position as its
 * normal or fixed layout and preview either one. At runtime only the fixed layout is ever applied,
 * and only in Awake.
 */
using System;
using UnityEngine;
using EasyButtons;

public class iPhoneXFix : MonoBehaviour
{
    private bool isPhoneX = false;

    [SerializeField]
    private iPhoneXFixObjects[] objects; 

    void Awake()
    {
        // && binds tighter than ||, so this matches the landscape or portrait form of that one
        // resolution and nothing else.
        if (Screen.width == 2436 && Screen.height == 1125 
        || Screen.width == 1125 && Screen.height == 2436)
        {
            isPhoneX = true;
        }

        if (isPhoneX)
        {
            for (int i = 0; i < objects.Length; i++)
            {
                objects[i].rt.anchoredPosition = objects[i].fixPos;
            }
        }
    }

    [Button]
    public void SaveForNormal()
    {
        for (int i = 0; i < objects.Length; i++)
        {
            objects[i].normalPos = objects[i].rt.anchoredPosition;
        }
    }

    [Button]
    public void SaveForIphoneX()
    {
        for (int i = 0; i < objects.Length; i++)
        {
            objects[i].fixPos = objects[i].rt.anchoredPosition;
        }
    }

    [Button]
    public void ShowForNormal()
    {
        for (int i = 0; i < objects.Length; i++)
        {
            objects[i].rt.anchoredPosition = objects[i].normalPos;
        }
    }

    [Button]
    public void ShowForIphoneXl()
    {
        for (int i = 0; i < objects.Length; i++)
        {
            objects[i].rt.anchoredPosition = objects[i].fixPos;
        }
    }
}
[Serializable]
class iPhoneXFixObjects
{
   public RectTransform rt;
   /// <summary>
   /// Hidden from the inspector, so these are filled only by the Save buttons and are stored with
   /// the serialized component.
   /// </summary>
   [HideInInspector]
   public Vector2 normalPos;
   [HideInInspector]
   public Vector2 fixPos;
}
