/*
 * Launches the same way as ExpandingBulletChainsaw, placing the geometry at a zero or jittered
 * offset and growing it from 0.01 to full scale over expandTime. On impact it triggers a list of
 * AutoGun objects before running the base Bullet explosion.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExplodingBullet : Bullet {
	public bool randomTweakageOfGeometry;
	public float expandTime = 0.15f;
	public Vector3 geoOffsetRandomness = Vector3.zero;
	public List<AutoGun> guns = new List<AutoGun>();

	public override void bulletDidShoot() {
		bullet.SendMessage("activateSecondaryMovement", true, SendMessageOptions.DontRequireReceiver);
		if (randomTweakageOfGeometry) {
			Vector3 offset = Vector3.zero;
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
		// While guns is non-null, even if it is empty, every call fires each gun once and queues
		// another call to explode two seconds later on this component, then runs the base
		// explosion.
		if (guns != null) {
			for (int i = 0; i < guns.Count; i++) {
				guns[i].shootOnce();
			}
			AnimationHelper.playAfterDelay(this, 2, () => {
				explode(hitObject);
			});
		}
		base.explode(hitObject);
	}
}
