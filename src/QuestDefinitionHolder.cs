using System.Collections.Generic;
using UnityEngine;

// One quest of the playlist: its waves of enemies, the boss that may end it and the terrain it flies over.
[CreateAssetMenu(menuName = "Scriptable Objects/Quest")]
public class QuestDefinitionHolder : ScriptableObject
{
    public List<EnemyController> enemies = new List<EnemyController>();
    public EnemyController boss;
    public int waves = 3;
    public int enemiesPerWave = 4;
    public float spawnInterval = 0.6f;
    public float waveInterval = 2.5f;
    public string terrainTable;
    public bool isTutorial;
    public bool isBonusRound;
}
