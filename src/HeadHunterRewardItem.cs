/*
 * Shows a single reward slot, either at once or with a reveal animation. Awake creates two
 * reference views, each under the transform of one of the two alpha animations. SetContent hides
 * the shine and the bottom view, then fills the top view with a question mark, an item or a
 * currency amount. SetContentAnimationaly puts a question mark in the bottom view and the reward
 * in the top view, then restarts both alpha animations from time zero with the shine looping.
 */
using Zenmetor.QuestSystem;
using Zenmetor.Localization;
using UnityEngine;

public class HeadHunterRewardItem : MonoBehaviour
{
    public UIAnimationCurves        shineAnimation;
    public UIAnimationCurves        mainAlpha0to1Animation;
    public UIAnimationCurves        secondAlpha1to0Animation;
    public PackedSpriteZeroAnimator mark;

    private ReferenceView _topReferenceView;
    private ReferenceView _bottomReferenceView;

    public void SetContent(App.IdAmountPair amountPair)
    {
        UnityUtils.SetVisible(shineAnimation.gameObject, false);
        UnityUtils.SetVisible(_bottomReferenceView.gameObject, false);

        // A null pair means the reward is unknown, and a question mark is shown instead.
        if (amountPair == null)
        {
            _topReferenceView.SetSpecialContent(ItemView.SpecialContent.QUESTION);
        }
        else if (amountPair.IsItem())
        {
            var item = Reference.GetIItemRef(amountPair.id);
            _topReferenceView.SetItem(item);
        }
        else if (amountPair.IsCurrency())
        {
            var item = Reference.Get<BaseCurrencyRef>(amountPair.id);
            _topReferenceView.SetReference(item, amountPair.amount);
        }
         
        _topReferenceView.selected = false;        
    }

    public void SetContentAnimationaly(App.IdAmountPair amountPair)
    {
        // A null pair takes the static path, so no animation starts.
        if (amountPair == null)
        {
            SetContent(null);
            return;
        }     
        
        UnityUtils.SetVisible(_bottomReferenceView.gameObject, true);

        _bottomReferenceView.selected = false;
        _bottomReferenceView.SetSpecialContent(ItemView.SpecialContent.QUESTION);

        if (amountPair.IsItem())
        {
            var item = Reference.GetIItemRef(amountPair.id);
            _topReferenceView.SetItem(item);
        }
        else if(amountPair.IsCurrency())
        {
            var item = Reference.Get<BaseCurrencyRef>(amountPair.id);
            _topReferenceView.SetReference(item, amountPair.amount);
        }
        else
        {
            _topReferenceView.SetSpecialContent(ItemView.SpecialContent.QUESTION);            
        }
        _topReferenceView.selected = false;        

        UnityUtils.SetVisible(shineAnimation.gameObject, true);

        shineAnimation.CollectElements();
        // The shine loops with no end. SetContent hides its object.
        shineAnimation.PlayForever = true;
        shineAnimation.Play();

        mainAlpha0to1Animation.CollectElements();
        // The relative time is reset to 0 so that every call replays the fade from its start.
        mainAlpha0to1Animation.SetRelativeTime(0f);
        mainAlpha0to1Animation.Play();

        secondAlpha1to0Animation.CollectElements();
        secondAlpha1to0Animation.SetRelativeTime(0f);
        secondAlpha1to0Animation.Play();
    }

    void Awake()
    {
        // Both views exist only after Awake, so SetContent calls made before Awake would find them
        // null.
        _topReferenceView = ReferenceView.Create(mainAlpha0to1Animation.transform);
        _topReferenceView.selected = false;

        _bottomReferenceView = ReferenceView.Create(secondAlpha1to0Animation.transform);
        _bottomReferenceView.selected = false;
    }
}
