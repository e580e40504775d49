/*
 * A map entity that starts blocked and carries a message, icon path and items unlock level.
 * Unblock clears the flag, hides the linked token and disables the linked trigger, skipping either
 * link if it is null. ApplyState copies only the blocked flag.
 */
using System;
using System.Xml.Serialization;
using Zenmetor.Localization;

public class MapBlocker : MapEntity
{
    [Serializable]
    [XmlType("MapBlocker.Configuration")]
    public new class Configuration : EntityConfiguration
    {
        public LocalizedString message;
        public string iconPath;
        /// <summary>
        /// MapContext.GetMaxUnlockedItemsLevel counts this value only while the blocker is
        /// unblocked.
        /// </summary>
        public int itemsUnlockLevel;
    }

    public bool isBlocked = true;

    public MapBlocker.Configuration GetCfg()
    {
        return cfg as MapBlocker.Configuration;
    }

    public override void ApplyState(Entity other)
    {
        MapBlocker otherTyped = other as MapBlocker;
        if (otherTyped != null)
        {
            isBlocked = otherTyped.isBlocked;
        }
    }

    public void Unblock()
    {
        isBlocked = false;
        if (null != childToken)
        {
            childToken.visible = false;
        }

        if (null != childTrigger)
        {
            childTrigger.enabled = false;
        }
    }
}
