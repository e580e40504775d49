/*
 * Achievement record filled from reference data. name and description look up their ids in the
 * localization table on every read, and their setters ignore any assigned value.
 */
using UnityEngine;
using Zenmetor.Localization;

public class AchievementGCRef : ReferenceItem{
    public string nameId;
    public string descriptionId;    
    public string texture;
    public string gcId;
    public int maxValue;
    public string param1;
    public string param2;

    public AchievementType type;
    public AchievementContext context;

    public string name{get{return Strings.GetString(nameId);} private set{}}
    public string description{get{return Strings.GetString(descriptionId);} private set{}}

    public AchievementGCRef(string id)
        : base(id){}
}
