/// <summary>
/// the class to play sound for character
/// </summary>
public class ActorSFX : ActorAction
{
    private string _soundId;
    private bool _looped;
    private int? _soundDescriptor;

    public ActorSFX(string soundId, bool looped):
        base(null)
    {
        _soundId = soundId;
        _looped = looped;
    }

    /// <summary>
    /// An empty id plays nothing. A non-looped sound ends the action immediately, while a looped
    /// one keeps it running.
    /// </summary>
    public override void Start()
    {
        base.Start();
        if (0 < _soundId.Length)
        {
            _soundDescriptor = SoundManager.PlaySound(_soundId, _looped);
        }
        if (!_looped)
        {
            Finish();
        }
    }

    /// <summary>
    /// Only a looped sound is stopped, and only while App is initialized; the descriptor is dropped
    /// either way.
    /// </summary>
    protected override void Release()
    {
        if (_soundDescriptor != null)
        {
            if (_looped && App.IsInitialized())
            {
                App.Instance().soundManager.TryStopSound(_soundDescriptor.Value);
            }
            _soundDescriptor = null;
        }
        base.Release();
    }
}
