/// <summary>
/// OnlineIO plays over the server; Single plays locally.
/// </summary>
public enum GameMode
{
    OnlineIO, Single
}
