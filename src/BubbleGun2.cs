using UnityEngine;

public class BubbleGun2 : MonoBehaviour {
	/* PUBLIC */
	public int prefType;
	
	/* PRIVATE */
	void Start () {
	}
	
	void Update () {
	}
	
	/* Нажатие на определенные пульки для смены цвета на последующих. */
	void OnMouseDown () {
		Events e = new Events();
		e.type = 2; // проверка смены цвета пули.
		Ctrl.Inst.events.Add(e);
	}
}
