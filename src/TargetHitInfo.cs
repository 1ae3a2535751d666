/*
 * Holds a hit count and a time value for one target.
 */
using UnityEngine;

public class TargetHitInfo {

	public int count;
	public float timestamp;

	public TargetHitInfo(int count, float timestamp){
		this.count = count;
		this.timestamp = timestamp;
	}

}
