/*
 * Holds the card shapes set up in the Inspector and finds one by its id. An unknown, null or empty
 * id finds nothing.
 */
using UnityEngine;

public class CardAtlas : MonoBehaviour {
	public CardShape[] Shapes;
	
	public CardShape FindById(string id) {
		if (string.IsNullOrEmpty(id) || Shapes == null) {
			return null;
		}
		
		foreach (CardShape shape in Shapes) {
			if (shape != null && shape.Id == id) {
				return shape;
			}
		}
		
		return null;
	}
}
