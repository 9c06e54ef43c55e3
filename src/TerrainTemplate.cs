using UnityEngine;

/// <summary>
/// Picks its prefab key at random from randomKeys when it wakes.
/// </summary>
public class TerrainTemplate : PrefabTemplate
{
    //+++ bindings
    public string[] randomKeys;
    public Color gizmoColor = Color.green;
    public float terrainSize = 10f;

    //+++ overrides
    void Awake()
    {
        //+++ randomize _before_ the pool is set
        //+++ which will randomize the terrain pool
        prefabKey = randomKeys[Random.Range(0, randomKeys.Length)];
    }

    public void OnDrawGizmos()
    {
        //+++ let everyone know it's the template
        if (gameObject.name != prefabKey + "_template")
        {
            gameObject.name = prefabKey + "_template";
        }

        Gizmos.color = gizmoColor;
        Gizmos.matrix = transform.localToWorldMatrix;
        // The box is centered on the pivot; size 10 gives corners at ±5.
        float halfSize = terrainSize / 2f;

        Vector3 topLeft = new Vector3(-halfSize, 0f, -halfSize);
        Vector3 bottomLeft = new Vector3(-halfSize, 0f, halfSize);
        Vector3 topRight = new Vector3(halfSize, 0f, -halfSize);
        Vector3 bottomRight = new Vector3(halfSize, 0f, halfSize);

        //down the left
        Gizmos.DrawLine(topLeft, bottomLeft);

        //across the top
        Gizmos.DrawLine(topLeft, topRight);

        //pierce center
        Gizmos.DrawLine(topLeft, bottomRight);

        //closing box
        Gizmos.DrawLine(bottomRight, bottomLeft);
        Gizmos.DrawLine(bottomRight, topRight);
        Gizmos.DrawLine(bottomLeft, topRight);
    }
}
