using UnityEngine;

[System.Serializable]
public class WeaponSettings
{
    //weapon
    public Weapon arrow;
    public string name;
    /// <summary>
    /// 1-based: callers read DataManager.allGuns[globalIndex - 1].
    /// </summary>
    public int globalIndex;
    //buy cost
    public int buyCost;
    //video cost
    public int videoCost;
    //uicolor
    public Color color;
}
