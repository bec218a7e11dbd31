/*
 * Fills one alliance cell with its logo from the union icon atlas and its name in the current
 * language, and toggles a highlight when selected.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
public class RoleCreatUnionItem : UILoopItem
{
    public Button btnClick;
    public Image icon;
    public Image select;
    public Text unionName;

    public override void Data(object data)
    {
        base.Data(data);
        AllianceRow row = data as AllianceRow;
        string photoPath = row.logo;
        icon.sprite = Single<ResLoader>.Instance.loadSprite("UnionIconAtlase", photoPath);

        // A -1 language index gets one Localization.Get call before it indexes row.name.
        if (Localization.mLanguageIndex == -1)
            Localization.Get("PI_OK");

        unionName.text = row.name[Localization.mLanguageIndex];

        
    }

    public override void SetSelected(bool selected)
    {
        select.gameObject.SetActive(selected);
    }
}
