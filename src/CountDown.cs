/*
 * Counts down on a UILabel. SetTimer picks one of two modes. In the visible mode, Update subtracts
 * the delta from UpdateRealTimeDelta and shows the time left as h:mm:ss or m:ss. In the invisible
 * mode, Update subtracts Time.deltaTime and keeps showing 0:00. When either timer runs out, its
 * flag is cleared and the action callback fires once.
 */
using UnityEngine;
using System;

public class CountDown : IgnoreTimeScale
{

	private UILabel myLabel;
	public float myTimer = 20;
	private bool timerEnabled = false;
	private bool invisibleTimerEnabled = false;
	private bool hideSeconds = false;

	public Action action;
    // Use this for initialization
    void Start()
    {
        if (transform.GetComponent<UILabel>() != null)
        {
            myLabel = transform.GetComponent<UILabel>();
        }
        else
        {
            Debug.LogWarning("CountDown trebujet UILabel dlja raboti");
        }
    }
	
    // Update is called once per frame
    void Update()
    {
        if (timerEnabled)
        {
            float realTimeDelta = UpdateRealTimeDelta();

            this.myTimer -= realTimeDelta;

            int hours = 0, minutes = 0, seconds = 0;
            if (myTimer > 0.0f)
            {
                hours = Mathf.FloorToInt(myTimer / 3600);
                // Example: myTimer 3725.4 gives hours 1, minutes floor(62.09 - 60) = 2 and seconds
                // floor(3725.4 - 120 - 3600) = 5, which displays as 1:02:05.
                minutes = Mathf.FloorToInt(myTimer / 60 - hours * 60);
                seconds = Mathf.FloorToInt(myTimer - minutes * 60 - hours * 3600);
            }
            else
            {
                // On this frame hours, minutes and seconds stay 0, so the label shows 0:00.
                // Clearing the flag before calling action means it fires only once.
                timerEnabled = false;
                if (action != null)
                {
                    this.action();
                }
            }

            // hideSeconds matters only while at least an hour remains. Under an hour the label
            // always shows minutes and seconds.
            if (hours > 0)
            {
                if (hideSeconds)
                {
                    myLabel.text = string.Format("{0:0}:{1:00}", hours, minutes);
                }
                else
                {
                    myLabel.text = string.Format("{0:0}:{1:00}:{2:00}", hours, minutes, seconds);
                }

            }
            else
            {
                myLabel.text = string.Format("{0:0}:{1:00}", minutes, seconds);
            }
        }
        else if (invisibleTimerEnabled)
        {
            myTimer -= Time.deltaTime;
            if (myTimer <= 0.0f)
            {
                timerEnabled = false;
                invisibleTimerEnabled = false;
                if (action != null)
                {
                    this.action();
                }
            }

            myLabel.text = string.Format("{0:0}:{1:00}", 0, 0);
        }
    }

    /// <summary>
    /// If timer and invisibleTimeout are both zero or less, neither flag changes. Any mode already
    /// running then carries on, but from the new myTimer value.
    /// </summary>
    public void SetTimer(float timer, int invisibleTimeout = 0, bool hideSeconds = false)
    {
        this.hideSeconds = hideSeconds;

        this.myTimer = timer;
        if (timer > 0.0f)
        {
            timerEnabled = true;
            invisibleTimerEnabled = false;
        }
        else
        {
            if (invisibleTimeout > 0)
            {
                this.myTimer = invisibleTimeout;
                timerEnabled = false;
                invisibleTimerEnabled = true;                
            }
        }
    }
}
