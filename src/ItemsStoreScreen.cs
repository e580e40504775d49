/*
 * Store variant of the items screen. It initialises the shared screen GUI in STORE mode with the
 * UI context as shop config provider. On each startup it selects the store tab and reports the
 * store launch with the item unlock level. On shutdown it clears the featured plate.
 */
using Zenmetor.Localization;

public class ItemsStoreScreen : UIItemsScreen {
    public ItemsStoreScreen(UIContext context) : base(context) {
    }

    public override void Init(UnityEngine.Transform uiCamera) {

        base.Init(uiCamera);
        _screenGui.Init(_context.app.coreCtx, _context, ItemsList.ContentType.STORE);
    }

    public override void StartUp() {
        base.StartUp();
        _screenGui.SetContentType(ItemsList.ContentType.STORE);
        _screenGui.Show();

        PlayHavenHandler.Handle_StoreLaunch(_context.itemUnlockedLevel);
    }

    public override void Shutdown() {
        base.Shutdown();
        _screenGui.Hide();
    }



    override protected string PrefabName() {
        return "ItemsStoreScreen";
    }

    public override string Name() {
        return "Store";
    }

    protected override string GetLocalizationName() {
        return Strings.GetString("Store");
    }
}
