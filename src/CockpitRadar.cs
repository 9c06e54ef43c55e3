/*
 * Draws enemies as radar blips around the player. Spawn notifications add each enemy transform
 * once, and each unpaused in-game frame places one blip per tracked enemy from its x and z offset
 * to the player, times scale. Blips with no enemy, or outside limits, are made transparent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CockpitRadar : SingletonMono<CockpitRadar>
{
  public RectTransform[] blips;
  public Vector2 scale;
  public Rect limits;
  public Color blipColor;
  private Transform player = null;
  private Graphic[] blipGraphics;
  private List<Transform> enemies = new List<Transform>();
  public void bootstrap()
  {
    NotificationServer.instance.addObserver(gameObject, "EnemyWasSpawnedNotification", enemy => AddEnemy((enemy as EnemyController).transform));
    blipGraphics = new Graphic[blips.Length];
    for(int i = 0;i < blips.Length;i++)
    {
      blipGraphics[i] = blips[i].GetComponentInChildren<Graphic>();
    }
  }

  public void AddEnemy(Transform enemy)
  {
    if(enemies.Contains(enemy))
      return;
    enemies.Add(enemy);
  }

  void Update()
  {
    if(!Cockpit.visible)
      return;
    
    if(!GameController.instance.isInGameMode() || GameController.instance.gameIsPaused)
      return;

    if(!player)
      player = GameController.instance.player.transform;

    if(!player)
      return;

    for(int i = 0;i < blips.Length;i++)
    {
      if(i < enemies.Count)
      {
        if(!enemies[i] || !enemies[i].gameObject.activeInHierarchy)
        {
          // Dead or inactive enemies are dropped and i is stepped back so the enemy shifted into
          // this index is handled in the same pass; when i becomes -1, the colour step below is
          // skipped.
          enemies.RemoveAt(i--);
        }
        else
        {
          Vector3 offset = enemies[i].position - player.position;
          // e.g. an offset of (10, y, -4) with scale (2, 2) puts the blip at (20, -8).
          blips[i].localPosition = Vector2.Scale(new Vector2(offset.x, offset.z), scale);
        }
      }

      if(i >= 0)
        blipGraphics[i].color = (i < enemies.Count && limits.Contains(blips[i].localPosition)) ? blipColor : Color.clear;
    }
  }
}
