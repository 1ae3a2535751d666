/*
 * Stores a raycast hit, a struct, inside a reference object.
 */
using UnityEngine;

public class HitInfo {
	public RaycastHit hit;
	
	public HitInfo(RaycastHit hit) {
		this.hit = hit;
	}
}
