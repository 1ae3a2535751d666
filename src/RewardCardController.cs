/*
 * Shows a spinning reward card and, once its fly animation is triggered, sends the card toward a
 * HUD target and credits it to the player. Init overrides RewardController's setup: it finds the
 * GUI controllers and the fly target by tag, prepares the deck and builds the card from faceValue
 * and suit under cardParent. Update then spins cardParent every frame. ShowRewardFlyAnimation runs
 * a timed coroutine that flies the card, plays a sound, adds the card and any reward item to the
 * GUI, shows a hint the first time, and destroys cardParent.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Unity adds an AudioSource automatically when this component is added to an object.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class RewardCardController : RewardController
{
    public CardDeck deck;
    public float cardScale = 0.3f;
    public float cardRotationRate = 100f;
    public GameObject cardParent;
    public GameObject cardObject;
    public Transform cardTextPrefab;
    public string faceValue;
    public string suit;
    public AudioClip hitSound;
    public AudioClip flySound;

    private DeadCard card;

    private Transform cardFlyTarget;
    private GUIController guiController;
    private CardController playerCardController;

    private bool autoHit = false;

	// Use this for initialization
    public override void Init()
    {
        base.Init();
        GameObject gui = GameObject.FindGameObjectWithTag("GUI");
        if (gui != null)
        {
            playerCardController = gui.GetComponent<CardController>();
            guiController = gui.GetComponent<GUIController>();
        }
        GameObject cardTarget = GameObject.FindGameObjectWithTag("RewardFlyTarget");
        if (cardTarget != null)
        {
            cardFlyTarget = cardTarget.transform;
        }
        
        // The deck must be initialized before getCard looks up the card by faceValue and suit.
        deck.Initialize();
        if (cardParent != null)
        {
            cardParent.transform.position = this.gameObject.transform.position;
            cardParent.transform.rotation = this.gameObject.transform.rotation;
        }

        // card stays null if getCard returns null or if cardObject or cardTextPrefab is unset. In
        // that case Update skips the spin and FlyCard skips flying and crediting the card.
        card = CreateDeadCard(deck.getCard(faceValue,suit), cardObject);
    }
	
	// Update is called once per frame
	void Update ()
    {
        AnimateCard();
    }

    void AnimateCard()
    {
        if (card != null)
        {
            // Spins cardParent rather than the card, at cardRotationRate degrees per second around
            // Y, so the scale and collider turn with it.
            cardParent.transform.Rotate(new Vector3(0, Time.deltaTime * cardRotationRate, 0));
        }
    }

    DeadCard CreateCard(CardDef cardDef)
    {
        if (cardDef != null)
        {
            GameObject go = new GameObject();
            go.name = "Card";
            DeadCard card1 = go.AddComponent(typeof(DeadCard)) as DeadCard;
            card1.Definition = cardDef;

            // child of the deck
            go.transform.parent = cardParent.transform;
            cardParent.transform.localScale = new Vector3(cardScale, cardScale, cardScale);
            // The collider size is in cardParent's local units. With cardScale 0.3 and no scaled
            // ancestor, 2.5 x 3.5 x 0.3 becomes 0.75 x 1.05 x 0.09 in the world.
            BoxCollider collider1 = cardParent.AddComponent<BoxCollider>();
            collider1.size = new Vector3(2.5f, 3.5f, 0.3f);

            card1.TryBuild();

            // We want it in the same location as the deck - sensible assumption
            go.transform.position = new Vector3(go.transform.parent.position.x,
                                               go.transform.parent.position.y,
                                               go.transform.parent.position.z);
            go.transform.localScale = new Vector3(1, 1, 1);
            // The yaw of 180 degrees turns the card to face the opposite way from cardParent.
            go.transform.Rotate(new Vector3(0, 180, 0));

            return card1;
        }
        Debug.Log("Create Player Card: Null");
        return null;
    }

    DeadCard CreateDeadCard(CardDef cardDef, GameObject cardObject)
    {
        if (cardDef != null && cardObject != null && cardTextPrefab != null)
        {
            GameObject go = new GameObject();
            go.name = "DeadCard";
            DeadCard card1 = go.AddComponent(typeof(DeadCard)) as DeadCard;
            card1.Definition = cardDef;
            card1.cardObject = cardObject;
            card1.cardTextPrefab = cardTextPrefab;

            // child of the deck
            go.transform.parent = cardParent.transform;
            cardParent.transform.localScale = new Vector3(cardScale, cardScale, cardScale);
            // Every card created here rescales cardParent and adds a collider to it, using the
            // same sizes as CreateCard.
            BoxCollider collider1 = cardParent.AddComponent<BoxCollider>();
            collider1.size = new Vector3(2.5f, 3.5f, 0.3f);

            card1.TryBuild();

            // We want it in the same location as the deck - sensible assumption
            go.transform.position = new Vector3(go.transform.parent.position.x,
                                               go.transform.parent.position.y,
                                               go.transform.parent.position.z);
            // Resetting the local scale to 1 makes the card take its size from cardParent's
            // cardScale.
            go.transform.localScale = new Vector3(1, 1, 1);
            card1.SetScaleModifier(cardScale);
            go.transform.Rotate(new Vector3(0, 180, 0));

            return card1;
        }
        Debug.Log("Create Dead Card: Null");
        return null;
    }

    public override void ShowRewardFlyAnimation()
    {
        StartCoroutine(FlyCard());
    }

    /// <summary>
    /// Timeline: a 0.5 s delay, then the fly toward the target with sound, a 1 s wait, crediting
    /// the card and item, the hint, and a final 0.5 s before destruction, about 2 s in all.
    /// </summary>
    IEnumerator FlyCard()
    {
        yield return new WaitForSeconds(0.5f);

        if (card != null && cardFlyTarget != null)
        {
            card.SetFlyTarget(card.transform.position, cardFlyTarget.position, 1f);
        }
        PlayRewardFlySound(guiController);
        yield return new WaitForSeconds(1f);
        if (playerCardController != null && card != null)
        {
            // The card is credited by its definition's text and symbol, even when no fly target
            // was found.
            playerCardController.AddCard(card.Definition.Text, card.Definition.Symbol);
        }
        InventoryItem item = GetRewardItem();
        if (guiController != null)
        {
            if (item != null)
            {
                guiController.AddInventoryItem(item, rewardItemCount);
            }

            // The hint appears only if GUIController reports that it has not been shown yet.
            if (!guiController.DialogShown("HINT_DEAD_CARDS"))
            {
                guiController.ShowHintDialog("HINT_DEAD_CARDS");
            }
        }

        yield return new WaitForSeconds(0.5f);
        // Destroying cardParent also removes the card, since the card is its child.
        Destroy(cardParent.gameObject);
    }
}
