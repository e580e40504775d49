/*
 * Groups the fusing panel's views (fuse slots, item preview and evolution preview) around one
 * target item. SetItem pushes the item to all three views, while UpdateItem refreshes only the
 * preview's description with a pending upgrade result.
 */
using UnityEngine;

public class FusingLab : MonoBehaviour
{
    public ItemsToFuse itemsToFuse;
    public FuseItemPreview itemPreview;
    public EvolutionPreview evolutionPreview;
    public ButtonProcessor infoButton;
    private CoreContext _coreContext;

    public void Init(CoreContext coreContext)
    {
        _coreContext = coreContext;

        itemsToFuse.Init(coreContext);
        itemPreview.Init(coreContext);
    }

    public void SetItem(MetaRunicItem runicItem)
    {
        itemPreview.SetItem(runicItem);
        evolutionPreview.SetItem(runicItem, _coreContext);
        itemsToFuse.SetItem(runicItem);
    }

    public void UpdateItem(MetaRunicItem runicItem, RunicItem.UpgradeResult upgradeResult)
    {
        itemPreview.UpdateItemDescription(runicItem, upgradeResult);
    }

    public void UpdateContent()
    {
    }

    private void Awake()
    {
        // The button is wired in Awake, but the dialog reads _coreContext, which is set only by
        // Init.
        infoButton.OnButtonPressed += Handle_InfoButtonPressed;
    }

    private void Handle_InfoButtonPressed()
    {
        RunicItemInfoDialog.ShowDialog(_coreContext.app);
    }
}
