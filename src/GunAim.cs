/*
 * Swaps this object's sprite to sprites[prefType]; an out-of-range index throws.
 */
using UnityEngine;

public class GunAim : MonoBehaviour
{
 	public Sprite[] sprites;

	void Start ()
	{
	}

	void Update ()
	{
	}

	public void setColor(int prefType)
	{
		GetComponent<SpriteRenderer>().sprite = sprites[prefType];
	}
}
