/*
 * Closes the exchange guide by first reporting the next guide step to the server, then leaving the
 * page and removing it from the navigation stack.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ExchengeGuidePage : Page
{
    public Button btnClose;
    private bool hasSendStep = false;

    void Start()
    {
        btnClose.onClick.AddListener(onCloseClick);
    }

    async void onCloseClick()
    {
        // The flag is set before the await and never reset, so repeated clicks while the request
        // runs, or afterwards, send nothing more.
        if (!hasSendStep)
        {
            hasSendStep = true;

            Dictionary<string, string> form = new Dictionary<string, string>();
            // The step sent is the stored step plus one; for a stored step of 2, "3" is sent.
            int curStep = StuffObject<GameInfo>.Stuff.roleData.step + 1;
            form["step"] = curStep.ToString();

            await StuffObject<NetworkManager>.Stuff.RequestMustSuccessAsync<int>((int)ReqType.UpdateStep, form);

            StuffObject<UIEngine>.Stuff.Back();
            StuffObject<UIEngine>.Stuff.RemoveFromStack<ExchengeGuidePage>();
        }
    }


    public override bool OnGlobleBack()
    {
        return true;
    }
}
