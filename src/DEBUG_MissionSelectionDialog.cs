/*
 * Debug dialog listing missions as buttons in a scroll list. ShowDialog creates one button per
 * mission from the debug button prefab, each in its own list container, registers each
 * DialogButton, and binds it to the scroll list. It then builds one data entry per mission in the
 * same order: the reference id and a label with the mission id and its easy-difficulty battle
 * title. Both lists go to Initialize. GetButtonDEBUG exposes the inherited id lookup.
 */
using System.Collections.Generic;
using UnityEngine;

public class DEBUG_MissionSelectionDialog : AbstractClosableButtonsDialog
{
    private UIScrollList _scrollList;
    public UIScrollList ScrollList { get { return _scrollList; } }

    protected override string GetPrefabName()
    {
        return "DEBUG_MissionSelectionDialog";
    }

    protected override void Awake()
    {
        // base.Awake hooks the close button before the scroll list is looked up.
        base.Awake();
        // ShowDialog uses _scrollList right after the prefab is shown, so it has to be found here.
        _scrollList = GetComponentInChildren<UIScrollList>();
    }

    public static DEBUG_MissionSelectionDialog ShowDialog(App app, IList<Mission> missions)
    {
        DEBUG_MissionSelectionDialog d = AbstractDialog.ShowDialog(app, "DEBUG_MissionSelectionDialog") as DEBUG_MissionSelectionDialog;
        // The dialog is parented under the UI camera.
        d.transform.parent = app.uiCamera.transform;

        for (int i = 0; i < missions.Count; i++)
        {
            GameObject buttonObject = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "DEBUG_DialogButton");
            GameObject container = new GameObject("missionButtonContainer");
            UIListItemContainer c = container.AddComponent<UIListItemContainer>();
            buttonObject.transform.parent = c.transform;
            buttonObject.transform.localPosition = Vector3.zero;
            // The container is scanned after the button is parented into it and before it is added
            // to the list.
            c.ScanChildren();
            d._scrollList.AddItem(c);
            d.buttons.Add(buttonObject.GetComponent<DialogButton>());
            buttonObject.SetVisible(true);
            // Each button is tied to the dialog's scroll list.
            buttonObject.GetComponent<ButtonProcessor>().SetScrollList(d.ScrollList);
        }

        // The camera is refreshed once, after every item has been added.
        d._scrollList.UpdateCamera();

        List<DialogButtonData> data = new List<DialogButtonData>();

        foreach (Mission mission in missions)
        {
            // The label reads ID, then the mission id, then Name, then the title of the easy,
            // false battles, with inline colour markup around each value.
            data.Add(new DialogButtonData(mission.reference.id, "ID: RGBA(0.8,0.8,0.8,1)" + mission.id + "[#]    Name: RGBA(0.8,0.8,0.8,1)" + mission.Battles (MissionDifficulty.Easy, false).title + "[#]"));
        }

        d.Initialize(data);

        return d;
    }

    public DialogButton GetButtonDEBUG(string id)
    {
        return GetButton(id);
    }
}
