/*
 * Spawn message for a shared item, holding its item id and position and tagged NewItem when
 * constructed.
 */
using RFNEet;
using UnityEngine;

public class ItemInitDto : RemoteData
{
    public int iid;
    public Pos pos;
    public ItemInitDto()
    {
        tag = TagF.toString(Tag.NewItem);
    }
}
