/*
 * Remote message carrying a target distance and position, tagged AiFire.
 */
using RFNEet;
using TDSTK;
using UnityEngine;
public class AiFireDto : RemoteData
{
    public float targetDist;
    public Pos pos;
    public AiFireDto()
    {
        tag = TagF.toString(Tag.AiFire);
    }
}
