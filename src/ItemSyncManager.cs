/*
 * Decides which client turns a spawned collectible into a shared item. Awake hooks the
 * CollectibleSpawner's spawn callback. onSpaw registers the item with SyncCenter only when
 * isCreate says this client owns the spawning unit; otherwise it returns the object to the pool
 * and gives null. attachItem, also used by createItem, gives the object a fresh CommRemoteItem and
 * schedules its removal after the Collectible's selfDestructDuration.
 */
using RFNEet;
using System.Collections;
using TDSTK;
using UnityEngine;

public class ItemSyncManager : MonoBehaviour
{
    private CollectibleSpawner spawer;
    private SyncCenter syncCenter;

    private void Awake()
    {
        syncCenter = GetComponent<SyncCenter>();
        spawer = GameObject.FindObjectOfType<CollectibleSpawner>();
        spawer.onSpawCb = onSpaw;
    }

    // Use this for initialization
    void Start()
    {
    }

    IEnumerator testSpaw()
    {
        yield return new WaitForSeconds(7);
        int id = 4;
        Collectible cb = spawer.spawnItem(id, new Vector3(3, 0, 3));
        onSpaw(id, cb, null);
    }

    Collectible onSpaw(int ID, Collectible cb, Unit u)
    {
        if (isCreate(u))
        {
            syncCenter.getCommRemoteRepo().create(attachItem(cb, ID));
            return cb;
        }
        else
        {
            ObjectPoolManager.Unspawn(cb.gameObject);
            return null;
        }
    }

    /// <summary>
    /// The local player always creates, AI and fake players create only when this client created
    /// that unit, and opponents, AI friends and any other type never do.
    /// </summary>
    bool isCreate(Unit u)
    {
        UnitType ut = u.getUnitType();
        if (ut == UnitType.SelfPlayer)
        {
            return true;
        }
        else if (ut == UnitType.Ai || ut == UnitType.FakePlayer)
        {

            CommRemoteObject cro = u.GetComponent<CommRemoteObject>();
            return cro.isSelfCreator();
        }
        else if (ut == UnitType.OpponentPlayer)
        {
            return false;
        }
        else if (ut == UnitType.AiFriend)
        {
            return false;
        }
        else
        {
            return false;
        }
    }

    internal CommRemoteItem createItem(int iid, Vector3 vector3)
    {
        return attachItem(spawer.spawnItem(iid, vector3), iid);
    }

    CommRemoteItem attachItem(Collectible cb, int iid)
    {
        // Removes any CommRemoteItem already on the object before adding a new one.
        Destroy(cb.gameObject.GetComponent<CommRemoteItem>());
        CommRemoteItem cria = cb.gameObject.AddComponent<CommRemoteItem>();
        //node insert
        cria.init(iid);
        this.StartCoroutine(delayRemove(cria));
        return cria;
    }

    IEnumerator delayRemove(CommRemoteItem item)
    {
        yield return new WaitForSeconds(item.item.selfDestructDuration);
        item.removeMe();
    }

}
