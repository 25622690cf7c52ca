using UnityEngine;

/// <summary>
/// Marks the player prefab; RemoteTank removes it from remote copies.
/// </summary>
public class PortableAiSpaw : MonoBehaviour
{
}
