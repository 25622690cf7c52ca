using UnityEngine;

/// <summary>
/// What a fake player is built from: model, object name, nickname, score, position and weapon index.
/// </summary>
public class FakePlayerInfo
{
    public ModelBundle mb;
    public string name;
    public string nickname;
    public int score;
    public Vector3 vector3;
    public int weaponId;
}
