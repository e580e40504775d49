using System;
using UnityEngine;

/// <summary>
/// Heroes button of the shared screen background: the current hero and a list of the party's
/// heroes that rolls out to pick another one (HeroSelected tells the pick). Each hero's element
/// counts the new items the hero can wear.
/// </summary>
public class ChooseHeroButton : MonoBehaviour
{
    /// <summary>
    /// One hero of the list, with the count of new items for the hero.
    /// </summary>
    public class HeroElement : MonoBehaviour
    {
        public SpriteText counterText;
        public GameObject counterBadge;

        private int _counter;

        public void ResetCounter()
        {
            _counter = 0;
            ShowCounter();
        }

        public void IncreaseCounter()
        {
            _counter++;
            ShowCounter();
        }

        private void ShowCounter()
        {
            UnityUtils.SetVisible(counterBadge, _counter > 0);
            if (counterText != null)
            {
                counterText.Text = _counter.ToString();
            }
        }
    }

    public event Action<Hero> HeroSelected;

    /// <summary>
    /// The hero the button shows.
    /// </summary>
    public Hero selectedHero
    {
        get { throw new System.NotImplementedException(); }
        set { throw new System.NotImplementedException(); }
    }

    /// <summary>
    /// Rolls the list of heroes out (true) or in (false).
    /// </summary>
    public bool showHeroesList
    {
        get { throw new System.NotImplementedException(); }
        set { throw new System.NotImplementedException(); }
    }

    public void Init(App app, ShopConfig shopConfig)
    {
        throw new System.NotImplementedException();
    }

    public void RefreshHeroesList()
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Shows the heroes' stats again after their gear changed.
    /// </summary>
    public void UpdateHeroesStats()
    {
        throw new System.NotImplementedException();
    }

    public HeroElement GetHeroElement(Hero hero)
    {
        throw new System.NotImplementedException();
    }

    public void Shutdown()
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Stops the heroes in the list from being picked.
    /// </summary>
    public void DisableAllItemsSelector()
    {
        throw new System.NotImplementedException();
    }

    public void EnableAllItemsSelector()
    {
        throw new System.NotImplementedException();
    }
}
