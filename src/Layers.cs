/*
 * Unity layer indices for circle, weapon, coin and obstacle objects.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class Layers {
	public const int Circle = 8;
	public const int Weapon = 9;
	public const int Coin = 10;
	public const int Obstacle = 11;
}
