// Stands in for the UI toolkit's input manager (UIManager): the one instance (found, or made on an object
// named "UIManager"), the input block, and whether a pointer hit a control this frame.
using UnityEngine;

public class UIManager : MonoBehaviour
{
	static UIManager _instance;

	/// <summary>While true, no control takes input.</summary>
	public bool blockInput;

	int _hitFrame = -1;

	public static UIManager instance
	{
		get
		{
			if (_instance == null) _instance = FindObjectOfType(typeof(UIManager)) as UIManager;
			if (_instance == null) _instance = new GameObject("UIManager").AddComponent<UIManager>();
			return _instance;
		}
	}

	protected virtual void Awake()
	{
		if (_instance == null) _instance = this;
	}

	protected virtual void OnDestroy()
	{
		if (_instance == this) _instance = null;
	}

	/// <summary>Whether a pointer went to a control in this frame (so the game world shouldn't take it).</summary>
	public bool DidAnyPointerHitUI()
	{
		return _hitFrame == Time.frameCount;
	}

	/// <summary>Notes that a pointer went to a control in this frame (called by the controls' simulated touches).</summary>
	public void RecordPointerHit()
	{
		_hitFrame = Time.frameCount;
	}
}
