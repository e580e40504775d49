/*
 * Lays out one prefab per skill from the calculator on a grid between two anchors, keeps those
 * GameObjects so the next build can destroy them, and passes clicks on. A click moves the round
 * selector (row 0, the passives) or the quad selector onto the clicked skill and raises
 * OnSkillClicked again for the screen GUI. BuildTree has to run before UpdateContent and
 * SelectSkill, since both read calc and each skill's gui.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SkillsTreeViewer : MonoBehaviour
{
    public Transform parentPlane;
    public Transform upperLeftAnchor;
    public Transform lowerRightAnchor;
    
    public Transform roundSelector;
    public Transform quadSelector;
    
    public Transform[] columnsGrid;

    public System.Action<TreeSkillInfo> OnSkillClicked;

    private List<GameObject> instantiatedContent = new List<GameObject>();
    private SkillsTreeCalculator calc = null;

    public void BuildTree(SkillsTreeCalculator calc)
    {
        this.calc = calc;
        this.CleanTree();
        
        foreach (var skill in calc.AllSkills())
        {
            // Columns and rows map linearly between the anchors. With MAX_COLS 6, column 0 sits on
            // the left anchor, column 5 on the right, and column 2 two-fifths of the way across.
            // Rows use MAX_ROWS 4 the same way.
            float xpos = Mathf.Lerp(this.upperLeftAnchor.position.x, this.lowerRightAnchor.position.x, ((float)skill.col / (float)(SkillsTreeCalculator.MAX_COLS - 1)));
            float ypos = Mathf.Lerp(this.upperLeftAnchor.position.y, this.lowerRightAnchor.position.y, ((float)skill.row / (float)(SkillsTreeCalculator.MAX_ROWS - 1)));
        
            GameObject go = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + ((skill.row == 0) ? "TreeSkill_Round" : "TreeSkill_Quad"));
            go.transform.parent = parentPlane.transform;
            
            go.transform.position = new Vector3(xpos, ypos, parentPlane.position.z);
            
            this.instantiatedContent.Add(go);
            
            skill.gui = go.GetComponent<TreeSkillGUI>();
            skill.gui.SetupContent(skill, this.calc);
            // Each build creates new TreeSkillGUI objects, so each subscription belongs to a
            // freshly made node.
            skill.gui.OnSkillClicked += Handle_SkillClicked;
        }
        
        this.UpdateContent();
        // GetDefaultSkill returns the first skill in row 1. SelectSkill dereferences its gui, so
        // row 1 needs at least one skill.
        this.SelectSkill(calc.GetDefaultSkill());
    }
    
    public void UpdateContent()
    {
        foreach (var skill in this.calc.AllSkills())
        {
            skill.gui.UpdateContent();
        }
    }   

    public void CleanTree()
    {
        foreach (GameObject go in this.instantiatedContent)
        {
            Destroy(go);
        }
        this.instantiatedContent.Clear();
    }
    
    public void SelectSkill(TreeSkillInfo skill)
    {
        this.Handle_SkillClicked(skill);
    }
    
    #region handling
    
    private void Handle_SkillClicked(TreeSkillInfo skill)
    {
        var position = skill.gui.skillSpecial.transform.position;
        
        if(skill.row > 0)
        {
            quadSelector.gameObject.active = true;
            roundSelector.gameObject.active = false;
            // The selector takes the marker's x and y and is shifted by 0.1 on z from it.
            this.quadSelector.position = new Vector3(position.x, position.y, position.z + 0.1f);
        }
        else
        {
            quadSelector.gameObject.active = false;
            roundSelector.gameObject.active = true;
            this.roundSelector.position = new Vector3(position.x, position.y, position.z + 0.1f);
        }
        
        LangUtils.InvokeEvent<TreeSkillInfo>(this.OnSkillClicked, skill);
    }
    
    #endregion
}
