/// <summary>
/// Plays the configurable soundId for SFX animation events only and ignores every other event type.
/// </summary>
public class ChestAnimationEventHandler : AnimationEventHandler {

	public string soundId = "ChestFell";

	protected override void DefaultOnAnimationEvent( AnimationEventHandler.EventParameters eventParameters )
	{
		if ( eventParameters.type == AnimEventType.SFX ){
			SoundManager.PlaySound(soundId);
		}
	}

}
