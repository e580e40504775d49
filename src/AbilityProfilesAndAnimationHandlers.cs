/*
 * Turns configuration data into area outlines, reactions to animation events, item effects and
 * ability profiles. AOEDebugLine draws an area form as a line loop once Unity starts it, then
 * destroys its object after a countdown. The three animation handlers subscribe to
 * ApplyAnimationEventHandler and answer matching events by hiding the actor and showing a floating
 * cue, shaking the camera, or playing a sound. The item-effect modes build their data in Init from
 * a config reference plus a float array, then write it into the actor's state or hand hit profiles
 * in Apply according to the item slot. The ability profiles parse XML child nodes in InitParams
 * and emit area actions by call number.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Draws an area form as a flat line loop around a point and removes its GameObject when its time
/// runs out. Init must fill the fields before Unity calls Start, because Start reads _form to
/// choose the shape.
/// </summary>
public class AOEDebugLine : MonoBehaviour
{
    private ActorFormProfile _form;
    private Vector3 _position;
    private Vector2 _direction;
    private LineRenderer _line;
    private float _duration;
    /// <summary>
    /// Seconds left before the object is destroyed. It starts at _duration and is counted down in
    /// Update.
    /// </summary>
    private float _rest;

    public static void Start(ActorFormProfile form, Vector3 position, Vector2 direction, float duration)
    {
    }

    /// <summary>
    /// Stores the form and the placement. The outline is drawn 0.3 units above the given point, and
    /// a NaN duration becomes 2 seconds.
    /// </summary>
    void Init(ActorFormProfile form, Vector3 position, Vector2 direction, float duration)
    {
        _form = form;
        _position = new Vector3(position.x, position.y + 0.3f, position.z);
        _direction = direction;
        _duration = Single.IsNaN(duration) ? 2f : duration;
    }

    // amount is number of lines
    // startIdx is start index in the vetices list
    // distance - is segment of a circle
    void DrawCircle(int amount, int startIdx, float distance)
    {
        // Makes room for amount + 1 points after startIdx. The extra point comes back round to
        // where the first one started, so with 15 lines the circle uses 16 points and lands on 360
        // degrees, closing the loop.
        _line.SetVertexCount(startIdx + amount + 1);

        for (int i = 0; i <= amount; i++)
        {
            // 360 / amount is integer division, so the step is a whole number of degrees: 24 for
            // 15 lines and 30 for 12. Each point rotates the left vector about the vertical axis,
            // is scaled to distance, and is placed around _position rather than a passed-in point.
            Vector3 direction = Quaternion.AngleAxis(360 / amount * i, Vector3.up) * Vector3.left;
            direction = direction.normalized * distance;
            _line.SetPosition(startIdx + i, _position + direction);
        }
    }

    /// <summary>
    /// Maps a 2D offset onto the ground plane: its x goes to world x and its y goes to world z,
    /// while the origin's height is kept. For example, origin (1, 2, 3) plus (4, 5) gives (5, 2,
    /// 8).
    /// </summary>
    Vector3 AddYAxis(Vector3 origin, Vector2 vector)
    {
        return new Vector3(origin.x + vector.x, origin.y, origin.z + vector.y);
    }

    /// <summary>
    /// Five points trace a closed box that starts at position and runs distance along direction,
    /// width wide. norm is direction turned a quarter turn clockwise. For direction (0, 1), width 2
    /// and distance 5, the offsets are (1,0), (-1,0), (-1,5), (1,5) and back to (1,0).
    /// </summary>
    void DrawRectangle(Vector3 position, Vector2 direction, int startIdx, float distance, float width) 
    {
        _line.SetVertexCount(startIdx + 5);
        Vector2 dirn = direction.normalized;
        Vector2 norm = new Vector2(dirn.y, -dirn.x);

        _line.SetPosition(startIdx, AddYAxis(position, norm * (width / 2)));
        _line.SetPosition(startIdx + 1, AddYAxis(position, -norm * (width / 2)));
        _line.SetPosition(startIdx + 2, AddYAxis(position, dirn * distance - norm * width / 2));
        _line.SetPosition(startIdx + 3, AddYAxis(position, dirn * distance + norm * width / 2));
        _line.SetPosition(startIdx + 4, AddYAxis(position, norm * width / 2));
    }

    /// <summary>
    /// Traces the outline of a plus sign centred on position. Its four arms are width / 2 wide on
    /// each side and reach distance forward, back, left and right. The twelve corners plus a repeat
    /// of the first give 13 points.
    /// </summary>
    void DrawCross(Vector3 position, Vector2 direction, int startIdx, float distance, float width)
    {
        _line.SetVertexCount(startIdx + 13);
        Vector2 dirn = direction.normalized;
        Vector2 norm = new Vector2(dirn.y, -dirn.x);

        float backWidth = width / 2;

        // The outline goes round once: forward arm, then the arm along -norm, then the back arm,
        // then the arm along norm. Each corner joins the next.
        _line.SetPosition(startIdx,     AddYAxis(position, dirn * backWidth    + norm * backWidth));
        _line.SetPosition(startIdx + 1, AddYAxis(position, dirn * distance     + norm * backWidth));
        _line.SetPosition(startIdx + 2, AddYAxis(position, dirn * distance     - norm * backWidth));
        _line.SetPosition(startIdx + 3, AddYAxis(position, dirn * backWidth    - norm * backWidth));

        _line.SetPosition(startIdx + 4, AddYAxis(position, -norm * distance    + dirn * backWidth));
        _line.SetPosition(startIdx + 5, AddYAxis(position, -norm * distance    - dirn * backWidth));
        _line.SetPosition(startIdx + 6, AddYAxis(position, -dirn * backWidth   - norm * backWidth));
        _line.SetPosition(startIdx + 7, AddYAxis(position, -dirn * distance    - norm * backWidth));
   
        _line.SetPosition(startIdx + 8, AddYAxis(position, -dirn * distance    + norm * backWidth));
        _line.SetPosition(startIdx + 9, AddYAxis(position, -dirn * backWidth   + norm * backWidth));

        _line.SetPosition(startIdx + 10, AddYAxis(position, norm * distance     - dirn * backWidth));
        _line.SetPosition(startIdx + 11, AddYAxis(position, norm * distance     + dirn * backWidth));
        _line.SetPosition(startIdx + 12, AddYAxis(position, dirn * backWidth    + norm * backWidth));

    }

    /// <summary>
    /// Draws a pie slice: the centre, then nine arc points from -angle/2 to +angle/2 in steps of
    /// angle / 8 degrees, then the centre again, for 11 points. With angle 90, the arc points sit
    /// at -45, -33.75 and so on up to +45. Each rotated vector is normalized, so only the heading
    /// of direction matters, not its length.
    /// </summary>
    void DrawSector(Vector3 position, Vector2 direction, int startIdx, float distance, float angle)
    {
        Vector3 flatDir = new Vector3(direction.x, 0f, direction.y);
        _line.SetVertexCount(startIdx + 11);
        _line.SetPosition(startIdx, position);
        for (int i = 0; i < 9; i++)
        {
            Vector3 dir = Quaternion.AngleAxis(-angle / 2f + i * (angle / 8f), Vector3.up) * flatDir;
            dir = dir.normalized * distance;
            _line.SetPosition(startIdx + i + 1, position + dir);
        }
        _line.SetPosition(startIdx + 10, position);
    }

    /// <summary>
    /// Chooses the drawing by form type. An infinite distance is drawn as radius 20. Form types
    /// other than the five listed draw nothing here.
    /// </summary>
    void Start()
    {
        _line = GetComponent<LineRenderer> ();

        if (_form.aoeType == ActorFormProfile.AOEType.CIRCLE)
        {
            DrawCircle(15, 0, Single.IsPositiveInfinity(_form.distance) ? 20f : _form.distance);
        }
        else if (_form.aoeType == ActorFormProfile.AOEType.RING)
        {
            // The ring puts the outer circle in points 0..15 and the 12-line dead-zone circle in
            // points 16..28. The line renderer joins point 15 to point 16, linking the two loops.
            int startIdx = 0;
            DrawCircle(15, 0, Single.IsPositiveInfinity(_form.distance) ? 20f : _form.distance);
            startIdx += 15;
            DrawCircle(12, startIdx + 1, _form.deadZone);
        }
        else if (_form.aoeType == ActorFormProfile.AOEType.RECTANGLE)
        {
            DrawRectangle(_position, _direction, 0, _form.distance, _form.width);
        }
        else if (_form.aoeType == ActorFormProfile.AOEType.CROSS)
        {
            DrawCross(_position, _direction, 0, _form.distance, _form.width);
        }
        else if (_form.aoeType == ActorFormProfile.AOEType.SECTOR)
        {
            DrawSector(_position, _direction, 0, _form.distance, _form.angle);
        }
        _rest = _duration;
    }

    /// <summary>
    /// Each frame subtracts the frame time from the remaining time and destroys the whole
    /// GameObject once it drops below zero. A NaN duration would skip the countdown entirely.
    /// </summary>
    void Update()
    {
        if (!Single.IsNaN(_duration))
        {
            _rest -= Time.deltaTime;

            if (_rest < 0f)
            {
                Destroy(gameObject);
            }
        }
    }
}

// Used for switching visiblity of FireDemon
public class FireDemonAnimationHandler : MonoBehaviour 
{
    ApplyAnimationEventHandler _applyAnimationEventHandler;

    // Used for FireDemon Tutorial
    public string PortalSoundId = "Portal";
    
	/// <summary>
	/// The object must also carry an ApplyAnimationEventHandler. Otherwise GetComponent returns
	/// null and the subscription throws.
	/// </summary>
	void Start() 
	{  
        _applyAnimationEventHandler = GetComponent<ApplyAnimationEventHandler>();  
        _applyAnimationEventHandler.OnApplyAnimation += Handle_ApplyAnimation;        
    }

    /// <summary>
    /// The apply check and the effect check are separate, so each part of the jump_away event is
    /// answered on its own. The apply part hides the actor's view underground. The effect part
    /// plays the portal sound and shows the cue.
    /// </summary>
    void Handle_ApplyAnimation(AnimationEventHandler.EventParameters eventParams)
    {
        if (eventParams.IsNecessaryApplyEvent("jump_away"))
        {
            // Both branches do nothing unless the object carries an ActorIdentifier that is bound
            // to an actor.
            ActorIdentifier actorIdentifier = GetComponent<ActorIdentifier>();

            if (null != actorIdentifier && null != actorIdentifier.actor)
            {
                actorIdentifier.actor.GetView().HideUnderGround(true);
            }
        }
        
        if (eventParams.IsNecessaryEffectEvent("jump_away"))
        {
            ActorIdentifier actorIdentifier = GetComponent<ActorIdentifier>();
            
            if (null != actorIdentifier && null != actorIdentifier.actor)
            {
                SoundManager.PlaySound(PortalSoundId);

                // Spawn floating text
                GameObject go = GameObject.Find("DungeonCamera");
                // Converting the actor's text anchor into UI coordinates needs the camera named
                // DungeonCamera. Without that camera, only the sound plays.
                if (go != null)
                {
                    Camera cam = go.GetComponent<Camera>();
                    if (cam != null)
                    {
                        Vector3 UIPos = UnityUtils.GameToUI(cam, actorIdentifier.actor.GetView().textPosition);
                        
                        // The localized cue is shifted by (-100, -10) from the converted point and
                        // uses the fire-lord cue style.
                        UIFloatingManager.AddText(Zenmetor.Localization.Strings.GetString("IDS_TUTORIAL_FIRELORD_CUE"), UIPos + new Vector3(-100f, -10f, 0f), UIFloatingStyle.COMBAT_FIRELORD_CUE);
                    }
                }
            }
        }
    }
}

/// <summary>
/// Shakes the camera when an animation event matches one of the entries configured in the
/// inspector.
/// </summary>
public class ShakeAnimationHandler : MonoBehaviour
{
    [Serializable]
    public class ShakeEvent
    {
        public AnimationEventHandler.EventParameters eventParams;
        public float magnitude;
        public float duration;
    }

    public ShakeEvent[] shakeEvents;

    private ApplyAnimationEventHandler _animationEventHandler;

    /// <summary>
    /// Maps event parameters to their entry and is built in Start. A later entry with equal
    /// parameters replaces an earlier one.
    /// </summary>
    private Dictionary<AnimationEventHandler.EventParameters, ShakeEvent> _shakeEvents 
        = new Dictionary<AnimationEventHandler.EventParameters, ShakeEvent>();

    void Start()
    {
        _animationEventHandler = GetComponent<ApplyAnimationEventHandler>();
        _animationEventHandler.OnApplyAnimation += Handle_ApplyAnimation;

        foreach (ShakeEvent shakeEvent in shakeEvents)
        {
            // Each entry's type is set to SHAKE before it becomes a key, so the key carries that
            // type whatever the inspector held. AddEvents must come after this loop, because it
            // registers only the keys present at that moment.
            shakeEvent.eventParams.type = AnimationEventHandler.AnimEventType.SHAKE;
            _shakeEvents[shakeEvent.eventParams] = shakeEvent;
        }
        AddEvents();
    }

    void Handle_ApplyAnimation(AnimationEventHandler.EventParameters eventParams)
    {
        ShakeEvent e;
        // Events not in the table are ignored. A match shakes the camera with that entry's
        // magnitude and duration.
        if (_shakeEvents.TryGetValue(eventParams, out e))
        {
            CamShaker.ShakeIfExist(e.magnitude, e.duration);
        }
    }

    void AddEvents()
    {
        // Passes the configured keys to the event handler as an array.
        _animationEventHandler.AddEvents(_shakeEvents.Keys.ToArray());
    }
}

/// <summary>
/// Plays a sound when an animation event matches a configured entry. It follows the same order as
/// ShakeAnimationHandler: subscribe, build the keys, then register them.
/// </summary>
public class SoundAnimationHandler : MonoBehaviour
{
    [Serializable]
    public class SoundEvent
    {
        public AnimationEventHandler.EventParameters eventParams;
        public string soundId;
    }
    
    public SoundEvent[] soundEvents;
    
    private ApplyAnimationEventHandler _animationEventHandler;
    
    private Dictionary<AnimationEventHandler.EventParameters, SoundEvent> _soundEvents 
        = new Dictionary<AnimationEventHandler.EventParameters, SoundEvent>();
    
    void Start()
    {
        _animationEventHandler = GetComponent<ApplyAnimationEventHandler>();
        _animationEventHandler.OnApplyAnimation += Handle_ApplyAnimation;
        
        foreach (SoundEvent soundEvent in soundEvents)
        {
            // As in the shake handler, each key is stamped with the SHAKE type before it is
            // stored.
            soundEvent.eventParams.type = AnimationEventHandler.AnimEventType.SHAKE;
            _soundEvents[soundEvent.eventParams] = soundEvent;
        }
        AddEvents();
    }
    
    void Handle_ApplyAnimation(AnimationEventHandler.EventParameters eventParams)
    {
        SoundEvent e;
        // Unmatched events are ignored. A match plays that entry's sound id.
        if (_soundEvents.TryGetValue(eventParams, out e))
        {
            SoundManager.PlaySound(e.soundId);
        }
    }
    
    void AddEvents()
    {
        _animationEventHandler.AddEvents(_soundEvents.Keys.ToArray());
    }
}

/// <summary>
/// Item effect that attaches actor modifications as satellites to the target side of the owner's
/// hand hit profiles.
/// </summary>
public class ConfigurationTargetBuffMode : ActorItemEffectProfile
{
    protected List<AbilityXmlHelper.ActorMod> _actorModList;

    /// <summary>
    /// Callers get the list Init built through a read-only wrapper.
    /// </summary>
    public IList<AbilityXmlHelper.ActorMod> actorModList
    {
        get
        {
            return _actorModList.AsReadOnly();
        }

        set { }
    }

    protected override void Init(ItemEffectRef conf, float[] values)
    {
        _actorModList = AbilityXmlHelper.GetActorModList(conf.effects, conf.params_);

        // inplace parameter replacement
        int length = Mathf.Min(_actorModList.Count, values.Length);
        // Only the first min(count, values.Length) entries are examined. An entry flagged
        // override_ holds a 1-based index in am.value_, which is replaced by that value rounded by
        // Convert.ToInt32. For example, value_ 2 reads values[1], and 7.6 becomes 8.
        for (int i = 0; i < length; ++i)
        {
            if (_actorModList[i].override_)
            {
                int idx = (int)(_actorModList[i].am.value_ - 1f);
                _actorModList[i].am.value_ = Convert.ToInt32(values[idx]);
            }
        }
    }

	public override void Apply(Actor actor, ActorsResolver resolver, ItemSlot slot)
	{
        // A slot other than OFF_HAND feeds the main hand, and a slot other than MAIN_HAND feeds
        // the off hand, so a slot that is neither feeds both. Each hand is updated in both
        // hitProfile and hitProfile2. The off hand is updated only when hitProfile has one.
        if (slot != ItemSlot.OFF_HAND)
        {
            ActorAbilityProfile.AddModificationSatelites(
                    this,
                    _actorModList,
                    ref actor.GetState().hitProfile.mainHand.satelitesForTarget);

            ActorAbilityProfile.AddModificationSatelites(
                    this,
                    _actorModList,
                    ref actor.GetState().hitProfile2.mainHand.satelitesForTarget);
        }

        if (slot != ItemSlot.MAIN_HAND && actor.GetState().hitProfile.offHand != null)
        {
            ActorAbilityProfile.AddModificationSatelites(
                    this,
                    _actorModList,
                    ref actor.GetState().hitProfile.offHand.satelitesForTarget);

            ActorAbilityProfile.AddModificationSatelites(
                    this,
                    _actorModList,
                    ref actor.GetState().hitProfile2.offHand.satelitesForTarget);
        }
	}
}


/// <summary>
/// Same as the buff mode, except that each replaced value is negated, so 7.6 is stored as -8.
/// </summary>
public class ConfigurationTargetDebuffMode : ConfigurationTargetBuffMode
{
    protected override void Init(ItemEffectRef conf, float[] values)
    {
        _actorModList = AbilityXmlHelper.GetActorModList(conf.effects, conf.params_);

        // inplace parameter replacement
        int length = Mathf.Min(_actorModList.Count, values.Length);
        for (int i = 0; i < length; ++i)
        {
            if (_actorModList[i].override_)
            {
                int idx = (int)(_actorModList[i].am.value_ - 1f);
                _actorModList[i].am.value_ = -Convert.ToInt32(values[idx]);
            }
        }
    }
}

/// <summary>
/// Item effect that adds configuration modifications to the actor's confMgr and splits
/// hand-specific properties by slot.
/// </summary>
public class ConfigurationMode : ActorItemEffectProfile
{
    private List<ActorModification> _modifications;

    protected override void Init(ItemEffectRef conf, float[] values)
    {
        _modifications = AbilityXmlHelper.GetList(conf.params_);

        // inplace parameter replacement
        int length = Mathf.Min(_modifications.Count, values.Length);
        for (int i = 0; i < length; ++i)
        {
            // Unlike the target modes, every modification here is read as a 1-based index with no
            // override flag: value_ 1 takes values[0]. Only the first min(count, values.Length)
            // are rewritten.
            int idx = (int)_modifications[i].value_ - 1;
            _modifications[i].value_ = Convert.ToInt32(values[idx]);
        }
    }

    public override void Apply(Actor actor, ActorsResolver resolver, ItemSlot slot)
    {
        // A fresh list is built on each call and holds only new copies, so the stored
        // modifications are never handed to confMgr themselves.
        List<ActorModification> modifications = new List<ActorModification>();

        GetModifications(modifications, slot);

        modifications.ForEach(m => actor.GetState().confMgr.AddModification(m));
    }

    /// <summary>
    /// For a property with an off-hand counterpart, OFF_HAND yields only the off-hand property,
    /// MAIN_HAND and BOTH_HANDS yield only the original, and any other slot yields both. When there
    /// is no counterpart, it adds nothing and returns false.
    /// </summary>
    public bool AddOffHandModification(ActorModification m, List<ActorModification> outModifications, ItemSlot slot)
    {
        ActorProperty offHandProp = ActorConfCalculator.GetOffHandProperty(m.property_);
        if (offHandProp != ActorProperty.UNDEFINED)
        {
            if (slot != ItemSlot.MAIN_HAND && slot != ItemSlot.BOTH_HANDS) 
            {
                outModifications.Add(new ActorModification(offHandProp, m.operator_, m.value_));
            }
                
            if (slot != ItemSlot.OFF_HAND) 
            {
                outModifications.Add(new ActorModification(m.property_, m.operator_, m.value_));
            }

            return true;
        }
        return false;
    }
    
    public override void GetModifications(List<ActorModification> outModifications, ItemSlot slot)
    {
        _modifications.ForEach(m => {
            // A property without an off-hand counterpart is copied unchanged, whatever the slot.
            if (!AddOffHandModification(m, outModifications, slot))
            {
                outModifications.Add(new ActorModification(m.property_, m.operator_, m.value_));
            }
        });
    }
}

/// <summary>
/// Item effect that puts a damage-over-time profile directly on its owner when applied.
/// </summary>
public class DotMode : ActorItemEffectProfile
{
    /// <summary>
    /// One shared empty effects list, passed to every DotMode's profile parsing.
    /// </summary>
    private static List<String> _noEffects = new List<String>();

    private ActorDotProfile _dotProfile;

    protected override void Init(ItemEffectRef conf, float[] values)
    {
		_dotProfile = AbilityXmlHelper.DotProfile(conf.params_, _noEffects);

        // Damage is values[0] rounded up, so 4.2 gives 5.
        _dotProfile.damageProfile.damage = Mathf.CeilToInt(values[0]);
    }

    public override void Apply(Actor actor, ActorsResolver resolver, ItemSlot slot)
    {
        // The DoT goes straight onto the actor itself, with no source, as a passive DoT.
        resolver.abilityResolver.Dot(null, actor, _dotProfile, passive: true);
    }
}

/// <summary>
/// Reuses HotTargetMode.Apply but negates the rounded-up value, so 3.1 becomes -4.
/// </summary>
public class DotTargetMode : HotTargetMode
{
    protected override void Init(ItemEffectRef conf, float[] values)
    {
        _dotProfile = AbilityXmlHelper.DotProfile(conf.params_, conf.effects);

        _dotProfile.damageProfile.damage = -Mathf.CeilToInt(values[0]);
    }
}

/// <summary>
/// Item effect that sets the dot profile carried by the owner's hand hit profiles.
/// </summary>
public class HotTargetMode : ActorItemEffectProfile
{
    protected ActorDotProfile _dotProfile;

    protected override void Init(ItemEffectRef conf, float[] values)
    {
        _dotProfile = AbilityXmlHelper.DotProfile(conf.params_, conf.effects);

        _dotProfile.damageProfile.damage = Mathf.CeilToInt(values[0]);
    }

    /// <summary>
    /// Uses the same slot rules as ConfigurationTargetBuffMode.Apply. Any dot already on those
    /// profiles is replaced.
    /// </summary>
    public override void Apply(Actor actor, ActorsResolver resolver, ItemSlot slot)
    {
        if (slot != ItemSlot.OFF_HAND)
        {
            actor.GetState().hitProfile.mainHand.dot = _dotProfile;
            actor.GetState().hitProfile2.mainHand.dot = _dotProfile;
        }

        if (slot != ItemSlot.MAIN_HAND && actor.GetState().hitProfile.offHand != null)
        {
            actor.GetState().hitProfile.offHand.dot = _dotProfile;
            actor.GetState().hitProfile2.offHand.dot = _dotProfile;
        }
    }
}

public class StunMode : ActorItemEffectProfile
{
    private ActorStunProfile _stunProfile;

    protected override void Init(ItemEffectRef conf, float[] values)
    {
        _stunProfile = AbilityXmlHelper.StunProfile(conf.params_, new List<String>());

        // values[0] is a percentage and overrides the parsed rate only when it is nonzero, so 25
        // gives 0.25.
        if (values[0] != 0)
        {
            _stunProfile.rate = values[0] / 100f;
        }

        // values[1] overrides the stun animation time only when it is positive. Zero or a negative
        // value keeps the parsed time.
        if (0 < values[1])
        {
            _stunProfile.animProfile.time = values[1];
        }
    }

    /// <summary>
    /// OFF_HAND sets the off-hand stun profile. Every other slot sets the main hand's, replacing
    /// any previous one.
    /// </summary>
    public override void Apply(Actor actor, ActorsResolver resolver, ItemSlot slot)
    {
        if (slot == ItemSlot.OFF_HAND)
        {
            actor.GetState().hitProfile.offHand.stunProfile = _stunProfile;
        }
        else
        {
            actor.GetState().hitProfile.mainHand.stunProfile = _stunProfile;
        }
    }
}

public class Buff_Whirlwind : AOE_Common
{
    protected override void InitParams(XmlNode data)
    {
        base.InitParams(data);
        // Once the aoe entries are parsed, adds a whirlwind satellite that lasts as long as the
        // first one. The data needs at least one aoe node, because aoeProfiles[0] throws on an
        // empty list.
        AddTimeSatelite(this, new WhirlwindSatelite(), aoeProfiles[0].profile.duration, ref actorSatelites);
    }

    public override void EmmitAction(ActorsResolver resolver, Actor actor, int callNumber)
    {
        base.EmmitAction(resolver, actor, callNumber);
    }
}

public class AOE_Common : ActorAbilityProfile
{
    protected override void InitParams(XmlNode data)
    {
        aoeProfiles = new List<AbilityProfile<ActorAOEProfile>>();
        amountCallback = 0;

        // The loop casts every child to XmlElement, so the data must hold only element children.
        foreach (XmlElement node in data.ChildNodes)
        {
            if ("aoe" == node.Name)
            {
                AbilityProfile<ActorAOEProfile> prof = AbilityXmlHelper.AbilityAOEProfile(node, this);
                amountCallback += prof.maxActionPoints;

                // Each aoe node is parsed once and added maxActionPoints times, so callNumber
                // indexes the list directly. For example, nodes with 2 and 3 points give A, A, B,
                // B, B with amountCallback 5, and call 3 emits B.
                for (int i = 0; i < prof.maxActionPoints; ++i)
                {
                    aoeProfiles.Add(prof);
                }
            }
        }

        if (0 < aoeProfiles.Count)
        {
            // The drag profile comes from the first aoe node only. With no aoe nodes, it keeps its
            // previous value.
            dragProfile = aoeProfiles[0].profile.dragProfile;
        }
    }

    public override void EmmitAction(ActorsResolver resolver, Actor actor, int callNumber)
    {
        Vector3? pos = position;

        // The stored position is passed only while positionActual is set. Otherwise the emitted
        // action gets null.
        if (!positionActual)
        {
            pos = null;
        }

        // callNumber must be below amountCallback, the number of list entries.
        AbilityProfile<ActorAOEProfile> profile = aoeProfiles[callNumber];
        AbilityResolver.Emmit(resolver, actor, pos, profile.profile, targets, this);
    }
}

public class Buff_ModificationAttack : ActorAbilityProfile
{
    protected override void InitParams(XmlNode data)
    {
        // Capacity is set to the child count, which is an upper bound on the attack nodes found.
        attackProfiles = new List<AbilityProfile<AbilityAttackProfile>>(data.ChildNodes.Count);

        foreach (XmlElement node in data.ChildNodes)
        {
            if ("attack" == node.Name)
            {
                attackProfiles.Add(AbilityXmlHelper.AbilityProfileAttack(node, this, true));
            }
        }
    }
}

public class Buff_ModificationProperties : ActorAbilityProfile
{
    protected override void InitParams(XmlNode data)
    {
        // Passes the reference's effects, the node and the tag name mod to the helper, which fills
        // actorSatelites through the ref parameter.
        AbilityXmlHelper.AddModSatelites(this,
                                         reference.effects,
                                         data,
                                         "mod",
                                         ref actorSatelites);
    }
}

public class PassiveBuff_ModificationProperties : ActorAbilityProfile 
{
    protected override void InitParams(XmlNode data)
    {
        // Stores the parsed modification list as this ability's passive buff.
        passiveBuff = AbilityXmlHelper.ModList(data);
    }
}

public class AOE_Bomb : ActorAbilityProfile
{
    private float _knockBackRadius;
    private ActorKnockBackProfile _knockBackProfile;

    /// <summary>
    /// Reads the knock-back radius, speed and distance once from the app's resurrect config.
    /// ignoreImmune is set to 1.
    /// </summary>
    public override void Init()
    {
        _knockBackRadius = App.Instance().conf.resurrect.bombKnockBackRadius;
        _knockBackProfile = new ActorKnockBackProfile
        {
            speed = App.Instance().conf.resurrect.bombKnockBackSpeed,
            distance = App.Instance().conf.resurrect.bombKnockBackDistance,
            ignoreImmune = 1
        };
    }

    public override void EmmitAction(ActorsResolver resolver, Actor actor, int callNumber)
    {
        // Both areas share one set of start parameters built from the ability's position.
        AOEStartParams aoeParams = new AOEStartParams(position, Vector2.one);

        // The knock-back circle of the configured radius starts first, and the resurrect circle
        // starts after it.
        AOE knockBackAOE = new AOE(resolver, Team.HEROES, ActorTargets.ENEMIES);
        knockBackAOE.form = new ActorFormProfile()
        {
            distance = _knockBackRadius,
            aoeType = ActorFormProfile.AOEType.CIRCLE,
        };
        knockBackAOE.doDelegate = new AOEKnockBack(_knockBackProfile, null);

        resolver.abilityResolver.StartAction(knockBackAOE, aoeParams);

        AOE resurrectAOE = new AOE(resolver, Team.HEROES, ActorTargets.ENEMIES);
        // The resurrect circle's radius is unbounded. AOEDebugLine draws such a circle with radius
        // 20.
        resurrectAOE.form = new ActorFormProfile()
        {
            distance = Single.PositiveInfinity,
            aoeType = ActorFormProfile.AOEType.CIRCLE,
        };
        resurrectAOE.doDelegate = new AOEResurrectBomb(null);

        resolver.abilityResolver.StartAction(resurrectAOE, aoeParams);
    }
}
