/*
 * Shows the bullet count on an NGUI label and shows either the regular or the explosive bullet
 * model, based on the damage type. ShowBulletCount also plays the object's legacy Animation;
 * UpdateBulletCount changes only the text.
 */
using UnityEngine;

public class BulletCounter : MonoBehaviour {
	public UILabel bulletCountLabel;

	public GameObject bulletModel;
	public GameObject explosiveBulletModel;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void ShowBulletCount (int bulletCount, DamageInfo damageInfo) {
		if(bulletCountLabel != null) {
			bulletCountLabel.text = bulletCount.ToString();
		}

		// Check for Explosive
		if(damageInfo != null) {
			// An int damage type equal to explosive's ordinal, 1, shows the explosive model, and
			// any other value shows the regular one, so exactly one model ends up active. With a
			// null damageInfo the models are left as they were.
			int bulletType = damageInfo.damageType;
			bool bulletEnabled = false;
			bool explosiveBulletEnabled = false;

			switch(bulletType) {
			  case (int)BulletItem.bulletType.explosive:
				explosiveBulletEnabled = true;
				break;
			  default:
				bulletEnabled = true;
				break;
			}

			if(explosiveBulletModel != null) {
				explosiveBulletModel.SetActive(explosiveBulletEnabled);
			}

			if(bulletModel != null) {
				bulletModel.SetActive(bulletEnabled);
			}
		}
	
		// Plays only when a legacy Animation component is attached.
		if(this.gameObject.animation != null) {
			this.gameObject.animation.Play();
		}
	}

	public void PlayCounterAnimation() {
		if(this.gameObject.animation != null) {
			this.gameObject.animation.Play();
		}
	}

	public void UpdateBulletCount (int bulletCount) {
		if(bulletCountLabel != null) {
			bulletCountLabel.text = bulletCount.ToString();
		}
	}
}
