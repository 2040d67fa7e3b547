/*
 * A dialog that can close itself with a default answer after a timeout and can pause the game
 * while open. ManualStart must be called with the config: it sets the expiry time, runs OnCreate,
 * clears Result and pushes a pause, which OnClose pops again. Update checks the expiry every frame
 * and closes with DefaultAccept once it has passed.
 */
using System;
using UnityEngine;

public class SimpleDialog : Dialog
{
	public void ManualStart(DialogConfig _config)
	{
		this.config = _config;
		if (this.config.Timeout > 0f)
		{
			if (this.config.Pause)
			{
				// A pausing dialog counts in real time, which keeps running while the game is
				// paused. The timeout is divided by the game time scale when the scale is above 1,
				// so 10 s at scale 2 expires after 5 real seconds.
				this.expireTime = new float?(Time.realtimeSinceStartup + this.config.Timeout / Math.Max(1f, The.gameLogic.GameTimeScale));
			}
			else
			{
				this.expireTime = new float?(Time.time + this.config.Timeout);
			}
		}
		// Result is cleared after OnCreate, so any value set during creation is discarded.
		this.OnCreate();
		this.Result = null;
		if (this.config.Pause)
		{
			The.gameLogic.PushPause(false, true);
		}
	}

	private void Update()
	{
		base.Update();
		// Without a timeout, expireTime stays null and this check never closes the dialog.
		if (this.expireTime != null && this.IsExpired())
		{
			this.Result = new DialogButton?(this.config.DefaultAccept);
			this.Close();
		}
	}

	private bool IsExpired()
	{
		// Compares against the clock that ManualStart chose for this config.
		if (this.config.Pause)
		{
			return Time.realtimeSinceStartup > this.expireTime.Value;
		}
		return Time.time > this.expireTime.Value;
	}

	protected override void OnClose()
	{
		if (this.config.Pause)
		{
			The.gameLogic.PopPause();
		}
	}

	public void DefaultButtonClick()
	{
		// Sets the expiry to the current game time and the result to the default answer, so a
		// later Update can close the dialog through the timeout path.
		this.expireTime = new float?(Time.time);
		this.Result = new DialogButton?(this.config.DefaultAccept);
	}

	private float? expireTime;
}
