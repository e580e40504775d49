/*
 * Shows one social player as a list row with a shortened name, the score or a "not installed"
 * label, a portrait and a check mark. SetContent fills the row. Pressing its button flips the
 * player's check flag, updates the mark and raises OnPlayerChallengeTaped. Update hides the row
 * while its y position is 250 or more.
 */
using System;
using UnityEngine;

public class ChallengesPlayersDialogPlate : MonoBehaviour
{
	public SysFontText			playerName;
	public SpriteText			scoreText;
	public SimpleSprite			portrait;
	
	public ButtonProcessor		button;
	public PackedSprite			checker;
	
	private SocialHandler.Player _player;
	public SocialHandler.Player GetPlayer()
		{ return _player; }

	public event Action<ChallengesPlayersDialogPlate> OnPlayerChallengeTaped;

	private bool _visible = true;
	private bool visible
	{
		get { return _visible; }
		// Calls SetVisible only when the value changes, so the per-frame Update does not repeat
		// it.
		set { if (value != _visible) { _visible = value; UnityUtils.SetVisible(this.gameObject, value); } }
	}
	
	public void SetContent(SocialHandler.Player player)
	{
		_player = player;
		
		// A 15-character name becomes its first 12 characters plus "...".
		int maxLength = 12;
		string name = player.name;
		if(name.Length > maxLength)
		{		
			name = name.Substring(0, maxLength) + "...";
		}
		playerName.Text = name;		
		
		scoreText.Text = player.gameInstalled ? player.score.ToString() : Zenmetor.Localization.Strings.GetString("IDS_CHALLENGE_PLATE_LABEL_GAME_NOT_INSTALLED");
		
		// Uses the same flag-to-state mapping as the button handler.
		checker.SetState(player.check ? 0 : 1);	
		
		if(_player.portrait == null)
		{
			portrait.SetTexture(AssetBundlesUtils.LoadTexture(App.uiTexturesPath + "Heroes/NoneStd") as Texture2D);
		}
		else
		{
			portrait.SetTexture(_player.portrait);
		}
		portrait.SetUVs(new Rect(0.0f, 0.0f, 1.0f, 1.0f));
	}
	
	void Update()
	{
		visible = (transform.position.y < 250f);
	}
	
	void Awake()
	{
		button.OnButtonPressed += Handle_ChallengeButtonPressed;
	}
	
	private void Handle_ChallengeButtonPressed()
	{
		// The flag changes before listeners are invoked, so they see the new value.
		_player.check = !_player.check;
		checker.SetState(_player.check ? 0 : 1);
		
		LangUtils.InvokeEvent(OnPlayerChallengeTaped, this);
	}
	
	public void SetScrollList(IUIObject scrollList)
	{
		button.SetScrollList(scrollList);
	}
}
