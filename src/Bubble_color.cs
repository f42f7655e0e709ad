/*
 * Swaps the sprite to the one for prefType and copies prefType into any Bubble, BubbleGun or
 * BubbleGun2 on the object, keeping look and type matched.
 */
using UnityEngine;

public class Bubble_color : MonoBehaviour {
	/* PUBLIC */
	public Sprite[] sprites;
	
	void Start () {
	}
	
	void Update () {
	}
	
	/* Смена цвета выстрела. */
	public void changeColor (int prefType) {
		if (prefType == 9) { // Костыль, закоторе цветнок декорирования.
			GetComponent<SpriteRenderer>().sprite = sprites[7];
		} else {
			// Other prefTypes index sprites directly, so they must be valid indices.
			GetComponent<SpriteRenderer>().sprite = sprites[prefType];
		}
		
		if (GetComponent<Bubble>() != null) {
			GetComponent<Bubble>().prefType = prefType;
		}
		if (GetComponent<BubbleGun>() != null) {
			GetComponent<BubbleGun>().prefType = prefType;
		}
		if (GetComponent<BubbleGun2>() != null) {
			GetComponent<BubbleGun2>().prefType = prefType;
		}
	}
}
