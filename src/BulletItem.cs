/*
 * An inventory item that describes ammunition: damage, damage type and hit effect, packed into a
 * DamageInfo, plus a bullet count multiplier. Activating it registers it as the GUI controller's
 * bullets; deactivating clears that before base deactivation. ActivateItem always returns null.
 */
using UnityEngine;

public class BulletItem : InventoryItem {
	public float bulletDamage;
	public DamageInfo.DamageType damageType;
	public GameObject hitEffect;
	public float bulletCountMultiplier = 1;
	public bool reloadRequired = true;

	/// <summary>
	/// BulletCounter compares these ordinals with the integer damage type, so explosive (1) is
	/// matched by position only.
	/// </summary>
	public enum bulletType {
		extra,
		explosive
	};

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public DamageInfo getDamageInfo() {
		// The damage type is stored as an int, which is what BulletCounter switches on.
		return new DamageInfo(bulletDamage, (int) damageType, hitEffect);
	}

	public DamageInfo.DamageType getDamageType() {
		return damageType;
	}

	public override ActiveItem ActivateItem(GUIController guiController) {
		base.ActivateItem(guiController);

		if(guiController != null) {
			guiController.SetBullets(this);
		}

		return null;
	}

	public override void DeactivateItem(GUIController guiController) {
		if(guiController != null) {
			guiController.SetBullets(null);
		}
		base.DeactivateItem(guiController);
	}

	public float getBulletCountMultiplier() {
		return bulletCountMultiplier;
	}
}
