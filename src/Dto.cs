/// <summary>
/// Holds data types for request and response bodies. Request matches AbstractRequest, except that
/// Serialize is abstract, so every subclass must build its own body. LobbyStatus extends the empty
/// Response base and carries queue state plus optional opponent details, which OpponentInfoResponse
/// can turn into a PlayerLeagueData entry.
/// </summary>
public abstract class Request {
    internal System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>> additionalHeaders;
    public abstract string Serialize();
    public abstract string url {
        get;
    }

    protected Request() {
    }
    /// <summary>
    /// Duplicate keys are kept as separate entries, in call order; an earlier value is never
    /// replaced.
    /// </summary>
    public void AddHeader(string key, string value) {
        if (additionalHeaders == null) {
            additionalHeaders = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>();
        }
        additionalHeaders.Add(new System.Collections.Generic.KeyValuePair<string, string>(key, value));
    }
    public override string ToString() {
        System.Text.StringBuilder headers = new System.Text.StringBuilder(64);
        if (additionalHeaders != null) {
            foreach (System.Collections.Generic.KeyValuePair<string, string> header in additionalHeaders) {
                headers.Append(header.Key + ":" + header.Value);
            }
        }
        return string.Format("Request: {0}, headers {1} url: {2}", base.ToString(), headers, url);
    }
}
internal class InitResponse {
    public long userId;
    public InitResponse() {
    }
}
internal class LobbyStatus : Response {
    public long queuedAt;
    public string state;
    public string gameId;
    public bool isHost;
    public long queueSize;
    public OpponentInfoResponse opponentInfo;
    public LobbyStatus() {
    }
    public override string ToString() {
        // queueSize and opponentInfo are not included in this text.
        return string.Format("QueuedAt: {0}, State: {1}, GameId: {2}, IsHost: {3}", new object[]{queuedAt, state, gameId, isHost});
    }
}
public class OpponentInfoResponse {
    public string name;
    public string photo;
    public int rating;
    public OpponentInfoResponse() {
    }
    public override string ToString() {
        return string.Format("Name: {0}, Photo: {1}, Rating: {2}", name, photo, rating);
    }
    public PlayerLeagueData GetPlayerLeagueData(int place) {
        // Only rating and name come from the opponent and place from the caller; uid is empty,
        // counts and hero level are zero, and race is Human. For example, GetPlayerLeagueData(3)
        // gives placeInDivision 3.
        return new PlayerLeagueData(){playerUid = string.Empty, placeInDivision = place, playerBestHeroLevel = 0, lossesCount = 0, winsCount = 0, playerRating = rating, playerFullName = name, playerBestHeroRace = Race.Human};
    }
}
internal class Response {
    public Response() {
    }
}
