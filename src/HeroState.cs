using System.Linq;
using System.Xml;
using System.Collections.Generic;

/// <summary>
/// Snapshot of a hero's combat stats (hp, damage, defence, softRate) computed from level, gear and
/// passive abilities.
/// </summary>
public class HeroState
{
    public HeroState(Hero hero, List<IEquippable> items, int partyLevel, CoreContext core)
    {
        Init(hero, items, partyLevel, core);
    }

    public HeroState(Hero hero, CoreContext core)
    {
        List<IEquippable> items = core.EquipedItems(hero.refId).Values.ToList();
        Init(hero, items, core.partyLevel, core);
    }

    /// <summary>
    /// Shared scratch buffer reused by every Init call. Not safe for concurrent use.
    /// </summary>
    static List<List<float>> _accumulateValues = null;

    public float hp { get; private set; }
    public float damage { get; private set; }
    public float defence { get; private set; }
    public float softRate { get; private set; }
    public DamageType damageType { get; private set; }

    void InitConfByItems(List<IEquippable> items, MutableActorConf conf, List<ActorModification> modifications, CoreContext core)
    {
        foreach (IEquippable item in items)
        {
            ActorConfCalculator.InitConfByItem(item, conf, core);
            ActorItemEffectProfile effect = item.GetItemEffect(core);
            if (effect != null)
            {
                effect.GetModifications(modifications, item.slot);
            }
        }
    }

    /// <summary>
    /// Only passive abilities contribute. paramsXml is parsed temporarily to build the profile and
    /// cleared afterwards so the shared ref does not keep it.
    /// </summary>
    void InitConfByPassiveAbilities(List<string> abilities, List<ActorModification> modifications)
    {
        XmlDocument doc = new XmlDocument();
        foreach (string abilityId in abilities)
        {
            AbilityHeroRef abilityRef = Reference.Find<AbilityHeroRef>(abilityId);
            if (abilityRef != null && abilityRef.passive)
            {
                abilityRef.paramsXml = MonoUtils.CreateElementFromText(doc, abilityRef.id, abilityRef.paramsAbility);
                var ability = ActorAbilityProfile.CreateInstance(abilityRef);
                if (ability.passiveBuff != null)
                {
                    ability.passiveBuff.ForEach(delegate(ActorModification m)
                    {
                        modifications.Add(m);
                    });
                }
                abilityRef.paramsXml = null;
            }
        }
    }

    /// <summary>
    /// Инициализирует состояние героя.
    /// </summary>
    /// <param name="hero">герой.</param>
    /// <param name="items">надетые на героя предметы...
    /// выбранные для рассчета состояния.</param>
    /// <param name="partyLevel">общий уровень группы.</param>
    /// <param name="core">ядро.</param>
    void Init(Hero hero, List<IEquippable> items, int partyLevel, CoreContext core)
    {
        ClassHeroRef heroRef = Reference.Get<ClassHeroRef>(hero.refId);
        MutableActorConf conf;

        // Stat tier grows by one every levelUpHeroStatesEachLevel party levels. Example: step 5
        // and party level 12 give tier 3. A step of 0 throws.
        ActorConfCalculator.InitHeroConfByReference(
            heroRef, 1 + partyLevel / core.app.conf.player.levelUpHeroStatesEachLevel, out conf);

        List<ActorModification> modifications = new List<ActorModification>();

        InitConfByItems(items, conf, modifications, core);

        InitConfByPassiveAbilities(hero.abilities_v2, modifications);

        // Item and passive modifications are all collected before accumulation, so both feed the
        // same totals.
        ActorConfCalculator.PrepareAccumulateValues(ref _accumulateValues);
        ActorConfCalculator.AccumulateValues(_accumulateValues, modifications);

        // Damage-related properties must be finalized before GetHeroStateDamage reads conf.
        // Defence, HP and softRate are computed after it and do not affect damage.
        ActorConfCalculator.CalculateActorPropertyLimited(ActorProperty.OFF_HAND_POWER, _accumulateValues, conf);
        ActorConfCalculator.CalculateActorPropertyLimited(ActorProperty.MAGIC_DAMAGE, _accumulateValues, conf);
        ActorConfCalculator.CalculateActorPropertyLimited(ActorProperty.MAGIC_DAMAGE_OFF_HAND, _accumulateValues, conf);
        ActorConfCalculator.CalculateActorPropertyLimited(ActorProperty.DAMAGE, _accumulateValues, conf);
        ActorConfCalculator.CalculateActorPropertyLimited(ActorProperty.DAMAGE_OFF_HAND, _accumulateValues, conf);

        damage = ActorConfCalculator.GetHeroStateDamage(heroRef, conf);
        damageType = heroRef.damageType;

        ActorConfCalculator.CalculateActorPropertyLimited(ActorProperty.DEFENCE, _accumulateValues, conf);
        ActorConfCalculator.CalculateActorPropertyLimited(ActorProperty.MAGIC_DEFENCE, _accumulateValues, conf);
        defence = conf.defence;

        ActorConfCalculator.CalculateActorPropertyLimited(ActorProperty.MAXHP, _accumulateValues, conf);
        hp = conf.maxHP;

        ActorConfCalculator.CalculateActorPropertyLimited(ActorProperty.SOFTRATE, _accumulateValues, conf);
        softRate = conf.softRate;
    }
}
