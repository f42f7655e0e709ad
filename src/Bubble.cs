/*
 * Drives one bubble sprite, which slides a row up or down the same way BorderTop does. A Shoot
 * removal grows the bubble, posts an event and destroys it. A Fly removal lets it fall under
 * gravity until Update removes it below y 0.
 */
using UnityEngine;
using System.Collections;

public class Bubble : MonoBehaviour {

	public bool isActive = true;

	public int id;

	public int prefType;

	public ArrayList events;

	public bool finded;

	public bool floatingChecked;

	public bool isFloating;

	public bool move;

	private Vector3 newPos;

	private MoveStepDir newDir;

	public bool isDestroyTransform = false;

	private float destroyScale = 1.1f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		if (move) {
			moveSpriteStep (newDir, 1);
		}

		if (isDestroyTransform) {

			destroyTransform ();

		}

		// The bubble clears its own slot in Ctrl.Inst.sprites before destroying itself, so id must
		// index that array.
		if(this.transform.position.y < 0){

			Ctrl.Inst.sprites[id] = null;

			Destroy(gameObject);

		}

	}

	private void destroyTransform() {

		if (transform.localScale.x < destroyScale) {

			// Each frame multiplies the scale by 1.01 and then by 1.05, about 1.06 in all. From
			// 1.0 it goes to 1.06, then to 1.125. That passes destroyScale, so the next frame
			// posts the event.
			Vector3 scalev = new Vector3(transform.localScale.x * 1.01f,transform.localScale.y * 1.01f,1f);

			transform.localScale = scalev*1.05f;

		}
		else{

			var evt = new Events();

			evt.type = 10;

			Ctrl.Inst.events.Add(evt);

			Destroy(gameObject);

		}

	}


	public void Destr(DestroyType destroyType) {

		isActive = false;

		if (destroyType == DestroyType.Shoot) {

			isDestroyTransform = true;

			// Called here as well as from Update, so the first growth step happens in the same
			// frame.
			destroyTransform();

		} else if(destroyType == DestroyType.Fly) {

			// With the collider off and gravity on, the body falls until Update removes it below y
			// 0.
			gameObject.GetComponent<CircleCollider2D>().enabled = false;

			this.gameObject.GetComponent<Rigidbody2D>().gravityScale = 1f;

		}

	}

	public void moveSpriteStep(MoveStepDir dir, float steps) {

		newDir = dir;

		if (!move) {

			if (dir == MoveStepDir.Down) {

				newPos = new Vector3 (transform.position.x, transform.position.y - (Ctrl.Inst.b_width - Ctrl.Inst.nextLineOffsetY)*steps, transform.position.z);

			} else if (dir == MoveStepDir.Up) {

				newPos = new Vector3 (transform.position.x, transform.position.y + Ctrl.Inst.b_width - Ctrl.Inst.nextLineOffsetY, transform.position.z);

			}

		}

		move = true;

		if (dir == MoveStepDir.Down) {

			Vector3 step = new Vector3 (newPos.x,  transform.position.y - Time.deltaTime*1.4f, newPos.z);

			if (step.y <= newPos.y) {

				transform.position = newPos;

				move = false;


			}
			else {

				transform.position = step;

			}


		} else if (dir == MoveStepDir.Up) {

			Vector3 step = new Vector3 (newPos.x, transform.position.y + Time.deltaTime*1.4f, newPos.z);

			if (step.y >= newPos.y) {

				transform.position = newPos;

				move = false;

			}
			else {

				transform.position = step;

			}


		}

	}
		
}
