using UnityEngine;

public class BubbleBomb : MonoBehaviour {

	public bool inClip = true;

	public int prefType;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void OnMouseDown() {
		
		if (inClip) {

			// Cleared before posting, so each bomb sends event type 3 only once.
			inClip = false;

			var evt = new Events ();

			evt.type = 3;

			evt.obj = gameObject;

			Ctrl.Inst.events.Add (evt);

		}

	}
}
