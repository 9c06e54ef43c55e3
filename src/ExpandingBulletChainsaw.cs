/*
 * Drives a bullet that, on firing, places its geometry at a zero or randomly jittered local offset
 * and grows it to full size, and on impact turns its collider on, plays one randomly picked
 * explosion particle system and schedules cleanUp. Both methods override Bullet hooks and work on
 * the inherited bullet, collider, particle and timing fields.
 */
using UnityEngine;

public class ExpandingBulletChainsaw : Bullet {
	public bool randomTweakageOfGeometry;
	public float expandTime = 0.15f;
	public Vector3 geoOffsetRandomness = Vector3.zero;

	public override void bulletDidShoot() {
		bullet.SendMessage("activateSecondaryMovement", true, SendMessageOptions.DontRequireReceiver);
		if (randomTweakageOfGeometry) {
			Vector3 offset = Vector3.zero;
			// Each axis is drawn on its own within plus or minus its geoOffsetRandomness
			// component, so a zero component keeps that axis at zero.
			offset.x += Random.Range(-geoOffsetRandomness.x, geoOffsetRandomness.x);
			offset.y += Random.Range(-geoOffsetRandomness.y, geoOffsetRandomness.y);
			offset.z += Random.Range(-geoOffsetRandomness.z, geoOffsetRandomness.z);

			bullet.transform.localPosition = offset;
		}
		else {
			bullet.transform.localPosition = Vector3.zero;
		}

		// Early out if the expandTime is zero -- this really exists to address rare Tubeway weirdness
		if (expandTime < 0.001f) {
			return;
		}

		Vector3 startScale = Vector3.one * 0.01f;
		Vector3 endScale = Vector3.one;
		bullet.transform.localScale = startScale;
		// Scale eases from 0.01 to 1 over expandTime seconds: with the default 0.15 s, a lerp
		// value of 0.5 gives 0.505, and the completion callback sets exactly 1.
		AnimationHelper.lerpMe(this, expandTime,
			(lerpValue) => {
				bullet.transform.localScale = Vector3.Lerp(startScale, endScale, lerpValue);
			},
			() => {
				bullet.transform.localScale = endScale;
			}
		);
	}

	public override void explode(GameObject hitObject) {
		//Call this so it can deactivate associated geometry, etc.
		SendMessage("bulletDidExplode", SendMessageOptions.DontRequireReceiver);

		isExploded = true;

		if ((myCollider == null)) {
			myCollider = GetComponent(typeof(Collider)) as Collider;
		}
		myCollider.enabled = true;

		if (explosionParticles != null && explosionParticles.Length > 0) {
			int idx = Random.Range(0, explosionParticles.Length);
			explosionParticles[idx].gameObject.SetActive(true);
			var emission = explosionParticles[idx].emission;
			emission.enabled = true;
			explosionParticles[idx].Play(true);
		}

		Invoke("cleanUp", explostionTimeToLive);
		SoundController.playSoundEvent(bulletHitSoundEvent);
	}
}
