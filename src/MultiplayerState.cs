/// <summary>
/// Holds one multiplayer session's game type, fixed callback, game id, game state, queue size,
/// player token and opponent info; only the type and callback are set at construction.
/// </summary>
public class MultiplayerState
{
    public MultiplayerGameType GameType;
    public readonly MultiplayerCallback multiplayerCallback;
    public string gameId;

    public GameState gameState;
    public long queueSize;
    public string playerToken;
    public FriendInfo opponentInfo;

    public MultiplayerState(MultiplayerGameType type, MultiplayerCallback multiplayerCallback)
    {
        GameType = type;
        this.multiplayerCallback = multiplayerCallback;
    }
}
