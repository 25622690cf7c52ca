using RFNEet;
using TDSTK;
using UnityEngine;

/// <summary>
/// Shared AI: its creator drives it and the other clients mirror it. Damage it takes is posted as
/// an AiDamgeDto and applied by the others; its removal destroys the unit on every client.
/// </summary>
public class CommRemoteAi : CommRemoteObject
{
    internal Unit ua;

    internal virtual Unit getUnitComponent()
    {
        return GetComponent<Unit>();
    }

    public virtual void init()
    {
        ua = getUnitComponent();
        ua.addAttckFunc(attckDamgeFunc);
        ua.SetDestroyCallback(onDestroyed);
    }

    /// <summary>
    /// The client whose own player made the kill removes the AI for everyone.
    /// </summary>
    internal virtual void onDestroyed(Unit killer)
    {
        if (TDSUtility.getUnitType(killer) == UnitType.SelfPlayer)
        {
            postRemoveSelf(null);
        }
    }

    internal virtual float attckDamgeFunc(AttackInstance a, float damage, float hp)
    {
        postDamgeDto(hp - damage);
        return damage;
    }

    internal void postDamgeDto(float hp)
    {
        var dto = new AiDamgeDto();
        dto.hp = hp;
        dto.pos = new Pos(transform.position);
        post(dto);
    }

    internal virtual CreateAiDto setupInitDto(CreateAiDto cad)
    {
        return cad;
    }

    public override RemoteData genInitDto()
    {
        var dto = setupInitDto(new CreateAiDto(name, new Pos(transform.position)));
        setup(dto);
        return dto;
    }

    internal override void onRemoteUpdate(RemoteData s)
    {
        if (TagF.parse(s.tag) == Tag.AiDamge)
        {
            var dto = s.to<AiDamgeDto>();
            ua.hitPoint = dto.hp;
            transform.position = dto.pos.toVector3(transform.position.y);
        }
    }

    /// <summary>
    /// The removal is replayed on the sender too, whose unit is already destroyed; a destroyed unit
    /// only leaves the scene, so its object is destroyed here.
    /// </summary>
    internal override void onRemoved(RemoteData rd)
    {
        if (!ua.IsDestroyed())
        {
            ua.Destroyed();
        }
        Destroy(gameObject);
    }
}
