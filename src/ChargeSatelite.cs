/*
 * Serves as an EffectSatelite variant that matches only another ChargeSatelite passing the base
 * comparison. Its copies keep the prefab, dummy, autoFinish and parent.
 */
using UnityEngine;

public class ChargeSatelite: EffectSatelite
{
    public ChargeSatelite(GameObject prefab, DummyMgr.Type dummy): base(prefab, dummy)
    {}

    public ChargeSatelite(GameObject prefab, DummyMgr.Type dummy, bool autoFinish): base(prefab, dummy, autoFinish)
    {}

    public override bool IsTheSame(IInfluence influence)
    {
        ChargeSatelite charge = influence as ChargeSatelite;
        return charge != null && base.IsTheSame(charge);
    }

    public override IInfluence MakeTheSame()
    {
        return new ChargeSatelite(_prefab, _dummy, _autoFinish){parent = parent};
    }
}
