/// <summary>
/// Calls the delegate and finishes in the same Start; terminated before that, it still calls the
/// delegate, so a skipped sequence leaves nothing undone.
/// </summary>
public class Action_CallCompleteOnTerminate : Action_CompleteOnTerminate
{
    private System.Action _toCall;

    public Action_CallCompleteOnTerminate(System.Action toCall)
    {
        _toCall = toCall;
    }

    public override void Start()
    {
        base.Start();
        Complete();
        Finish();
    }

    protected override void Complete()
    {
        if (_toCall != null)
            _toCall();
    }
}
