/*
 * Builds a one-line label of a hero's damage, defence and hit points, truncated to integers
 * through HeroState. A null hero clears the label.
 */
using UnityEngine;

public class StatsBoard : MonoBehaviour {
    public SpriteText label;
	
	public void SetHero(Hero hero, CoreContext coreContext)
	{
	    if(hero == null)
	    {
	        label.Text = "";
            return;
	    }
		
		HeroState state = new HeroState(hero,coreContext);
		int hp = (int)state.hp;
		int dmg = (int)state.damage;
		int def = (int)state.defence;
		
		// The leading symbol depends on damage type. Any other type leaves the previous label text
		// in place.
		switch(state.damageType)
		{
		case DamageType.PHYSICAL:
			label.Text = " {"+dmg+" }"+def+" ~"+hp;
			break;
		case DamageType.MAGIC:
			label.Text = " |"+dmg+" }"+def+" ~"+hp;
			break;
		default: break;
		}
	}
}
