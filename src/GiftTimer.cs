using System;
using UnityEngine;

/// <summary>
/// Counts down until gifts can be sent again (the login's gift timer), showing the time left;
/// onTimerFinish runs once when it reaches zero.
/// </summary>
public class GiftTimer : MonoBehaviour {
    public UILabel label;

    public Action onTimerFinish;

    bool finished;

    void Update() {
        if (finished) return;
        Timer timer = Session.IntegrationServiceExists() ? Session.IntegrationService.LoginData.giftTimer : null;
        if (timer == null || timer.IsEnded()) {
            finished = true;
            if (label != null) label.text = string.Empty;
            if (onTimerFinish != null) onTimerFinish();
            return;
        }
        if (label != null) label.text = timer.LeftString();
    }
}
