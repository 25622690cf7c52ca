/*
 * Turns a spawned Collectible into a shared network object, and init must run first because it
 * records the item id and routes the Collectible's touch callbacks here. A touch is not applied
 * locally: onTouchEnter posts a removal carrying the toucher's ids and position. onRemoved,
 * through onRemoveTrigger, then moves that toucher to the reported spot and fires the item on it.
 */
using RFNEet;
using System;
using TDSTK;
using UnityEngine;

public class CommRemoteItem : CommRemoteObject
{

    internal Collectible item { get; private set; }
    private SyncCenter syncCenter;
    internal int itemId;

    internal void init(int iid)
    {
        itemId = iid;
        syncCenter = GameObject.FindObjectOfType<SyncCenter>();
        item = GetComponent<Collectible>();
        item.onTouchEnter = onTouchEnter;
        item.triggerFiliter = triggerFiliter;
    }

    private bool triggerFiliter(GameObject go)
    {
        AiFakePlayer fk = go.GetComponent<AiFakePlayer>();
        // Returns true only for objects outside the player layer that carry no AiFakePlayer
        // component.
        return go.layer != TDS.GetLayerPlayer() && fk == null;
    }

    private void onTouchEnter(GameObject go)
    {
        TouchEnterDto dto = new TouchEnterDto();
        SyncObject so = go.GetComponent<SyncObject>();
        dto.tpid = so.pid;
        dto.toid = so.oid;
        dto.tPos = new Pos(go.transform.position);
        postRemoveSelf(dto);

    }

    public override RemoteData genInitDto()
    {
        ItemInitDto dto = new ItemInitDto();
        dto.pos = new Pos(transform.position);
        dto.iid = itemId;
        setup(dto);
        return dto;
    }

    internal override void onRemoteUpdate(RemoteData s)
    {

    }

    internal override void onRemoved(RemoteData rd)
    {
        onRemoveTrigger(rd, syncCenter, item);
    }

    /// <summary>
    /// Acts only on ItemTouch tags; failures such as a tag that does not parse or a sender object
    /// that cannot be looked up are caught and logged as warnings.
    /// </summary>
    internal static void onRemoveTrigger(RemoteData rd, SyncCenter syncCenter, Collectible item)
    {
        try
        {
            Tag t = TagF.parse(rd.tag);
            if (t == Tag.ItemTouch)
            {
                //trigger item
                TouchEnterDto d = rd.to<TouchEnterDto>();
                SyncObject sobj = syncCenter.findSyncObject(d.tpid, d.toid);
                sobj.transform.position = d.tPos.toVector3(sobj.transform.position.y);
                item.triggerEnter(sobj.gameObject);
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning(e);
        }
    }
}
