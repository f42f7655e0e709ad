/*
 * Slides this object one row down or up at a fixed speed, a little each frame. The row spacing
 * comes from Ctrl.Inst, and the object snaps to the target when it arrives.
 */
using UnityEngine;

public class BorderTop : MonoBehaviour {

	private MoveStepDir newDir;

	public bool move;

	private Vector3 newPos;

	public bool topLineOffset = true;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		if (move) {
			moveSpriteStep (newDir, 1);
		}
	}

	public void  moveSpriteStep(MoveStepDir dir, float steps) {

		newDir = dir;

		// The target is set only when no move is running. Later calls from Update reuse it, so
		// steps matters only on the first call.
		if (!move) {
			if (dir == MoveStepDir.Down) {

				// Example: b_width 1, nextLineOffsetY 0.1 and steps 2 lower the target by 1.8.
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
