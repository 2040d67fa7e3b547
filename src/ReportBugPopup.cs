/*
 * Bug report popup: on awake it shows the client's system uid and clears the message field.
 * SendReport sends the message as a support event and closes, and CopyUid puts the uid on the
 * clipboard.
 */
using UnityEngine;

public class ReportBugPopup : IngamePopup
{
    public UILabel myUid;
    public UIInput message;

    protected override void ManualAwake()
    {
        myUid.text = Session.IntegrationService.GetClientSystemUid();
        message.value = string.Empty;
    }

    public void SendReport()
    {
        StatisticCollector.SupportEvent(message.value, true);
        this.Close();
    }

    public void CopyUid()
    {
        NGUITools.clipboard = Session.IntegrationService.GetClientSystemUid();
    }
}
