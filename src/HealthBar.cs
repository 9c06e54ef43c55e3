/*
 * Lays out the child sprites as a centred row of shield ticks, showing as many as the shield value
 * rounds up to, coloured by how much shield is left; it also previews the layout in the editor.
 */
using UnityEngine;

public class HealthBar : MonoBehaviour {
    public Health healthToShow;
    public float tickWidth = 0.034f;
    public Color healthyColor = Color.green;
    public Color unhealthyColor = Color.yellow;
    public Color dangerColor = Color.red;

    void OnDrawGizmos() {
        if (Application.isPlaying) return;

        if (healthToShow != null) arrangeKids(healthToShow.shield, dangerColor);
    }

    public void arrangeKids(float shieldStrength, Color theColor) {
        // Centres the row: shield 2 with tickWidth 0.034 gives width 0.034, so the ticks sit at
        // -0.017 and 0.017.
        var barWidth = (shieldStrength - 1) * tickWidth;

        var shieldPosition = Vector3.zero;
        shieldPosition.x -= barWidth / 2f;

        for (var child = 0; child < transform.childCount; child++)
            if (child < shieldStrength) {
                transform.GetChild(child).localPosition = shieldPosition;
                transform.GetChild(child).gameObject.SetActive(true);
                shieldPosition.x += tickWidth;
                transform.GetChild(child).gameObject.GetComponent<SpriteRenderer>().color = theColor;
            } else {
                transform.GetChild(child).gameObject.SetActive(false);
            }
    }

    void Update() {
        var color = healthyColor;

        // Shield 3 or more is healthy, 2 up to 3 unhealthy, below 2 danger.
        if (healthToShow.shield < 3) color = unhealthyColor;

        if (healthToShow.shield < 2) color = dangerColor;

        arrangeKids(healthToShow.shield, color);
    }
}
