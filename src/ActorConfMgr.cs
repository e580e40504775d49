/*
 * Keeps an actor's base stats and a second table that is recomputed from them by a set of active
 * modifications. Modifications are grouped into three lists by operator. They are either queued
 * and recomputed in full on the next Update, or committed at once for their single property.
 * Recalculation copies the current result into a shared old table and the base into a shared new
 * table, accumulates modification values through ActorConfCalculator, computes properties into the
 * new table, and fires per-property change events when a value moves.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

[Serializable]
public class ActorConfMgr
{
    private ActorConf _originalConf = new ActorConf();
    /// <summary>
    /// Reads return the modified table, but writes replace only the base table, so a change shows
    /// after the next commit.
    /// </summary>
    public ActorConf conf
    {
        get { return _modifiedConf; }
        set { value.CopyTo(_originalConf); }
    }
    
    private ActorConf _modifiedConf = new ActorConf();

	/// <summary>
	/// Set by the queued add and remove calls and cleared only when CommitModifications completes.
	/// </summary>
	private bool _modificateNextUpdate = false;
	
	/// <summary>
	/// These temporaries and the accumulators are static and shared by every manager; they hold
	/// data only for the duration of one commit.
	/// </summary>
	private static ActorConf _tmpOldConf;
	private static ActorConf _tmpNewConf;
	private List<List<ActorModification>> _modifications;
	private ActorsResolver _resolver;
	private static List<List<float>> _accumulateValues = null;
	
	public ActorConfMgr(ActorsResolver resolver, Actor actor)
	{		
		this.actor = actor;
		_resolver = resolver;

        // One list per operator value, so operator_ cast to int must be 0, 1 or 2.
        int modifications_size = 3;
		_modifications = new List<List<ActorModification> >(modifications_size);
       	for(int i = 0; i < modifications_size; i++) 
       	{ 
       		_modifications.Add(new List<ActorModification>()); 
   		} 
		ActorConfCalculator.PrepareAccumulateValues(ref _accumulateValues);
	}
   	
	private ActorConf _tmpOldConfProxy
	{set{ _tmpOldConf = value;} get{if(_tmpOldConf == null) _tmpOldConf = new ActorConf(); return _tmpOldConf;}}
	private ActorConf _tmpNewConfProxy
	{set{ _tmpNewConf = value;} get{if(_tmpNewConf == null) _tmpNewConf = new MutableActorConf(); return _tmpNewConf;}}

    private Actor actor { get; set; }
	
    /// <summary>
    /// Null and duplicates (checked by Contains) are ignored, and the change waits for Update.
    /// </summary>
    public void AddModification(ActorModification modification)
    {
        if(modification != null)
        {
			List<ActorModification> modifications = _modifications[(int)modification.operator_];
			
			if (!modifications.Contains(modification))
			{
				modifications.Add(modification); 
				_modificateNextUpdate = true;
			}
        }
    }
		
	public void AddAndCommitModification(ActorModification modification) 
	{
		CommitModification(modification, false);
	}

	public void RemoveAndCommitModification(ActorModification modification) 
	{		        
        CommitModification(modification, true);
	}
	
	/// <summary>
	/// Recomputes only modification.property_ and copies just that slot into the modified table.
	/// Nothing happens when the add or remove leaves the list size unchanged, for example when
	/// adding a modification that is already present.
	/// </summary>
	private void CommitModification(ActorModification modification, bool removeMod)
	{		
        if(modification != null)
        {
			List<ActorModification> modifications = _modifications[(int)modification.operator_];
            int oldModificationsCount = modifications.Count;
			if (!modifications.Contains(modification) && !removeMod)
			{
				modifications.Add(modification); 
			}
			else if(modifications.Contains(modification) && removeMod)
			{
				modifications.Remove(modification); 
			}

            if(oldModificationsCount != modifications.Count)
            {
                AccumulateValues(modification.property_);
				_modifiedConf.CopyTo(_tmpOldConfProxy);
				_originalConf.CopyTo(_tmpNewConfProxy);
                
                CommitModification(modification.property_);
				_modifiedConf.propertyByType(modification.property_, _tmpNewConfProxy.propertyByType(modification.property_));
            }
        }
	}
	
	/// <summary>
	/// Unlike AddModification, this needs a non-null modification.
	/// </summary>
	public void RemoveModification(ActorModification modification) 
	{
		List<ActorModification> modifications = _modifications[(int)modification.operator_];
		
		if (modifications.Contains(modification))
		{
			modifications.Remove(modification); 
			_modificateNextUpdate = true;
		}
	}
	
	public void Update()
    {
		if(_modificateNextUpdate)
		{
			CommitModifications();
		}
	}
	
	/// <summary>
	/// Bakes all current modifications into the base and clears every list, so they can no longer
	/// be removed one by one. It is skipped for a dead actor.
	/// </summary>
	public void ApplyModifications()
	{
		if(!actor.isAlive)
		{
			return;
		}
		CommitModifications();
		_modifiedConf.CopyTo(_originalConf);
		for(int i = 0; i < _modifications.Count; i++)
		{
			_modifications[i].Clear();
		}
	}

    private void AccumulateValues(ActorProperty property_)
    {
        ActorConfCalculator.PrepareAccumulateValues(property_, ref _accumulateValues);
       	for(int i = 0; i < _modifications.Count; i++) 
       	{ 
			for (int j = 0; j < _modifications[i].Count; j++)
			{
                ActorModification modification = _modifications[i][j];
                if(modification.property_ == property_)
                {
                    ActorConfCalculator.AccumulateValue(_accumulateValues, modification);
                }
			}
   		} 
    }
	
	private void AccumulateValues()
	{
        ActorConfCalculator.PrepareAccumulateValues(ref _accumulateValues);
       	for(int i = 0; i < _modifications.Count; i++) 
       	{ 
            ActorConfCalculator.AccumulateValues(_accumulateValues, _modifications[i]);
   		} 
	}

    private void CommitModification(ActorProperty property_)
    {
        // Writes the result into the new table; old and new values are compared exactly, and the
        // event fires only on a change.
        ActorConfCalculator.CalculateActorProperty(property_, _accumulateValues, _tmpNewConfProxy, Team.HEROES == actor.GetState().originTeam);

        if(_resolver.events.OnActorPropertyChange.ContainsKey(property_))
        {
            float old_value = _tmpOldConfProxy.propertyByType(property_);
            float new_value = _tmpNewConfProxy.propertyByType(property_);
            if(old_value != new_value)
            {
                LangUtils.InvokeEvent<Actor, float, float>(_resolver.events.OnActorPropertyChange[property_], actor, old_value, new_value);
            }
        }
    }
	
    /// <summary>
    /// For a dead actor it returns with the dirty flag still set, so a later Update retries the
    /// commit.
    /// </summary>
    public void CommitModifications()
    {
        if(!actor.isAlive)
        {
            return;
        }

		_modifiedConf.CopyTo(_tmpOldConfProxy);
		_originalConf.CopyTo(_tmpNewConfProxy);
        AccumulateValues();

       	for(int i = 0; i < _accumulateValues.Count; i++) 
       	{ 
            CommitModification((ActorProperty)i);
   		}

		_tmpNewConfProxy.CopyTo(_modifiedConf);
        _modificateNextUpdate = false;
    }
}
