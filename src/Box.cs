using System;
using System.Collections.Generic;
using UnityEngine;

public class Box : Entity
{
    [Serializable]
	[System.Xml.Serialization.XmlType("Box.Configuration")]
	public class Configuration : EntityConfiguration
	{
	}

	public string refId;
	public int purchaseCount;
	public int freePurchases;
	private BoxRef _reference;
    private bool _referenceValid = true;

	public Box()
	{
	}

	public Box(string boxRefId)
	{
		this.refId = boxRefId;
	}

	public Box(BoxRef reference)
	{
		this.refId = reference.id;
	}

    public BoxRef GetReference()
    {
        return Reference.GetReferenceById<BoxRef>(this.refId, ref this._reference, ref this._referenceValid);
    }

    public RewardRef GenerateReward(CoreContext coreContext)
    {
        return GenerateReward(coreContext, false);
    }

    /// <summary>
    /// Weighted draw over randomRewards. Uses the special weights when special is set. Relies on
    /// _reference already being resolved by GetReference(), since it reads the field directly.
    /// </summary>
    public RewardRef GenerateReward(CoreContext coreContext, bool special)
    {
        float summ = special ? this._reference.specialSumWeight : this._reference.sumWeight;
        List<RewardRef> randomRewards = new List<RewardRef>();
        this._reference.randomRewards.ForEach(delegate(RewardRef rewardRef)
        {
            // Hero packs for heroes the player already owns are removed, and their weight is taken
            // off the total so the remaining odds still add up. Example: sumWeight 100, owned pack
            // 20 gives a range of 0..80.
            if (rewardRef.type == RewardRef.RewardType.HERO_PACK && coreContext.IsThereHero(rewardRef.rewardId))
            {
                summ -= special ? rewardRef.specialProbability : rewardRef.probability;
            }
            else
            {
                randomRewards.Add(rewardRef);
            }
        });

        // Each reward covers [progress, progress+probability). Example: weights 30 and 50 map
        // 0..30 to the first and 30..80 to the second.
        float position = UnityEngine.Random.Range(0f, summ);
        float progress = 0f;
        for (int i = 0; i < randomRewards.Count; i++)
        {
            var rand = randomRewards[i];
            float probability = special ? rand.specialProbability : rand.probability;
            if (position >= progress && position < progress + probability)
            {
                return rand;
            }
            progress += probability;
        }
        // Фоллбэк. На случай если не нашли выпоавший
        // приз, по какой-то причине
        return this._reference.randomRewards[UnityEngine.Random.Range(0, this._reference.randomRewards.Count - 1)];
    }

    /// <summary>
    /// purchaseCount is incremented before the draw, so the first opening checks tryRewards key 1.
    /// A matching key adds a second, fixed bonus reward.
    /// </summary>
    public List<ResultedReward> Open(CoreContext coreContext)
	{
		var list = new List <ResultedReward>();
		this.purchaseCount++;

		ResultedReward resultedReward;
			resultedReward = new ResultedReward();
		// Special weights are used whenever the box defines a non-zero specialSumWeight. This call
		// also resolves _reference, which GenerateReward needs.
		resultedReward.rewardRef = GenerateReward(coreContext, GetReference().specialSumWeight != 0);
		resultedReward.reward = RewardRef.GiveReward (coreContext.app, resultedReward.rewardRef);
		coreContext.app.saveFlags.Set(SaveManager.SaveType.Core);

			GameAnalytics.Log_MYSTERY_BOX_OPEN(
			   GetReference().id,
               resultedReward.rewardRef.rewardId,
			   this.purchaseCount);

		list.Add(resultedReward);

		if (GetReference().tryRewards.ContainsKey(this.purchaseCount))
		{
			ResultedReward resultedReward2;
				resultedReward2 = new ResultedReward();
			resultedReward2.rewardRef = GetReference().tryRewards[this.purchaseCount];
			resultedReward2.reward = RewardRef.GiveReward (coreContext.app, resultedReward2.rewardRef);
			coreContext.app.saveFlags.Set(SaveManager.SaveType.Core);

				GameAnalytics.Log_MYSTERY_BOX_BONUS_REWARD(
				   GetReference().id,
                   resultedReward2.rewardRef.rewardId,
				   this.purchaseCount);

			list.Add(resultedReward2);
		}

		return list;
	}

    public Box.Configuration GetCfg()
    {
        return this.cfg as Configuration;
    }
}
