/*
 * Tracks a shield layered over health. takeHit drains the shield first, spills any excess into
 * health, and sends makeYourPeace to the object whenever health is at or below zero after a hit.
 * Each hit that leaves the shield below its maximum restarts the regenShield coroutine, which
 * waits and then refills the shield a little each frame. When visuals are assigned and the shield
 * drops below the display level, the visuals shrink away and a short window opens in which further
 * hits are ignored.
 */
using System.Collections;
using UnityEngine;

public class Health : MonoBehaviour {
    public GameObject shieldVisuals;
    public BBPulsate shieldGenerateAnim;
    public ParticleSystem ShieldPop;
    public int maxHealth = 1;
    public int maxShield = 2;

    public float health = 1;
    public float shield = 2;
    public float showShieldsAtLevel = 1f;
    [SerializeField] float shieldRegenSpeed = 1; // in points per second.
    [SerializeField] float shieldRegenDelay = 1;
    [SerializeField] float shieldLossGracePeriod = 0.3333f;

    private float gracePeriodEndTime = -1;

    public float TotalHealth {
        get { return health + shield; }
    }

    public void restart() {
        health = maxHealth;
        shield = maxShield;
        UpdateShieldVisuals();
    }

    public void UpdateShieldVisuals() {
        if (shieldVisuals)
            shieldVisuals.SetActive(GameController.instance.isInGameMode() && shield >= showShieldsAtLevel);
    }

    public void upgradeTo(int level) {
        maxShield = level;
        shield = level;
    }

    public void takeHit(float damage) {
        if (Time.time < gracePeriodEndTime) {
            // ignore hit, the shield is still regenerating from being down to 0.
            return;
        }

        // Kept unclamped so overflow reaches health below: shield 0.5 and damage 1 give -0.5,
        // taking health from 1 to 0.5.
        var remainingShield = shield - damage;
        shield = Mathf.Max(0, shield - damage);
        UpdateShieldVisuals();
        var additionalGracePeriod = 0f;
        if (shieldVisuals && shield < showShieldsAtLevel) {
            ShieldPop.Play(true);
            shieldVisuals.transform.localScale = Vector3.zero;
            gracePeriodEndTime = Time.time + shieldLossGracePeriod;
            additionalGracePeriod = shieldLossGracePeriod;
        }

        if (shield != maxShield) {
            // Stops every coroutine on this component, so each hit restarts the regen delay from
            // zero.
            StopAllCoroutines();
            StartCoroutine(regenShield(shieldRegenDelay + additionalGracePeriod));
        }

        if (remainingShield < 0) health += remainingShield;
        if (health <= 0) killMessage();
    }

    IEnumerator regenShield(float waitforRegen) {
        yield return new WaitForSeconds(waitforRegen);
        while (shield < maxShield) {
            yield return null;
            // regenerate
            var previousShield = shield;
            // At regen speed 1 and 60 frames per second each step adds about 0.017, so refilling
            // from 0 to 2 takes about two seconds after the delay.
            shield = Mathf.Min(maxShield, shield + Time.deltaTime * shieldRegenSpeed);
            // Reset the animation once, on the step where regeneration crosses a shield of 1.
            if (previousShield < 1 && shield >= 1) shieldGenerateAnim.reset();
            UpdateShieldVisuals();
        }

        shield = maxShield; // just to recover from any numeric innacurracy
        yield return null;
    }

    private void killMessage() { gameObject.SendMessage("makeYourPeace", SendMessageOptions.DontRequireReceiver); }
}
