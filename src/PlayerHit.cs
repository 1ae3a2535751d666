/*
 * Forwards hit notifications to the PlayerHealth component on the object tagged MainCamera. Start
 * looks that component up once. After that, each forwarding method does nothing while the
 * component is missing, so hits that arrive before Start runs, or when no such component exists,
 * are dropped.
 */
using UnityEngine;

public class PlayerHit : MonoBehaviour {

	private GameObject playerObject;
	private PlayerHealth playerHealth;
	// Use this for initialization
	void Start () {
		playerObject = GameObject.FindGameObjectWithTag("MainCamera");

		if (playerObject != null) {
			playerHealth = playerObject.GetComponent<PlayerHealth>();

			if (playerHealth == null) {
				Debug.Log ("playerHealth not found");
			}
		} else {
				Debug.Log ("playerObject not found");
		}
	}

	void Update () {
	}

	public void BodyWasHit() {
		if (playerHealth != null) {
			playerHealth.BodyWasHit();
		}
	}

	public void HeadWasHit() {
		if (playerHealth != null) {
			playerHealth.HeadWasHit();
		}
	}

	public void WasHit (float damage) {
		if (playerHealth != null) {
			playerHealth.WasHit (damage);
		}
	}

	/// <summary>
	/// The DamageInfo overloads mirror the parameterless ones and hand the same object on to
	/// PlayerHealth.
	/// </summary>
	public void BodyWasHit(DamageInfo damageInfo) {
		if (playerHealth != null) {
			playerHealth.BodyWasHit(damageInfo);
		}
	}

	public void HeadWasHit(DamageInfo damageInfo) {
		if (playerHealth != null) {
			playerHealth.HeadWasHit(damageInfo);
		}
	}

	public void WasHit (DamageInfo damageInfo) {
		if (playerHealth != null) {
			playerHealth.WasHit (damageInfo);
		}
	}
}
