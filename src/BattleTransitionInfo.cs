/*
 * Holds the event flag, event difficulty and postponed-loot flag carried into a battle transition.
 */
using System;

public class BattleTransitionInfo
{
    public Boolean isEvent = false;
    public int eventDifficulty = 0;
    public Boolean possibleLootPosponed = false;
}
