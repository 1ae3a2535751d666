/*
 * Manages the cards the player holds and animates cards thrown either way. Cards are DeadCard
 * objects that CreateDeadCard builds from CardDeck definitions under a parent. Player cards wait
 * hidden in playerCards until ThrowPlayerCard takes one by index and starts a coroutine that flies
 * it at the target, flashes Lightning, plays sounds through Deck messages and launches a
 * projectile. Start builds two hidden enemy cards that ReceiveEnemyCard reuses to fly a card from
 * the target to the EnemyCard anchor, hold it and drop it. In multiplayer, throws aim at the
 * assigned enemy object and, after the lightning flash, call into the Android activity.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CardController : MonoBehaviour {
	public CardDeck Deck;
	public GameObject EnemyCard;
	public GameObject target;
	public GameObject Lightning;
	public GameObject PlayerProjectileBase;
	public GameObject EnemyProjectileBase;
	/// <summary>
	/// Timings in seconds: the enemy card sequence takes FlyTime + HoldTime + DropTime, 2 seconds
	/// with these defaults, before the LightningTime flash.
	/// </summary>
	public float FlyTime = 0.5f;
	public float HoldTime = 1f;
	public float DropTime = 0.5f;
	public float LightningTime = 0.25f;
	public float DeckYMovement = 0.4f;
	public float DeckMovementTime = 0.5f;
	public float TargetXOffset = 0f;
	public float TargetYOffset = 1f;
	public float TargetZOffset = 0f;
	public float PlayerXOffset = 0f;
	public float PlayerYOffset = 0f;
	public float PlayerZOffset = 0f;
	/// <summary>
	/// Uniform scales for built cards; CreateDeadCard also passes each one as a ratio to
	/// DEFAULT_CARD_SCALE.
	/// </summary>
	public float playerCardScale = 0.05f;
	public float enemyCardScale = 0.065f;
	public GameObject cardObject = null;
	public Transform cardTextPrefab = null;
	public GameObject cardHitEffect = null;
	
	public bool isMultiplayer = false;
	/// <summary>
	/// Set only by CardAnimationDelay and read by IsActive.
	/// </summary>
	private bool isActive = false;
	private GameObject multiplayerEnemy = null;
	
	/// <summary>
	/// Player cards are built hidden and stay here until thrown by index. enemyCards holds the
	/// reusable enemy cards built in Start.
	/// </summary>
	private List<DeadCard> playerCards = new List<DeadCard>();
	private List<DeadCard> enemyCards = new List<DeadCard>();
	private List<DeadCard> playerCardsPlayed = new List<DeadCard>();
	private List<DeadCard> enemyCardsPlayed = new List<DeadCard>();
	private bool animatingCards = false;
	
	private GameObject gui;
	private GUIController guiController;
	
	// Use this for initialization
	void Start () {
		gui = GameObject.FindGameObjectWithTag("GUI");
		if (gui != null) {
			guiController = gui.GetComponent<GUIController>();
		}
		
		if (Deck != null) {		
			// The deck is initialized before any card lookup below.
			Deck.Initialize();
		}
		
		// Two identical hidden enemy cards are prebuilt under target, so ReceiveEnemyCard can show
		// one by position instead of building it.
		DeadCard enemyCard1 = CreateDeadCard(Deck.getCard("A","Diamond"), cardObject, target, enemyCardScale);
		DeadCard enemyCard2 = CreateDeadCard(Deck.getCard("A","Diamond"), cardObject, target, enemyCardScale);
		if (enemyCard1 != null) {
			enemyCard1.gameObject.SetActive(false);
			enemyCards.Add(enemyCard1);
		}
		
		if (enemyCard2 != null) {
			enemyCard2.gameObject.SetActive(false);
			enemyCards.Add(enemyCard2);
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void ClearCards() {
		// Destroys only cards still held; thrown cards were already removed from the list.
		foreach (DeadCard card in playerCards) {
				DestroyImmediate(card.gameObject);
		}

		
		playerCards.Clear();
		Deck.Reset();
	}
	
	public void AddCard(string faceValue, string suit) {
		// Each received card is built hidden under the deck, the cards button is enabled, and
		// analytics is recorded before the card joins the hand.
		DeadCard playerCard = CreateDeadCard(Deck.getCard(faceValue, suit), cardObject, Deck.gameObject, playerCardScale);
		if (playerCard != null) {
			playerCard.gameObject.SetActive(false);
			
			if (guiController != null) {
				guiController.EnableCardsButton(true);
				Analytics analytics = guiController.getAnalytics();
				if (analytics != null) {
					analytics.recordEvent("Cards", "ReceivedCard");
					analytics.recordOneTimeUserMetric("ReceivedCard");
				}
			}

			playerCards.Add(playerCard);
		}
	}
	
	public void ActivateCards() {
	}
	
	public void DeactivateCards() {
	}
	
	/// <summary>
	/// Coroutine that keeps animatingCards true for delay seconds and then sets isActive.
	/// </summary>
	IEnumerator CardAnimationDelay(float delay, bool activate) {
		animatingCards = true;
		yield return new WaitForSeconds(delay);
		isActive = activate;
		animatingCards = false;
	}
	
	public bool IsActive() {
		return isActive;
	}
	
	public int CardCount() {
		return playerCards.Count;
	}
	
	public void ThrowPlayerCard(DeadCard card, Transform cardThrowPoint) {
		ThrowPlayerCard(card, cardThrowPoint,
		new Vector3(target.transform.position.x + TargetXOffset, 
					target.transform.position.y + TargetYOffset, 
					target.transform.position.z + TargetZOffset));
	}
	
	/// <summary>
	/// This overload leaves playerCards and analytics untouched; the index overload removes the
	/// card from the hand first.
	/// </summary>
	public void ThrowPlayerCard(DeadCard card, Transform cardThrowPoint, Vector3 cardTarget) {
		if (card != null && cardThrowPoint != null)
		{
			Vector3 target = cardTarget;
			// In multiplayer with an enemy set, the enemy's raw position replaces cardTarget, so
			// the target offsets do not apply.
			if (isMultiplayer && multiplayerEnemy != null) {
				target = multiplayerEnemy.transform.position;
			}
			
			StartCoroutine(throwPlayerCard(card, cardThrowPoint, target));
		}
	}
	
	public void ThrowPlayerCard(int cardPos, Transform cardThrowPoint) {
		ThrowPlayerCard(cardPos, cardThrowPoint,
		new Vector3(target.transform.position.x + TargetXOffset, 
					target.transform.position.y + TargetYOffset, 
					target.transform.position.z + TargetZOffset));
	}
	
	public void ThrowPlayerCard(int cardPos, Transform cardThrowPoint, Vector3 cardTarget) {
		// An index past the end yields null. List.Remove(null) then changes nothing and no throw
		// starts, though analytics is still recorded.
		DeadCard card = playerCards.Count > cardPos ? playerCards[cardPos] : null;
		playerCards.Remove(card);
		
		if (card != null && cardThrowPoint != null)
		{
			Vector3 target = cardTarget;
			if (isMultiplayer && multiplayerEnemy != null) {
				target = multiplayerEnemy.transform.position;
			}
			
			StartCoroutine(throwPlayerCard(card, cardThrowPoint, target));
		}
		
		if (guiController != null) {
			Analytics analytics = guiController.getAnalytics();
			if (analytics != null) {
				analytics.recordEvent("Cards", "UsedCard");
				analytics.recordOneTimeUserMetric("UsedCard");
			}
		}
	}
	
	IEnumerator throwPlayerCard(DeadCard card, Transform sourcePosition, Vector3 targetPosition) {
		Deck.SendMessage("PlayThrowCardSound");
		
		card.gameObject.SetActive(true);
		
		// Set the throw speed based off of target distance
		float distanceToTarget = Vector3.Distance(sourcePosition.position, targetPosition);
		
		// Farther targets get faster throws: a target 12 units away gives 8 + 12/3 = 12.
		float throwSpeed = 8f + distanceToTarget/3.0f;
		card.ThrowCard(sourcePosition, sourcePosition.rotation, targetPosition,throwSpeed, cardHitEffect);
		
		yield return new WaitForSeconds(FlyTime);
		
		// The projectile launches only when Lightning is assigned, after the flash. Multiplayer
		// also tells the Android activity and uses a targeted rather than a tracking launch.
		if (Lightning != null) {
			Lightning.SetActive(true);
			Deck.SendMessage("PlayThunderSound");
			yield return new WaitForSeconds(LightningTime);
			Lightning.SetActive(false);
			
			if (isMultiplayer) {
				SendMultiplayerMessage("sendThrowCardMessage", "fire");
				
				if (PlayerProjectileBase != null) {
					PlayerProjectileBase.SendMessage("LaunchTargetedProjectile", targetPosition);
				}
			} else {
				if (PlayerProjectileBase != null) {
					PlayerProjectileBase.SendMessage("LaunchTrackingProjectile", targetPosition);
				}
			}
		}
	}
	
	public void ReceiveEnemyCard(int cardPos) {
		// Out-of-range positions are ignored; the same enemy card object is reused on every call.
		if (enemyCards.Count > cardPos) {
			DeadCard card = enemyCards[cardPos];
			if (card != null && EnemyCard != null)
			{		
				Vector3 cardTarget = new Vector3(target.transform.position.x + TargetXOffset, target.transform.position.y + TargetYOffset, target.transform.position.z + TargetZOffset);
				Vector3 cardSource = new Vector3(EnemyCard.transform.position.x + PlayerXOffset, EnemyCard.transform.position.y + PlayerYOffset, EnemyCard.transform.position.z + PlayerZOffset);
				// Translate moves the card by the offsets in its own local space.
				card.transform.Translate(new Vector3(TargetXOffset, TargetYOffset, TargetZOffset));
				card.gameObject.SetActive(true);
				// The arguments make the card fly from the target point toward the EnemyCard
				// point. The enemy projectile launches at once, alongside the flight.
				StartCoroutine(throwEnemyCard(card, cardTarget, cardSource));
				
				if (EnemyProjectileBase != null) {
					EnemyProjectileBase.SendMessage("LaunchProjectile");
				}
			}
		}
	}
	
	IEnumerator throwEnemyCard(DeadCard card, Vector3 sourcePosition, Vector3 targetPosition) {
		// The throw sound plays halfway through the flight. The card is then snapped to EnemyCard
		// and turned 180 degrees on local Y, held, dropped 2 units over DropTime, hidden, and
		// followed by a lightning flash.
		card.SetFlyTarget(sourcePosition, targetPosition, FlyTime);
		
		yield return new WaitForSeconds(FlyTime/2);
		
		Deck.SendMessage("PlayThrowCardSound");
		
		yield return new WaitForSeconds(FlyTime/2);
		
		card.transform.parent = EnemyCard.transform;
		card.transform.localEulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
		card.transform.position = new Vector3(card.transform.parent.position.x, card.transform.parent.position.y, card.transform.parent.position.z);
		
		yield return new WaitForSeconds(HoldTime);
		
		Vector3 floorPosition = new Vector3(card.transform.position.x, card.transform.position.y - 2f, card.transform.position.z);
		card.SetFlyTarget(card.transform.position, floorPosition, DropTime);
		
		yield return new WaitForSeconds(DropTime);
		
		card.gameObject.SetActive(false);
		
		if (Lightning != null) {
			Lightning.SetActive(true);
			Deck.SendMessage("PlayThunderSound");
			yield return new WaitForSeconds(LightningTime);
			Lightning.SetActive(false);
		}
	}
	
	public void ShowEnemyCardEffect(CardDef cardDef, GameObject projectileBase, GameObject projectileTarget) {
		StartCoroutine(ShowLightningEffect());
		
		// A null projectileBase falls back to EnemyProjectileBase; the lightning flash starts
		// either way.
		if (projectileBase == null) {
			projectileBase = EnemyProjectileBase;
		}
		
		if (projectileBase != null) {
			ProjectileController projectileController = projectileBase.GetComponent<ProjectileController>();
			if (projectileController != null) {
				projectileController.LaunchProjectile(projectileTarget);
			}
		}
	}
	
	/// <summary>
	/// Flashes Lightning for LightningTime seconds with a thunder sound; does nothing when
	/// Lightning is unset.
	/// </summary>
	IEnumerator ShowLightningEffect() {
		if (Lightning != null) {
			Lightning.SetActive(true);
			Deck.SendMessage("PlayThunderSound");
			yield return new WaitForSeconds(LightningTime);
			Lightning.SetActive(false);
		}
	}
	
	/// <summary>
	/// Builds a bare card under the deck at a fixed scale of 0.05, matching the deck's position and
	/// rotation and then turned 180 degrees on Y. A null definition is logged and returns null.
	/// </summary>
	DeadCard CreatePlayerCard(CardDef cardDef) {
		if (cardDef != null)
		{
			GameObject cardObject = new GameObject();
			cardObject.name = "Card";
			
			DeadCard cardModel = cardObject.AddComponent(typeof(DeadCard)) as DeadCard;
			cardModel.Definition = cardDef;
   			cardObject.transform.parent = Deck.transform;
			cardModel.TryBuild();
			cardObject.transform.position = new Vector3(cardObject.transform.parent.position.x, cardObject.transform.parent.position.y, cardObject.transform.parent.position.z);
			cardObject.transform.rotation = new Quaternion(cardObject.transform.parent.rotation.x, cardObject.transform.parent.rotation.y, cardObject.transform.parent.rotation.z, cardObject.transform.parent.rotation.w); 
			cardObject.transform.localScale = new Vector3(0.05f,0.05f,0.05f);
			cardObject.transform.Rotate(new Vector3(0, 180, 0));
			
			return cardModel;
		}			
		
		Debug.Log("Create Player Card: Null");
		return null;
	}
	
	/// <summary>
	/// Like CreatePlayerCard but under the given parent, at DEFAULT_CARD_SCALE, without copying the
	/// parent's rotation before the 180 degree turn.
	/// </summary>
	DeadCard CreateEnemyCard(CardDef cardDef, GameObject parent) {
		if (cardDef != null)
		{
			GameObject cardObject = new GameObject();
			cardObject.name = "Card";
			
			DeadCard cardModel = cardObject.AddComponent(typeof(DeadCard)) as DeadCard;
			cardModel.Definition = cardDef;
   			cardObject.transform.parent = parent.transform;
			cardModel.TryBuild();
			cardObject.transform.position = new Vector3(cardObject.transform.parent.position.x, cardObject.transform.parent.position.y, cardObject.transform.parent.position.z);
			cardObject.transform.localScale = new Vector3(DeadCard.DEFAULT_CARD_SCALE, DeadCard.DEFAULT_CARD_SCALE, DeadCard.DEFAULT_CARD_SCALE);
			cardObject.transform.Rotate(new Vector3(0, 180, 0));
			
			return cardModel;
		}			
		
		Debug.Log("Create Enemy Card: Null");
		return null;
	}
	
	public DeadCard CreatePlayerDeadCard(string faceValue, string suit) {
		DeadCard deadCard = CreateDeadCard(Deck.getCard(faceValue, suit), cardObject, Deck.gameObject, playerCardScale);
		if (deadCard != null)
		{
			deadCard.gameObject.SetActive(false);
		}
		
		return deadCard;
	}
	
	/// <summary>
	/// Needs both a definition and a card object, else it logs and returns null. The modifier is
	/// scale over DEFAULT_CARD_SCALE, so passing DEFAULT_CARD_SCALE gives 1.
	/// </summary>
	public DeadCard CreateDeadCard(CardDef cardDef, GameObject cardObject, GameObject parent, float scale) {
		if (cardDef != null && cardObject != null)
		{
			GameObject cardShell = new GameObject();
			cardShell.name = "DeadCard";
			
			DeadCard deadCardModel = cardShell.AddComponent(typeof(DeadCard)) as DeadCard;
			deadCardModel.Definition = cardDef;
			deadCardModel.cardObject = cardObject;
			deadCardModel.cardTextPrefab = cardTextPrefab;
   			cardShell.transform.parent = parent.transform;
			deadCardModel.TryBuild();
			// After building, the shell is snapped to the parent's world position, then scaled and
			// given a 180 degree Y turn.
			cardShell.transform.position = new Vector3(cardShell.transform.parent.position.x, cardShell.transform.parent.position.y, cardShell.transform.parent.position.z);
			cardShell.transform.localScale = new Vector3(scale, scale, scale);
			deadCardModel.SetScaleModifier(scale / DeadCard.DEFAULT_CARD_SCALE);
			cardShell.transform.Rotate(new Vector3(0, 180, 0));
			return  deadCardModel;
		}			
		
		Debug.Log("Create Dead Card: Null");
		return null;
	}
	
	public void SetMultiplayerEnemy(GameObject multiplayerEnemy) {
		this.multiplayerEnemy = multiplayerEnemy;
	}
	
	public CardDef BuildCardDef(string faceValue, string suit) {
	    return Deck.getCard(faceValue, suit);
	}
	
	/// <summary>
	/// On Android, calls the named Java method on UnityPlayer's currentActivity; on other platforms
	/// both overloads do nothing.
	/// </summary>
	private void SendMultiplayerMessage(string method) {
	    if (Application.platform == RuntimePlatform.Android) {
	        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
	        if (jc != null) {
	            AndroidJavaObject curActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
	            if (curActivity != null) {
	                curActivity.Call(method);
	            }
	        }
	    }
	}
	
	private void SendMultiplayerMessage(string method, string data) {
	    if (Application.platform == RuntimePlatform.Android) {
	        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
	        if (jc != null) {
	            AndroidJavaObject curActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
	            if (curActivity != null) {
	                curActivity.Call(method, data);
	            }
	        }
	    }
	}
}
