/*
 * Counts enemy deaths while the western table is active. Once the count reaches enemiesToKill, it
 * stores unlockCharacterID under a player key. The count is saved after each kill and reloaded
 * whenever the table becomes active, so progress carries over. Switching to another table removes
 * the death observer.
 */
using UnityEngine;

public class SpecialTerrainWestern : MonoBehaviour
{
	//+++ editable properties
	public string spaceTableName = "western_terrain_table";
	public int enemiesToKill = 100;
    public string unlockCharacterID;

    //+++ instance variables
    int deathCounter;
	bool didStart;

    void Start()
	{
		NotificationServer.instance.addObserver(this.gameObject,"TerrainDidChangeNotification",terrainDidChange);
	}

	void terrainDidChange(object note)
	{
		string tableName = note as string;

		if(tableName.ToLower() != spaceTableName.ToLower())
		{
			cleanUp();
			return;
		}

		// Repeated notifications for the same table must not reload the counter or register a
		// second observer.
		if(didStart)
		{
			return;
		}

		specialShouldStart();
	}

	void cleanUp()
	{
        if (!Application.isPlaying)
        {
            return;
        }

		specialShouldEnd();
	}

	void specialShouldStart()
    {
        // An already unlocked character means no observer is added and counting never starts.
        if(EconomyController.itemIsUnlocked(unlockCharacterID))
        {
            return;
        }

		deathCounter = EconomyController.playerIntForKey("GunGunUnlockDeathCounter",0);

		if(!didStart)
		{
			NotificationServer.instance.addObserver(this.gameObject,"EnemyDidDieNotification",enemyWasKilled);	
		}

		didStart = true;
	}

	void enemyWasKilled(object note)
    {
        deathCounter++;
        if(deathCounter >= enemiesToKill)
        {
            // Returns before saving, so the stored count stops advancing once the item is
            // unlocked.
            if (EconomyController.itemIsUnlocked(unlockCharacterID))
            {
                return;
            }

            EconomyController.setPlayerStringForKey("SecretUnlockCharacterID",unlockCharacterID);
		}

		EconomyController.setPlayerIntForKey("GunGunUnlockDeathCounter",deathCounter);
	}

	void specialShouldEnd()
	{
		didStart = false;
		NotificationServer.instance.removeObserver(this.gameObject,"EnemyDidDieNotification");
	}
}
