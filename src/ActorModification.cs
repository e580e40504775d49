/*
 * Describes one change to an actor property and folds its value into a running total.
 */
using System;
using LitJson;
using UnityEngine;

public class ActorModification
{
    public ActorProperty property_;
    public ActorOperator operator_;
    public float value_;
    
    public ActorModification(ActorProperty property_, ActorOperator operator_, float value_)
    {
        this.property_ = property_;
        this.operator_ = operator_;
        this.value_ = value_;
    }
    
    /// <summary>
    /// ASSIGN, or a NaN total, replaces the total; otherwise the value is added, e.g. 5 plus 2
    /// gives 7.
    /// </summary>
    public void Apply(float value_, ref float prevValue)
    {
		if(operator_ == ActorOperator.ASSIGN || Double.IsNaN(prevValue))
		{
            prevValue = value_;
		}
		else
		{
            prevValue = prevValue + value_;
		}
    }
}
