/*
 * Each LateUpdate, after animation has posed the bone, turns this transform to face target and
 * adds the offset rotation, but only while target lies within angleToCheck degrees of the
 * transform's up axis.
 */
using UnityEngine;

public class OverideBone : MonoBehaviour {
	[HideInInspector]
	public Transform target;
	public Vector3 offset;

	public float angleToCheck = 40f;

	// Update is called once per frame
	void LateUpdate () {
		if(target != null){
			var dir = target.position - transform.position;
			var forward = transform.up;
			var angle = Vector3.Angle(dir, forward);

			if (angle <= angleToCheck){
				transform.LookAt (target);
				transform.Rotate (offset);
			}
		}
	}
}
