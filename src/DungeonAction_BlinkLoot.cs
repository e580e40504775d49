/// <summary>
/// Copies the loot blinking settings from App.Conf() onto each blinker in the resolver's
/// filter_allLoot and starts each blinker. It then finishes inside Start, so it never waits for the
/// blinking to end.
/// </summary>
public class DungeonAction_BlinkLoot : GameAction
{	
	DungeonContext _ctx;
	
	public DungeonAction_BlinkLoot(DungeonContext ctx)
	{
		_ctx = ctx;		                     
	}
	
		public override void Start()
		{
			base.Start();
	
			var lootResolver = _ctx.processes.Get<DungeonLootResolver>();
			foreach (var loot in lootResolver.filter_allLoot)
			{
				loot.blinker.blinkBeginFreq = App.Conf().loot.blinkingFrequencyOnStart;
				loot.blinker.blinkEndFreq = App.Conf().loot.blinkingFrequencyOnEnd;
				loot.blinker.blinkingDuration = App.Conf().loot.blinkingDuration;
                loot.blinker.blinkColor = App.Conf().loot.blinkingColor;
                
                loot.blinker.Run();
			}
			
			this.Finish();
		}
}
