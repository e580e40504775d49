/*
 * Chooses the loading tip and its splash image for LoadingGUI, avoiding recent repeats. The static
 * constructor loads all tips and makes a first pick with the UNDEFINED context.
 * RotateLoadingScreen filters tips by context, tags and key, first falling back to no tags and
 * then to an UNDEFINED pick. Unless the context is UNDEFINED, it removes tips already shown and
 * picks one at random, recording it in history. When every match has already been shown, those
 * matches are dropped from history and the pick is retried.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;


public static class LoadingSplashRotator
{
    static List<LoadingTipRef>  allTips;
    static List<LoadingTipRef>  history;
    
    public static LoadingSplashRef  currentSplash;
    public static LoadingTipRef     currentTip;
    
    static LoadingSplashRotator()
    {
        allTips     = Reference.GetList<LoadingTipRef>();
        history     = new List<LoadingTipRef>();
        
        RotateLoadingScreen(LoadingTipRef.Context.UNDEFINED, null, null);
    }

    public static void RotateLoadingScreen(LoadingTipRef.Context context, IEnumerable<string> tags, string key)
    {
        // Tag filtering needs a non-empty sequence whose first entry is non-empty, so a list like
        // [""] turns it off.
        var useTagsFiltering = null != tags && tags.Count() > 0 && !String.IsNullOrEmpty(tags.FirstOrDefault());
        var useKeyFiltering  = !String.IsNullOrEmpty(key);

        var filteredTips = FilterTips(context, tags, key, useTagsFiltering, useKeyFiltering);

        // if no tips found, try without tags
        if (useTagsFiltering && filteredTips.Count() == 0)
            filteredTips = FilterTips(context, null, key, false, useKeyFiltering);

        // if still nothing found, simplest search
        if (filteredTips.Count() == 0)
        {
            // With UNDEFINED and still no match, the method returns and keeps the previous tip and
            // splash, which are null before any pick.
            if(context != LoadingTipRef.Context.UNDEFINED)
                RotateLoadingScreen(LoadingTipRef.Context.UNDEFINED, null, null);
            return;
        }


        IEnumerable<LoadingTipRef> visibleTips;

        if (context == LoadingTipRef.Context.UNDEFINED)
        {
            visibleTips = filteredTips;
        }
        else
        {
            // remove from found list history
            visibleTips = filteredTips.Except(history);
        }

        if (visibleTips.Count() > 0)
        {
            // Reseeds Unity's random generator from the current millisecond (0 to 999) before each
            // pick.
            UnityEngine.Random.seed = DateTime.Now.Millisecond;
            currentTip = RandomUtils.GetElement(visibleTips.ToList());
            currentSplash = Reference.Get<LoadingSplashRef>(currentTip.splashId);
            history.Add(currentTip);
        }
        else
        {
            // flush history and call again if tips with context, tags and key are too few
            history = history.Except(filteredTips).ToList();
            // The retry cannot land here again with the same filter. The matches are now out of
            // history and filteredTips is non-empty, so visibleTips is non-empty.
            RotateLoadingScreen(context, tags, key);
        }
    }

    static IEnumerable<LoadingTipRef> FilterTips(LoadingTipRef.Context context, IEnumerable<string> tags, string key, bool useTagsFiltering, bool useKeyFiltering)
    {
        return allTips.FindAll( 
                                tip =>
                                { 
                                    bool useContext  = tip.context != LoadingTipRef.Context.ANY;
                                    
                                    // With UNDEFINED every tip passes, ignoring tags and key.
                                    if( context == LoadingTipRef.Context.UNDEFINED ) return  true;

                                    // Tips with context ANY match any requested context; all
                                    // others must match exactly.
                                    if (useContext && context != tip.context)
                                        return false;

                                    bool usesKey = !String.IsNullOrEmpty( tip.key );
                                    bool usesTags = (tip.tags != null) && (tip.tags.Count > 0);

                                    bool keyMatched = false;
                                    bool tagsMathed = false;

                                    if( useKeyFiltering && usesKey )
                                        keyMatched = tip.key == key;
                                    
                                    if( useTagsFiltering && usesTags )
                                        tagsMathed = tags.Intersect(tip.tags).Count() > 0;

                                    // When a key is requested, the tip must have that exact key,
                                    // so a tip without a key fails. When tags are requested, the
                                    // tip must share at least one of them; with no tags requested,
                                    // only untagged tips pass. Example: requested tags ["boss"]
                                    // match a tip tagged ["boss","arena"], but with no tags
                                    // requested that tip is rejected.
                                    return  (keyMatched || !useKeyFiltering) && 
                                            (tagsMathed || (!useTagsFiltering && !usesTags));
                                });
    }
}
