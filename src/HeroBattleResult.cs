/// <summary>
/// One party hero's result of a battle for the win/lose dialog: level, experience and training
/// state before and after, the experience gained and whether the hero fell.
/// </summary>
public class HeroBattleResult
{
    public Hero hero;
    public bool dead;
    public int oldLevel;
    public bool oldMaximumLevel;
    public int oldDeltaXP;
    public int newDeltaXP;
    public int oldNextLevelDeltaXP;
    public float receivedXP;
    public Hero.TrainingState oldTrainingState;
    public Hero.TrainingState newTrainingState;
}
