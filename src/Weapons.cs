/*
 * Asset holding the weapon catalogue, the shop's tint colour and tuning values with their
 * defaults, created through the Game/Arrows menu.
 */
using UnityEngine;
using EasyButtons;

[CreateAssetMenu(menuName = "Game/Arrows")]
public class Weapons : ScriptableObject
{

    //weapon settings
    [Header("Array transfer")]
    [SerializeField]
    int from;
    [SerializeField]
    int to;

    [Header("WEAPONS")]
    //uicolor
    [Space(20)]
    public Color uiColor;
    public WeaponSettings[] arrows;

    [Header("DEBUG")]
    //debug
    public bool autoPlay;
    public bool randomWeapon;
    public float CirclePosY = 1.8f;
    public float CircleScale = 1.3f;

    public float WeaponSpeed = 0.1f;
    public float WeaponPenetration = 0.1f;
    public float WeaponSpotPosY = -3.15f;


    /// <summary>
    /// Swaps the entries at from and to, so the catalogue can be reordered from an inspector
    /// button. Equal indices leave it unchanged, and an index outside the array throws.
    /// </summary>
    [Button]
    public void Transfer()
    {

        WeaponSettings temp = arrows[to];
        arrows[to] = arrows[from];
        arrows[from] = temp;
        
    }
}
