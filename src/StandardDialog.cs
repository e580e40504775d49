/*
 * Shared dialog that loads a prefab by name, sets its title and body, and builds one CustomButton
 * per DialogButtonData. The buttons are laid out by buttonsAlligner and collected in the base
 * class buttons list. Other partial files call ShowDialog to make ready-made variants.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class StandardDialog : AbstractClosableButtonsDialog
{
    public UISpritesAlligner buttonsAlligner;
    
    public SpriteText titleText;
    public SpriteText mainText;

    protected override string GetPrefabName()
    {
        return "StandardDialog";
    }
    
    public static StandardDialog ShowDialog(App app, List<DialogButtonData> buttonsData, string title, string text, bool showCloseButton)
    {
	    return StandardDialog.ShowDialog(app, buttonsData, title, text, showCloseButton, false);
    }

    public static StandardDialog ShowDialog(App app, List<DialogButtonData> buttonsData, string title, string text, bool showCloseButton, bool useSmallPrefab)
    {
        // useSmallPrefab only picks the prefab name; everything after this line is the same for
        // both sizes.
        StandardDialog dialog = AbstractDialog.ShowDialog(app, useSmallPrefab ? "StandardDialogSmall" : "StandardDialog") as StandardDialog;
 
        if (showCloseButton)
        {
            // Close-button visibility is switched by layer: UI_LAYER_ID includes it, and layer 0
            // takes it off the UI layer.
            dialog.closeButton.gameObject.layer = UIContext.UI_LAYER_ID;
        }
        else
        {
            dialog.closeButton.gameObject.layer = 0;
        }
        
        dialog.titleText.Text = title;
        // Scaling runs after each text is assigned, so it works on the new string.
        UnityUtils.Scale(dialog.titleText);
        dialog.mainText.Text = text;
        UnityUtils.Scale(dialog.mainText);
        
        foreach (DialogButtonData buttonData in buttonsData)
        {
            CustomButton button = CustomButton.CreateButton(buttonData.buttonSize, buttonData.buttonColour, buttonData.buttonTitle, buttonData.buttonID);
            DialogButton linkedBehavior = button.AddDialogButton();

            dialog.buttonsAlligner.AddSprite(button.uiButton);
            // Buttons enter both the aligner and dialog.buttons in the same order as buttonsData.
            dialog.buttons.Add(linkedBehavior);
        }


        // Initialize is called only after every button has been created and added.
        dialog.Initialize(buttonsData);

        return dialog;
    }

    public override string DialogName()
    {
        return titleText.Text;
    }
}
