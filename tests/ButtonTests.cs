/*
 * Builds a bare GameObject with a UIButton and a StringButtonProcessor. A simulated press should
 * pass the processor's data string to OnButtonPressed, unless the button's controlIsEnabled is
 * false.
 */
using UnityEngine;
using Xunit;

public class ButtonTests
{
    static StringButtonProcessor MakeButton(string data)
    {
        EngineLoop.Reset();
        var go = new GameObject("button");
        go.AddComponent<UIButton>();
        var processor = go.AddComponent<StringButtonProcessor>();
        processor.data = data;
        return processor;
    }

    [Fact]
    public void TapHandsOnTheButtonsData()
    {
        StringButtonProcessor processor = MakeButton("Inventory");
        string pressed = null;
        processor.OnButtonPressed += data => pressed = data;

        Assert.True(processor.GetComponent<UIButton>().SimulatePress());

        Assert.Equal("Inventory", pressed);
    }

    [Fact]
    public void DisabledButtonIgnoresTaps()
    {
        StringButtonProcessor processor = MakeButton("Inventory");
        int presses = 0;
        processor.OnButtonPressed += data => presses++;
        UIButton button = processor.GetComponent<UIButton>();

        button.controlIsEnabled = false;
        button.SimulatePress();

        Assert.Equal(0, presses);
    }
}
