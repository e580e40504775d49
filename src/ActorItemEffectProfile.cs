/*
 * Base for item effects. CreateInstance builds the subclass named by reference.className by
 * reflection, stores the reference and values, then calls the Init hook. Apply, GetModifications
 * and GetEffects are hooks that do nothing or return an empty list here.
 */
using System.Collections.Generic;
using System;

public class ActorItemEffectProfile
{
    public float[] values { get; private set; }
    public ItemEffectRef reference { get; private set; }

    public static ActorItemEffectProfile CreateInstance(ItemEffectRef reference, float[] values)
    {
        object instance = Activator.CreateInstance(Type.GetType(reference.className));
        ActorItemEffectProfile itemEffect = instance as ActorItemEffectProfile;
        itemEffect.reference = reference;
        itemEffect.values = values;
        itemEffect.Init(reference, values);
        return itemEffect;
    }
    public ActorItemEffectProfile()
    {
    }

    protected virtual void Init(ItemEffectRef conf, float[] values)
    {
    }

    public virtual void Apply(Actor actor, ActorsResolver resolver, ItemSlot slot)
    {
    }

    public virtual void GetModifications(List<ActorModification> outModifications, ItemSlot slot)
    {
    }

    public virtual List<string> GetEffects()
    {
        return new List<string>();
    }
}
