/*
 * Deals card definitions built on its atlas and card stock, keeping one per face value and suit
 * until Reset. Plays the card throw and thunder sounds sent to it as messages.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(AudioSource))]
public class CardDeck : MonoBehaviour {
	public CardAtlas Atlas;
	public CardStock Stock;
	public AudioClip throwCardSound;
	public AudioClip thunderSound;
	
	private List<CardDef> cards = new List<CardDef>();
	
	public void Initialize() {
		if (Atlas == null || Stock == null) {
			Debug.Log("Card Deck: atlas or stock missing");
		} else {
			Stock.Validate();
		}
	}
	
	public CardDef getCard(string faceValue, string suit) {
		foreach (CardDef card in cards) {
			if (card.Text == faceValue && card.Symbol == suit) {
				return card;
			}
		}
		
		CardDef newCard = new CardDef(Atlas, Stock, faceValue, suit);
		cards.Add(newCard);
		return newCard;
	}
	
	public void Reset() {
		cards.Clear();
	}
	
	void PlayThrowCardSound() {
		if (throwCardSound != null) {
			audio.PlayOneShot(throwCardSound, AudioListener.volume);
		}
	}
	
	void PlayThunderSound() {
		if (thunderSound != null) {
			audio.PlayOneShot(thunderSound, AudioListener.volume);
		}
	}
}
