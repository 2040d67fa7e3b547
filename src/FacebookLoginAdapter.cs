/*
 * Turns Facebook login data into a Base64-encoded JSON auth payload. It then either starts a new
 * authorization or switches the uid of the existing one. Input that is empty or malformed reports
 * the original uid unchanged.
 */
using System;
using UnityEngine;
using Boomlagoon.JSON;

public class FacebookLoginAdapter : Script
{
    public void OnFacebookLogin(IPaymentService paymentService, string uid, string data, Action<String> callback)
    {
        try
        {
            if (string.IsNullOrEmpty(data))
            {
                callback(uid);
                return;
            }

            var split = data.Split(new char[] { '|' });
            // Data must be userId|accessToken|name; for example, "42|tok|Ann" gives userId 42,
            // while any other number of parts keeps the old uid.
            if (split.Length != 3)
            {
                callback(uid);
                return;
            }

            var userId = split[0];
            var authData = new System.Collections.Generic.Dictionary<string, string>
            {
                {"accessToken", split[1]},
                {"auth", "FACEBOOK"},
                {"name", split[2]}
            };
            data = Convert.ToBase64String(System.Text.UTF8Encoding.ASCII.GetBytes(JsonObject.Serialize(authData)));
            Debug.Log("Facebook auth data prepared");

            if (Session.IntegrationService.CurrentAuth == null)
            {
                Debug.Log("Attempting facebook login");
                uid = userId;
                // The coroutine is started but not awaited, so callback gets the new uid before
                // authorization finishes.
                StartCoroutine(paymentService.RequestAuthCoroutine(new AuthRequestWithData(uid, "fba", data)));
                callback(uid);
            }
            else
            {
                Debug.Log("Changing current uid");
                // callback runs only when the change succeeds, after the session has been saved to
                // the server.
                Session.IntegrationService.ChangeUid(userId, data, (ChangeUidResponse response) =>
                {
                    if (response.success)
                    {
                        uid = userId;
                        Session.SaveToServer(false, true, true);
                        callback(uid);
                    }
                });
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Exception caught while logging through facebook: " + e);
        }
    }
}
