/*
 * Offers a discounted pack for one hero: ShowDialog builds the prefab, and Initialize fills the
 * portrait and text and subscribes to the base dialog's ButtonPressed event. Pressing "buy" closes
 * the win/lose dialog passed in, if there is one, clears the app flag, and opens the Packs screen
 * with that hero selected and marked for the special discount.
 */
using Zenmetor.Localization;

public class DiscountHeroPackDialog : AbstractClosableButtonsDialog 
{
    public HeroPortraitStd  portrait;
    public SpriteText       mainText;
    
    private ClassHeroRef    _heroRef;
    private AbstractDialog  _winLoseDialog;
    
    protected override string GetPrefabName() { return "DiscountHeroPackDialog"; }
    
    public static DiscountHeroPackDialog ShowDialog(App app, ClassHeroRef heroRef, AbstractDialog winLoseDialog)
    {
        var dlg = ShowDialog(app, "DiscountHeroPackDialog") as DiscountHeroPackDialog;
        dlg.Initialize(heroRef, winLoseDialog);
        return dlg;
    }
    
    private void Initialize(ClassHeroRef heroRef, AbstractDialog winLoseDialog)
    {
        _heroRef      = heroRef;
        _winLoseDialog = winLoseDialog;
        
        portrait.SetContent(heroRef);
        portrait.selected = false;
        
        this.ButtonPressed += Handle_ButtonPressed;
        mainText.Text = Strings.GetStringFormat("IDS_HERO_SPECIAL_DISCOUNT_TEXT", _heroRef.name);
    }
    
    /// <summary>
    /// Only the "buy" id is handled here; other button ids do nothing in this class.
    /// </summary>
    private void Handle_ButtonPressed(string buttonID)
    {
        if (buttonID == "buy")
        {
            if (_winLoseDialog != null)
                _winLoseDialog.CloseDialog();
            
            _app.onDiscountHeroPackDialog = false;
            var context = new UIContextStartUpProfile();
            context.currentClassHeroId = _heroRef.id;   
            context.screenNameToStart  = "Packs";
            context.specialDiscountHeroRefID = _heroRef.id;
            _app.SwitchToUIScreenFromDungeon(context);
        }
    }
}
