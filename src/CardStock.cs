/*
 * The paper a card is built from: its size, the rounded border at each corner and the segments per
 * corner (0 for square corners), whether it has a back, and the material for its faces.
 * Validate puts values a card cannot be built from back in range.
 */
using UnityEngine;

public class CardStock : MonoBehaviour {
	public int Smooth = 4;
	public Vector2 Size = new Vector2(2.5f, 3.5f);
	public Vector2 Border = new Vector2(0.15f, 0.15f);
	public bool TwoSided = true;
	public Material DefaultMaterial;
	
	public void Validate() {
		if (Smooth < 0) {
			Smooth = 0;
		}
		
		if (Size.x <= 0.0f) {
			Size.x = 2.5f;
		}
		if (Size.y <= 0.0f) {
			Size.y = 3.5f;
		}
		
		// the border is cut from each half of the card
		Border.x = System.Math.Min(System.Math.Max(Border.x, 0.0f), Size.x / 2);
		Border.y = System.Math.Min(System.Math.Max(Border.y, 0.0f), Size.y / 2);
	}
}
