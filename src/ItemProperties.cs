using UnityEngine;

public class ItemProperties
{
    public ItemEffectRef itemEffectRef;
    /// <summary>
    /// Three effect values. EffectsEquals reads indexes 0..2, so any replacement array needs at
    /// least three entries.
    /// </summary>
    public float[] effectValues = new float[3];
    public ActorProperty mainProperty;
    public float mainPropertyValue;
    public float maxMainProperty;
    public string name;

    public ItemProperties(ItemRef itemRef)
    {
        InitByItemRef(itemRef);
    }

    public ItemProperties(IItemRef iitemRef, CoreContext core)
    {
        if (iitemRef.IsRunic())
        {
            InitByRunicRef(iitemRef as RunicRef, core);
        }
        else
        {
            InitByItemRef(iitemRef as ItemRef);
        }
    }

    public ItemProperties(RunicRef runicItemRef, CoreContext core)
    {
        InitByRunicRef(runicItemRef, core);
    }

    public ItemProperties(IEquippable item, CoreContext core)
    {
        ActorItemEffectProfile effect = item.GetItemEffect(core);
        if (effect != null)
        {
            this.itemEffectRef = effect.reference;
            this.effectValues = effect.values;
        }
        item.GetMainProperty(out mainProperty, out mainPropertyValue, core);
        this.maxMainProperty = item.GetMaxMainProperty(core);
        this.name = item.GetItemRef().name;
    }

    void InitByItemRef(ItemRef itemRef)
    {
        this.itemEffectRef = 
            0 < itemRef.effectId.Length ? 
                ItemEffectRef.Find(itemRef.effectId, true) : 
                    null;
        if (this.itemEffectRef != null)
        {
            this.effectValues = itemRef.values;
        }
        itemRef.GetMainProperty(out this.mainProperty, out this.mainPropertyValue);
        this.maxMainProperty = itemRef.maxMainProperty;
        this.name = itemRef.name;
    }

    void InitByRunicRef(RunicRef runicItemRef, CoreContext core)
    {
        // itemUnlockedLevel is 1-based in the UI context. Subtracting one gives the index into
        // effectValues and bases, so a level of 0 gives -1 and throws.
        var unlockedLevel = core.app.uiCtx.itemUnlockedLevel - 1;//START AT 0
        var baseItemRef = runicItemRef.components[0].itemRef;
        this.itemEffectRef =
            0 < baseItemRef.effectId.Length ?
                ItemEffectRef.Find(baseItemRef.effectId, true) : 
                    null;
        if (this.itemEffectRef != null)
        {
            this.effectValues = runicItemRef.components[0].effectValues[unlockedLevel];
        }
        baseItemRef.GetMainProperty(out this.mainProperty, out this.mainPropertyValue);
        // Overrides the base item's main value with the runic component's value for the unlocked
        // level. The property type still comes from the base item.
        this.mainPropertyValue = runicItemRef.components[0].bases[unlockedLevel];
        ActorProperty mainPropertyUpgraded;
        float maxMainProperty;

        ActorConfCalculator.GetUpgradedMainPropertyValue(
            baseItemRef, 
            Reference.cache.rarityRefs[0].runicItemUpgradeForEvolution, 
            runicItemRef.components[0].bases[unlockedLevel], 
            out mainPropertyUpgraded, 
            out maxMainProperty, 
            core
        );

        this.maxMainProperty = maxMainProperty;
        this.name = baseItemRef.name;
    }

    public string GetFullItemNameLocalized(bool showRandomEffect)
    {
        if (this.itemEffectRef != null && !showRandomEffect)
        {
            // The format is fetched through localization so the order of name and effect can vary
            // by language.
            string postfix = Zenmetor.Localization.Strings.GetString("{0}{1}");
            return string.Format(postfix, name, itemEffectRef.name);
        }
        return name;
    }

    public bool EffectsEquals(ItemProperties property)
    {
        return
            effectValues[0] == property.effectValues[0] &&
            effectValues[1] == property.effectValues[1] &&
            effectValues[2] == property.effectValues[2];
    }

    /// <summary>
    /// Returns 0 when the main properties differ, which treats items of different kinds as equal.
    /// </summary>
    public static int Compare(ItemProperties x , ItemProperties y)
    {
        if (x.mainProperty != y.mainProperty) return 0;
        if (x.mainPropertyValue == y.mainPropertyValue) return 0;
        if (x.mainPropertyValue > y.mainPropertyValue) return 1;

        return -1;
    }
}
