/*
 * One named shape of a CardAtlas (a suit symbol, a face value or an image), found by its Id.
 */
using UnityEngine;

[System.Serializable]
public class CardShape {
	public string Id;
}
