/*
 * Remote message carrying an hp value and a position, tagged AiDamge.
 */
using RFNEet;
using TDSTK;

public class AiDamgeDto : RemoteData
{
    public float hp;
    public Pos pos;
    public AiDamgeDto()
    {
        tag = TagF.toString(Tag.AiDamge);
    }
}
