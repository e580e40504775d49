/*
 * A single node of the skills tree. SetupContent loads the skill's icon texture, keeps its
 * material, and turns button presses into OnSkillClicked with the skill. UpdateContent then
 * redraws the rank text, its color, the glow and a gray shader fill from the calculator. If the
 * texture is missing, SetupContent logs an error and returns before the material and the button
 * are set.
 */
using UnityEngine;
using System;


public class TreeSkillGUI : MonoBehaviour 
{
    public SimpleSprite skillSprite;
    public GameObject skillSpecial;
    
    public GameObject rankPlate;
    public SpriteText rankValue;
    public GameObject rankGlow;
    public GameObject rankSpecial;
    public Color rankSpecialColor;
    public Color rankGlowColor;
    public Color rankDisabledColor;

    public ButtonProcessor buttonHandler;
    
    public System.Action<TreeSkillInfo> OnSkillClicked;
    
    private TreeSkillInfo skill;
    private SkillsTreeCalculator calc;
    private Material skillMaterial;

    public void SetupContent(TreeSkillInfo skill, SkillsTreeCalculator calc)
    {
        this.skill = skill;
        this.calc = calc;
        
        var tex = AssetBundlesUtils.CheckLoadAndInstantiateTexture(App.uiTexturesPath + "Abilities/" + skill.texture);
        if (tex == null) {
            Debug.LogError("Cannot find texture: " + skill.texture);
            return;
        }
        skillSprite.SetTexture(tex);
        this.skillSprite.SetUVs(new Rect(0, 0, 1, 1));
        this.skillMaterial = skillSprite.renderer.material;
            
        // The lambda captures the skill passed in, so each node always reports its own skill.
        this.buttonHandler.OnButtonPressed +=  () => { LangUtils.InvokeEvent<TreeSkillInfo>(this.OnSkillClicked, skill); };
        
        
    }

    public void UpdateContent()
    {
        var app = App.Instance();
        bool isAvailableInView = this.calc.IsSkillAvailableInView(this.skill);
        
        rankPlate.SetActiveRecursively(isAvailableInView);
        rankValue.Text = this.skill.curPoints.ToString();
        
        // Colors go by priority: max rank first, then glow while the hero has free points,
        // otherwise the disabled color.
        if(this.skill.curPoints == this.skill.maxPoints)
        {
            this.rankValue.Color = rankSpecialColor;
        }
        else if(this.calc.GetCurAvailablePoints(app.coreCtx) > 0)
        {
            this.rankValue.Color = rankGlowColor;
        }
        else
        {
            this.rankValue.Color = rankDisabledColor;
        }
        
        skillSpecial.active = this.skill.curPoints == this.skill.maxPoints;
        rankSpecial.active = this.skill.curPoints == this.skill.maxPoints;
        // The glow shows only on a visible skill below its maximum while points remain. It reads
        // rankPlate.active, which was set just above.
        rankGlow.active = (this.skill.curPoints != this.skill.maxPoints && this.rankPlate.active && this.calc.GetCurAvailablePoints(app.coreCtx) > 0);

        // _GrayLineX is the share of ranks filled, so 2 of 3 gives about 0.67. The gray level is
        // 0.9 for visible skills and 0.5 for the rest.
        this.skillMaterial.SetFloat("_GrayLineX", (float)this.skill.curPoints / (float)this.skill.maxPoints);
        this.skillMaterial.SetFloat("_GrayLineY", 0f);
        this.skillMaterial.SetFloat("_GrayLevel", isAvailableInView ? 0.9f : 0.5f);
    }
    
    
}
