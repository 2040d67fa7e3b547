/*
 * Represents the gift-card activation call. A serial travels in a JSON object tagged with the
 * class name under "_t", and url supplies the relative path the call goes to.
 */
using Boomlagoon.JSON;


/// <summary>
/// Activate gift code request.
/// </summary>
public class ActivateGiftRequest : Request {
    /// <summary>
    /// Серийный номер подарочной карты
    /// </summary>
    public string serial;

    /// <summary>
    /// Request constructor.
    /// </summary>
    public ActivateGiftRequest () {
    }

    public ActivateGiftRequest(string serial) {
        this.serial = serial;
    }

    public static ActivateGiftRequest Deserialize(string s) {
        return DeserializeJson(JsonObject.Parse(s));
    }

    /// <summary>
    /// A null source gives null; otherwise the serial is read back through the one-argument
    /// constructor.
    /// </summary>
    public static ActivateGiftRequest DeserializeJson(JsonObject source) {
        if (source == null) {
            return null;
        }
        return new ActivateGiftRequest(
            source.GetString("serial")
        );
    }

    public override string Serialize () {
        return SerializeJson ().ToString ();
    }

    public JsonObject SerializeJson () {
        JsonObject jsonActivateGiftRequest = new JsonObject();

        jsonActivateGiftRequest.Add("_t", "ActivateGiftRequest");
        // A null serial is left out, so the body then holds only the type tag.
        if (serial != null) {
            jsonActivateGiftRequest.Add("serial", serial);
        }
        return jsonActivateGiftRequest;
    }

	/// <summary>
	/// Should return the url.
	/// </summary>
	/// <returns>The URL.</returns>
	public override string url {
		get {
			return "integration/activateGiftCard";
		}
	}
}
