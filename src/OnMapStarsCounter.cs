/*
 * Shows the mission manager's collected and total star counts as a label; for example, 12 of 60
 * gives "12/60".
 */
using UnityEngine;
using System;

public class OnMapStarsCounter : MonoBehaviour
{
    public SpriteText counter;

    public void Initialize(App app)
    {       
        int starsCollected = app.coreCtx.missionManager.starsCollected;
        int totalStars = app.coreCtx.missionManager.totalStarsPresent;
        counter.Text = String.Format("{0}/{1}", starsCollected, totalStars);
    }
}
