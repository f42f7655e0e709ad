/*
 * Message queued in Ctrl.Inst.events; type selects the case, other fields optional.
 */
using UnityEngine;

public class Events {
	public int type;
	public int id;
	public GameObject obj;
	public int prefType;
}
