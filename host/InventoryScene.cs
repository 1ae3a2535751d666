// A level's inventory and cards as the scene files built them: the items, the inventory screen with its scroll list and camera, the item button, the card controller with its deck, and the story level's reward targets.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// These layer numbers are registered by name below. The inventory camera's culling mask is
		/// built from them: (1 &lt;&lt; 8) | (1 &lt;&lt; 9) = 768.
		/// </summary>
		public const int InventoryListLayer = 8, InventoryItemLayer = 9;

		public static void Inventory(LevelRig rig)
		{
			GUIController g = rig.guiController;
			LayerMask.layers["InventoryList"] = InventoryListLayer;
			LayerMask.layers["InventoryItem"] = InventoryItemLayer;
			// Rewards fly toward this point on the camera: 0.6 m right, 0.4 m down and 1.5 m
			// ahead.
			Obj("RewardFlyTarget", rig.camera, "RewardFlyTarget").transform.localPosition = new Vector3(0.6f, -0.4f, 1.5f);

			// The items the player can hold.
			GameObject items = Obj("InventoryItems", rig.gui);
			// Extra bullets deal 1 damage with a count multiplier of 1.
			BulletItem extra = Item<BulletItem>("ExtraBullets", "Extra Bullets", items);
			extra.bulletDamage = 1;
			extra.bulletCountMultiplier = 1;
			// Explosive bullets deal 3 damage, spawn a hit effect that cleans itself up, and need
			// no reload.
			BulletItem explosive = Item<BulletItem>("ExplosiveBullets", "Explosive Bullets", items);
			explosive.bulletDamage = 3;
			explosive.damageType = DamageInfo.DamageType.explosive;
			explosive.hitEffect = Prefab("ExplosiveHit");
			explosive.hitEffect.Add<TidyObject>();
			explosive.reloadRequired = false;
			// The dead card's face value and suit match the card rewards built by CardReward.
			CardsItem cards = Item<CardsItem>("DeadCards", "Dead Card", items);
			cards.faceValue = "A";
			cards.suit = "Spade";
			cards.criticalAttack = true;

			// The inventory screen: a scroll list seen by its own camera; tapping an entry selects it.
			GameObject inventory = Obj("Inventory", rig.gui);
			InventoryPanel panel = inventory.Add<InventoryPanel>();
			// The order extra, explosive, cards matters. The list loop below and StoryTargets'
			// items[0] to items[2] read the items by index.
			InventoryController controller = inventory.Add<InventoryController>(c => { c.inventoryItems = new InventoryItem[] { extra, explosive, cards }; c.selectionSound = Clip("Select"); c.inventoryPanel = panel; });
			GameObject screen = panel.screenRoot = Obj("InventoryScreen", inventory);
			GameObject listCamera = Obj("InventoryCamera", screen);
			// The list camera sits 100 m up, above the ground slab, and sees only the two
			// inventory layers. The list stays apart from the level view.
			listCamera.transform.position = new Vector3(0, 100, 0);
			ScrollList list = panel.scrollList = screen.Add<ScrollList>(l => l.scrollCamera = listCamera.Add<Camera>(c => c.cullingMask = (1 << InventoryListLayer) | (1 << InventoryItemLayer)));
			GameObject background = Obj("InventoryBackground", screen);
			background.layer = InventoryListLayer;
			// The background at z = 11 sits behind the entries at z = 10.
			background.transform.position = new Vector3(7.4f, 100, 11);
			background.Add<BoxCollider>().size = new Vector3(4, 8, 0.1f);
			list.listItems = new ScrollListItem[3];
			for (int i = 0; i < 3; i++)
			{
				InventoryItem item = controller.inventoryItems[i];
				GameObject entry = Obj(item.name + "Entry", screen);
				entry.layer = InventoryItemLayer;
				// Entries step down 1.6 m and are 1.4 m tall, leaving a 0.2 m gap. Their centres
				// are at y = 102.2, 100.6 and 99.0.
				entry.transform.position = new Vector3(7.4f, 102.2f - 1.6f * i, 10);
				entry.Add<BoxCollider>().size = new Vector3(3, 1.4f, 0.1f);
				Label(item.name + "Name", entry, item.itemName);
				// Each list entry points at its item object and has a label for the item count.
				list.listItems[i] = entry.Add<ScrollListItem>(e => { e.listItemObject = item.gameObject; e.itemCountLabel = Label(item.name + "Count", entry); });
			}
			g.inventoryController = controller;
			// Found by name under the GUI, so Level must have built CardCountPanel before calling
			// Inventory, as it does.
			GameObject cardCount = rig.gui.transform.Find("CardCountPanel").gameObject;
			cardCount.Clips("InventoryPulse", 0.5f);
			g.inventoryButton = Button("InventoryButton", cardCount, panel, "showScreen");
			// The item button calls the GUIController method by the name given here.
			g.activeItemButton.Add<OnClickWire>(w => { w.target = g; w.method = "OnItemButttonClicked"; });

			// Cards: the deck and the card controller on the GUI object; lightning before the dead card's fireball.
			GameObject deck = Obj("Deck", rig.camera);
			deck.transform.localPosition = new Vector3(-0.5f, -0.4f, 1);
			deck.Add<AudioSource>();
			CardAtlas atlas = deck.Add<CardAtlas>(a => a.Shapes = new[] { new CardShape { Id = "A" }, new CardShape { Id = "Spade" }, new CardShape { Id = "Diamond" } });
			CardStock stock = deck.Add<CardStock>(k => k.DefaultMaterial = new Material(Shader.Find("Transparent/Diffuse")));
			CardDeck cardDeck = deck.Add<CardDeck>(d => { d.Atlas = atlas; d.Stock = stock; d.throwCardSound = Clip("CardThrow"); d.thunderSound = Clip("Thunder"); });
			// The controller goes on the GUI object, where EnemyPrefab and CardReward look it up.
			// Its target is 10 m ahead of the camera, and the lightning starts inactive.
			CardController cardController = rig.gui.Add<CardController>(c =>
			{
				c.Deck = cardDeck;
				c.EnemyCard = Obj("EnemyCardHold", rig.camera);
				c.target = Obj("CardTarget", rig.camera);
				c.target.transform.localPosition = new Vector3(0, 0, 10);
				c.Lightning = Obj("Lightning").Inactive();
				c.cardObject = Prefab("CardObject");
				c.cardObject.Add<CardTextures>(t => { t.cardBack = Tex("CardBack"); t.cardPaper = Tex("CardPaper"); t.cardSymbol = Tex("CardSymbol"); });
				GameObject text = Prefab("CardText");
				text.Add<MeshRenderer>();
				text.Add<TextMesh>();
				c.cardTextPrefab = text.transform;
			});
			// Player fireballs come from a launcher 3 m above the camera, aimed at the card target
			// 10 m ahead.
			cardController.PlayerProjectileBase = Launcher("PlayerFireballs", rig.camera, new Vector3(0, 3, 0), cardController.target);
		}

		/// <summary>
		/// itemId is the object name and itemName the shown title. Every item starts with a count
		/// of 0. The button prefab and activation sound are looked up by that name.
		/// </summary>
		private static T Item<T>(string name, string title, GameObject parent) where T : InventoryItem
		{
			return Obj(name, parent).Add<T>(i =>
			{
				i.itemName = title;
				i.itemId = name;
				i.itemCount = 0;
				i.itemButtonPrefab = Prefab(name + "Button");
				i.activationSound = Clip(name + "Activate");
				i.listDisplayObject = Obj(name + "Display", parent);
			});
		}

		// The story level's reward targets, seen from part 1's street: a crate with a reward list, a barrel of explosive bullets, a bottle with a dead card.
		public static void StoryTargets(LevelRig rig)
		{
			// By Inventory's order: 0 is extra bullets, 1 explosive bullets, 2 the dead card.
			InventoryItem[] items = rig.guiController.inventoryController.inventoryItems;
			GameObject points = Prefab("TargetPointsText");
			points.Add<MeshRenderer>();
			points.Add<TextMesh>();
			points.Add<PointsText>();
			// The crate offers extra bullets or a dead card, and falls back to explosive bullets.
			// The RewardList is also assigned as the crate's rewardController, so RewardList can
			// stand where a RewardController is expected.
			RewardList crate = Target(rig, "Crate", new Vector3(3, 1, 16), points).gameObject.Add<RewardList>(r =>
			{
				r.rewardItems = new[] { Reward("ExtraBulletsReward", items[0]), CardReward(rig, Prefab("DeadCardReward"), items[2]) };
				r.defaultItem = Reward("ExplosiveBulletsReward", items[1]);
			});
			crate.GetComponent<TargetObject>().rewardController = crate;
			// The barrel gives explosive bullets through a plain RewardController added with
			// AddComponent.
			TargetObject barrel = Target(rig, "Barrel", new Vector3(-3, 1, 16), points);
			barrel.rewardController = barrel.gameObject.AddComponent<RewardController>();
			barrel.rewardController.inventoryItem = items[1];
			barrel.rewardController.rewardModelPrefab = Prefab("ExplosiveBulletsModel");
			barrel.rewardController.rewardFlySound = Clip("RewardFly");
			barrel.rewardController.rewardHitSound = Clip("RewardHit");
			TargetObject bottle = Target(rig, "Bottle", new Vector3(-3, 1, 22), points);
			// The bottle carries its own card reward, and its card is parented under the bottle.
			bottle.rewardController = CardReward(rig, bottle.gameObject, items[2]);
		}

		private static TargetObject Target(LevelRig rig, string name, Vector3 position, GameObject points)
		{
			// Every shootable target is tagged Target, has a box collider and is worth 100 points.
			GameObject target = Obj(name, null, "Target");
			target.transform.position = position;
			target.Add<BoxCollider>();
			return target.Add<TargetObject>(t => { t.reward = 100; t.pointsTextPrefab = points.transform; });
		}

		private static RewardController Reward(string name, InventoryItem item)
		{
			// Each reward is its own prefab, with a model prefab named after it plus "Model".
			return Prefab(name).Add<RewardController>(r => { r.inventoryItem = item; r.rewardModelPrefab = Prefab(name + "Model"); r.rewardFlySound = Clip("RewardFly"); r.rewardHitSound = Clip("RewardHit"); });
		}

		private static RewardCardController CardReward(LevelRig rig, GameObject holder, InventoryItem item)
		{
			// Takes the deck and card prefabs from the GUI's CardController, so Inventory must
			// have run first.
			CardController cards = rig.gui.GetComponent<CardController>();
			holder.Add<AudioSource>();
			return holder.Add<RewardCardController>(r =>
			{
				r.inventoryItem = item;
				r.deck = cards.Deck;
				r.cardParent = Obj("CardParent", holder);
				r.cardObject = cards.cardObject;
				r.cardTextPrefab = cards.cardTextPrefab;
				// The reward card is the Ace of Spades, the same face value and suit as the
				// DeadCards item.
				r.faceValue = "A";
				r.suit = "Spade";
				r.rewardFlySound = Clip("RewardFly");
				r.rewardHitSound = Clip("RewardHit");
			});
		}
	}
}
