/*
 * Plain definition of one playing card: its face value and suit, an optional image, and the atlas
 * and card stock a DeadCard builds it from. CardDeck hands these out; nothing changes them after.
 */
using UnityEngine;

public class CardDef {
	public CardAtlas Atlas;
	public CardStock Stock;
	public string Text;
	public string Symbol;
	public string Image;
	public bool FullImage;
	
	public CardDef(CardAtlas atlas, CardStock stock, string text, string symbol) {
		Atlas = atlas;
		Stock = stock;
		Text = text;
		Symbol = symbol;
	}
}
