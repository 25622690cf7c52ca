/*
 * Broadcast when something touches a shared item: the toucher's player and object ids and its
 * position, tagged ItemTouch so that onRemoveTrigger recognises it.
 */
using RFNEet;
using UnityEngine;

public class TouchEnterDto : RemoteBroadcastData
{
    public string tpid;
    public string toid;
    public Pos tPos;
    public TouchEnterDto()
    {
        tag = TagF.toString(Tag.ItemTouch);
    }
}
