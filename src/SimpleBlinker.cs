using UnityEngine;

/// <summary>
/// Makes an object blink after Run: for blinkingDuration seconds its material colour switches
/// between its own colour and blinkColor, blinkBeginFreq times a second at the start and
/// blinkEndFreq at the end; then the own colour comes back.
/// </summary>
public class SimpleBlinker : MonoBehaviour
{
    public float blinkBeginFreq = 1f;
    public float blinkEndFreq = 1f;
    public float blinkingDuration = 1f;
    public Color blinkColor = Color.white;

    private Material _material;
    private Color _ownColor;
    private float _time;
    private float _phase;
    private bool _running;

    public void Run()
    {
        Renderer view = GetComponent<Renderer>();
        if (view == null)
        {
            return;
        }
        if (!_running)
        {
            _material = view.material;
            _ownColor = _material.color;
        }
        _time = 0f;
        _phase = 0f;
        _running = true;
    }

    void Update()
    {
        if (!_running)
        {
            return;
        }
        _time += Time.deltaTime;
        if (_time >= blinkingDuration)
        {
            _running = false;
            _material.color = _ownColor;
            return;
        }
        float frequency = Mathf.Lerp(blinkBeginFreq, blinkEndFreq, _time / blinkingDuration);
        _phase += frequency * Time.deltaTime;
        _material.color = (_phase % 1f) < 0.5f ? blinkColor : _ownColor;
    }
}
