/// <summary>
/// Base for outgoing requests: each subclass supplies its url, and callers may attach extra headers
/// as key/value pairs in a list that stays null until the first AddHeader call creates it. ToString
/// writes each header as key:value next to the url, and Serialize returns an empty JSON object
/// unless a subclass overrides it.
/// </summary>
public abstract class AbstractRequest {
    internal System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>> additionalHeaders;
    public abstract string url {
        get;
    }

    protected AbstractRequest() {
    }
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
    public virtual string Serialize() {
        return "{}";
    }
}
