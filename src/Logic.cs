using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.XPath;
using LitJson;

/// <summary>
/// Builds a MAX_ROWS by MAX_COLS grid of skills from the hero's ability references. Row 0 holds
/// passive skills; rows 1 and up hold active skills, each row being a chain read left to right.
/// </summary>
public class SkillsTreeCalculator
{
    public static int MAX_ROWS = 4;
    public static int MAX_COLS = 6;

    private TreeSkillInfo[, ] skills;
    private Hero hero;
	
    public SkillsTreeCalculator(Hero hero) 
	{
        this.hero = hero;
        this.skills = new TreeSkillInfo[MAX_ROWS, MAX_COLS];
        var abilities = hero.GetReference().abilitiesRef;
        foreach (var ability in abilities) 
		{
            // Reference coordinates are 1-based, so x=1,y=1 lands in cell [0,0]. A reference with
            // x or y outside 1..MAX_COLS or 1..MAX_ROWS throws here.
            var foundSkill = this.GetSkillAtPosition(ability.y - 1, ability.x - 1);
            if (foundSkill == null) 
			{
                // The first ability seen at a grid cell creates the skill. Every later ability at
                // the same cell only fills another rank slot in it.
                foundSkill = new TreeSkillInfo() {
                    col = ability.x - 1,
                    row = ability.y - 1,
                    maxPoints = ability.maxPoints,
                    pointsRequired = ability.pointRequired,
                    name = ability.name,
                    texture = ability.iconPrefabName,
                    abilities = new AbilityHeroRef[ability.maxPoints + 1] // 1 based!
                };
                this.skills[ability.y - 1, ability.x - 1] = foundSkill;
        	}
			
			// The array has maxPoints + 1 slots and is indexed by rank, so a skill with maxPoints
			// 3 uses slots 1..3. A rank above maxPoints throws.
			foundSkill.abilities[ability.rank] = ability; // WARNING: 1 based!
			// Slot 0 is a copy of rank 1, so a skill with no points still has a description to
			// show.
			if (ability.rank == 1) 
				foundSkill.abilities[0] = ability; // The firs ablity goes to 0'th cell
        }
		
        if (hero.abilities_v2.Count > 0)
		{
			foreach (string abilityId in hero.abilities_v2)
			{
				var ability = Reference.Get<AbilityHeroRef>(abilityId);
                var foundSkill = this.GetSkillForSpecifiedAbility(ability);
                // curPoints becomes the highest slot holding this ability. Rank 1 sits in slots 0
                // and 1, so LastIndexOf gives 1 rather than 0.
                foundSkill.curPoints = foundSkill.abilities.ToList().LastIndexOf(ability);
				// Расставляем очки в топовых скиллах предшестенников, если были освоены некоторые из скиллов более глубокого уровня. 
				// Например освоен скилл из колонны 1 ряда 2, значит колонна 1 ряда 1 так же освоена полностью.
				if (foundSkill.row > 0)
				{
					// Every filled cell to the left in the same row is counted as fully upgraded,
					// because owning a later skill in the chain implies its predecessors are
					// maxed.
					for (int i = (foundSkill.col - 1); i >= 0; i--)
					{
						var skill = this.GetSkillAtPosition(foundSkill.row, i);
			            if (skill != null) 
			                skill.curPoints = skill.maxPoints;
					}
				}
			}
        }
        else
            this.Reset();
    }
    
    public TreeSkillInfo GetSkillForSpecifiedAbility(AbilityHeroRef ability)
    {
        return this.AllSkills().FirstOrDefault(s => s.abilities.Contains(ability));
    }

    /// <summary>
    /// Сколько доступных поинтов на получение нового скилла?
    /// </summary>
    /// <returns></returns>
    public int GetCurAvailablePoints(CoreContext core)
    {
        // Can be negative if more points were spent than levels and bonus give.
        return (this.GetMaxAvailablePoints(core) - (int)(this.hero.spentSkillPoints));
    }
    
    public int GetMaxAvailablePoints(CoreContext core)
    {
        int total = 0;
        // Adds the points of the first `level` level references, so level 3 sums entries 0, 1 and
        // 2. heroLevelRefs must have at least `level` entries.
        for (int i = 0; i < this.hero.level; i++)
        {
            total += Reference.cache.heroLevelRefs[i].skillPoints;
        }

		return total + (int)this.hero.bonusSkillPoints;
    }
    
    public void Reset()
    {
        foreach (var skill in this.AllSkills()) 
		{
            skill.curPoints = 0;
        }
        // The default skill always starts with one point after a reset. This throws if row 1 has
        // no skill at all.
        this.GetDefaultSkill().curPoints = 1; // Добавляем поинт для использования бесплатной активки
		// Counts only that free point, which is why ResetAvailable treats a total of 1 as "nothing
		// to reset".
		this.hero.spentSkillPoints = 1; // Помечаем что мы использовали сброс
        this.hero.abilities_v2 = this.GetTopmostAbilitiesIds(); // Calculate the reference againe
    }
    
    public IEnumerable<TreeSkillInfo> AllSkills()
    {
        for (int i = 0; i < MAX_ROWS; i++)
        {
            for (int j = 0; j < MAX_COLS; j++)
            {
                if(skills[i, j] != null){
                    yield return skills[i, j];
                }
            }
        }
    }
    
    public IEnumerable<TreeSkillInfo> AllActiveSkillsFirstCollum()
    {
        // Row 0 (passives) is skipped. Only the leftmost filled cell of each active row is
        // returned.
        for (int i = 1; i < MAX_ROWS; i++)
        {
            int j = 0;
            bool skillFound = false;
            while (j < MAX_COLS && !skillFound)
            {
                if (skills[i, j] != null && !skillFound){
                    skillFound = true;
                    yield return skills[i, j];
                }
                j++;
            }
        }
    }
    
    /// <summary>
    /// Когда мы можем проапгрейдить данный скилл?
    /// </summary>
    /// <param name="skill"></param>
    /// <returns></returns>
    public bool IsSkillAvailableToNextUpgrade(TreeSkillInfo skill)
    {
        bool selectedSkillIsFullyDeveloped = (skill.curPoints == skill.maxPoints);
        TreeSkillInfo predcessor = this.GetSkillPredcessor(skill);
        bool notTopNode = (predcessor != null);
        bool predcessorSkillIsFullyDeveloped = (notTopNode && predcessor.curPoints == predcessor.maxPoints);
        bool playerPointsReceivedCountIsSatisfied = (this.GetTotalSpentPoints() >= skill.pointsRequired);
        
        // Для дефолтного скилла (первой вертикали) условием разблокировки служит наличие поинта вообще
        // Остальные скиллы дополнительно еще требуют необходимого кол-ва поинтов для разблокировки
        return (skill.row == 0 ? !(selectedSkillIsFullyDeveloped) && playerPointsReceivedCountIsSatisfied : !(selectedSkillIsFullyDeveloped) && (playerPointsReceivedCountIsSatisfied && (!notTopNode || (notTopNode && predcessorSkillIsFullyDeveloped))));
    }
    
    /// <summary>
    /// Когда скилл доступен на отрисовку?
    /// </summary>
    /// <param name="skill"></param>
    /// <returns></returns>
    public bool IsSkillAvailableInView(TreeSkillInfo skill)
    {
        // A skill is shown if it has points, or if it could take its first point right now.
        return (skill.curPoints > 0 || (skill.curPoints == 0 && this.IsSkillAvailableToNextUpgrade(skill)));
    }
    
    /// <summary>
    /// Есть ли вообще смысл отображать кнопку которая ап'ит?
    /// </summary>
    /// <param name="core"></param>
    /// <returns></returns>
    public bool IsAnyUpgradesAvailable(CoreContext core)
    {
        bool isFullyUpgraded = true;
        foreach (var skill in this.AllSkills())
        {
            if(skill.curPoints != skill.maxPoints){
                isFullyUpgraded = false;
                break;
            }
        }
		// The upgrade button is offered only when free points remain and some skill is below its
		// maximum.
		return (this.GetCurAvailablePoints(core) > 0) && !isFullyUpgraded;
    }
    
    /// <summary>
    /// Получаем скилл который является предшественником заданного? Т.е. если например прокачан есть второй скилл, 
    /// то по просьбе понять из какого предака он состоит в поиске, получим как раз первый из той же строки
    /// </summary>
    /// <returns></returns>
    public TreeSkillInfo GetSkillPredcessor(TreeSkillInfo skill)
    {
        // Walks left from the skill's column, skipping empty cells, so a skill's predecessor need
        // not be directly adjacent.
        for (int i = skill.col - 1; i >= 0; i--)
        {
            if (skills[skill.row, i] != null)
                return skills[skill.row, i];
        }
        
        return null;
    }
    
    public void UpgradeSkill(TreeSkillInfo skill)
    {
        skill.curPoints++;
		// spentSkillPoints is kept separately from the sum of curPoints; the points still
		// available are worked out from it.
		hero.spentSkillPoints = (int)hero.spentSkillPoints + 1; // Добавляем очки в потраченные. Именно этим мы заставляем систему добавлять топовые и соеденять их с пасивками
        hero.abilities_v2 = this.GetTopmostAbilitiesIds();
    }
    
    public TreeSkillInfo GetSkillAtPosition(int row, int col)
    {
        // A full scan, not direct indexing. It returns null for out-of-range coordinates instead
        // of throwing.
        for (int i = 0; i < MAX_ROWS; i++)
        {
            for (int j = 0; j < MAX_COLS; j++)
            {
                if (skills[i, j] != null && skills[i, j].row == row && skills[i, j].col == col)
                {
                    return skills[i, j];
                }
            }
        }
        
        return null;
    }
    
    /// <summary>
    /// Получить дефолтную способность, имеем ли мы его в виду или нет
    /// </summary>
    /// <returns></returns>
    public TreeSkillInfo GetDefaultSkill()
    {
        for (int i = 0; i < MAX_COLS; i++)
        {
            // The default skill is the leftmost filled cell of row 1, the first active row.
            if (this.skills[1, i] != null)
                return this.skills[1, i];
        }
        return null;
    }
    
    public string GetSkillDescription(TreeSkillInfo skill)
    {
        return skill.abilities[skill.curPoints].description;
    }
    
    public string GetSkillUpgradeDescription(TreeSkillInfo skill)
    {
        return skill.abilities[skill.curPoints].upgradeDescription;
    }
    
    public List<AbilityHeroRef> GetTopmostAbilities()
    {
		List<AbilityHeroRef> res = new List<AbilityHeroRef>();
		
        for (int i = 0; i < MAX_ROWS; i++)
        {
            // Scans right to left. Every passive with points is added, but for active rows only
            // the rightmost skill with points is added.
            for (var j = (MAX_COLS - 1); j >= 0 ; j--)
            {
                if(skills[i, j] != null && skills[i, j].curPoints > 0)
				{
                    res.Add(skills[i, j].GetCurrentAbility());
					if (i > 0)
						break; // Not a passive skill so we have to move to the next vertical
				}
            }
        }

        return res;
    }
    
    public List<string> GetTopmostAbilitiesIds()
    {
        return this.GetTopmostAbilities().Select(a => a.id).ToList();
    }
    
    public void FullUpgrade(CoreContext core)
    {
        foreach (var skill in this.AllSkills()) 
		{
            skill.curPoints = skill.maxPoints;
        }
        this.hero.abilities_v2 = this.GetTopmostAbilitiesIds(); // Calculate the reference againe
    }
    
    public void ActiveSkillsFirstCollumUpgrade(CoreContext core)
    {    
        foreach (var skill in this.AllActiveSkillsFirstCollum()) 
		{
            skill.curPoints = skill.maxPoints;
        }
        this.hero.abilities_v2 = this.GetTopmostAbilitiesIds(); // Calculate the reference againe
    }
    
    public int GetResetPrice(App app)
    {
        // Rounded up. For example, level 7 at 1.5 per level gives 10.5, so the price is 11.
        return Mathf.CeilToInt(hero.level * app.conf.heroes.skillResetPricePerLevel);
    }
    
    public int GetTotalSpentPoints()
    {
        int total = 0;
        for (int j = 0; j < MAX_COLS ; j++)
        {
            for (int i = 0; i < MAX_ROWS; i++)
            {
                if(skills[i, j] != null){
                    total += skills[i, j].curPoints;
                }
            }
        }
        return total;
    }
    
    public void EstimateUnlockRequirements(TreeSkillInfo skill, out int reqTotalPoints, out int reqPredcessorPoints)
    {
        var predcessor = this.GetSkillPredcessor(skill);
        var totalPointsSatisfied = (this.GetTotalSpentPoints() >= skill.pointsRequired);
        var predcessorSkillsIsSatisfied = (predcessor != null && predcessor.curPoints == predcessor.maxPoints);
        var isExtremeRow = (skill.row == 0);
        
        reqTotalPoints = 0;
        reqPredcessorPoints = 0;
        
        // if we have extreme row
        if (isExtremeRow && !totalPointsSatisfied)
        {
            //  we need only total required. predcessor will be skipped automatically
            reqTotalPoints = skill.pointsRequired;
            reqPredcessorPoints = 0;
        }
        else if(!isExtremeRow) // not an extreme row
        {
            if(!totalPointsSatisfied){
                reqTotalPoints = skill.pointsRequired;
            }
            if(!predcessorSkillsIsSatisfied && predcessor != null){
                reqPredcessorPoints = predcessor.maxPoints;
            }
        }
        
    }
    
    /// <summary>
    /// Возможен ли сброс?
    /// </summary>
    /// <returns></returns>
    public bool ResetAvailable()
    {
        // A total of exactly 1 means only the free default point is spent.
        return !(this.GetTotalSpentPoints() == 1);
    }
    
    public IEnumerable<TreeSkillInfo> AllPassiveSkills()
    {
        // первая строка - проходим по ней
        for (int j = 0; j < MAX_COLS; j++)
        {
            if(skills[0, j] != null){
                yield return skills[0, j];
            }
        }
    }
    
    public string GetSkillRanksPacked()
    {
        var data = new StringBuilder();
        // Packs one digit per active row (that row's rightmost rank, or 0 if none), then one digit
        // per passive. A rank of 10 or more would take two characters.
        for (int i = 1; i < MAX_ROWS; i++)
        {
            int num = 0;
            for (int j = 0; j < MAX_COLS; j++)
            {
                TreeSkillInfo ai = skills[i, j];
                if (ai != null && ai.curPoints > 0)
                {
                    num = ai.curPoints;
                }
            }
            data.Append(num.ToString());
        }
        foreach (TreeSkillInfo info in this.AllPassiveSkills())
        {
            data.Append(info.curPoints.ToString());
        }
        return data.ToString();
    }
}

public class TreeSkillInfo 
{
    public string name;
    public int curPoints;
    public int maxPoints;
    public string texture;
    
    // position vertical (row) and horizontal (column)
    public int row;
    public int col;
    
    public TreeSkillGUI gui;

    public int pointsRequired;
    public AbilityHeroRef[] abilities;

    public AbilityHeroRef GetCurrentAbility()
    {
        // Returns null when the skill has no points. Callers that read .id or pass it on must
        // handle that.
        if (curPoints == 0)
            return null;
        return abilities[curPoints];
    }
}
