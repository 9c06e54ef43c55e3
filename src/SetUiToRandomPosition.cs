/*
 * On each panel move-in, mirrors this element horizontally at random, scales it by a random factor
 * from 1 to 2 and moves it to a random x between its offsets.
 */
using UnityEngine;

public class SetUiToRandomPosition : MonoBehaviour {

    RectTransform rt;
    Vector3 op;
    Vector3 os;

    void panelWillMoveIn()
    {
        // The original position and scale are captured once, so each call randomises from them
        // instead of compounding.
        if(rt == null)
        {
            rt = gameObject.GetComponent<RectTransform>();
            op = rt.localPosition;
            os = rt.localScale;
        }

        Vector3 ns = os;
        ns.x *= Random.value < 0.5 ? -1 : 1;
        float r = 1.0f + Random.value;
        ns.x *= r;
        ns.y *= r;
        ns.z *= r;
        rt.localScale = ns;

        Vector3 np = op;
        np.x = rt.offsetMin.x + (rt.offsetMax.x - rt.offsetMin.x) * Random.value;
        rt.localPosition = np;

    }
}
