/// <summary>
/// GameManager's state: Waiting until every remote player is ready, then Playing.
/// </summary>
public enum GameStatus
{
    Waiting, AllRemotePlayerReadyed, Playing
}
