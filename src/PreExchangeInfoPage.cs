/*
 * Collects and submits the player's delivery details: first and last name, phone, email and
 * address. Each field shows its own error marker, checked in full when Update is pressed and,
 * after the first press, again on every edit. A valid submission sends the form, leaves the page,
 * destroys its pooled instance and confirms with a dialog.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class PreExchangeInfoPage : Page
{
    public InputField firstName;
    public InputField lastName;
    public InputField phoneNumber;
    public InputField email;
    public InputField primaryAddress;

    public GameObject firstNameError;
    public GameObject lastNameError;
    public GameObject phoneError;
    public GameObject emailError;
    public GameObject addressError;
    public GameObject updateSucces;
    public Toggle authorToggle;

    public Button btnUpdate;
    public Button btnClose;

    /// <summary>
    /// False until the first Update press; until then the per-field edit handlers do nothing, so
    /// errors do not appear while the form is first filled in.
    /// </summary>
    private bool hasEnterUpdate;

    void Start()
    {
        btnUpdate.onClick.AddListener(onUpdateClick);
        btnClose.onClick.AddListener(onCloseClick);

        firstName.onValueChanged.AddListener(firstNameInput);
        lastName.onValueChanged.AddListener(lastNameInput);
        phoneNumber.onValueChanged.AddListener(phoneInput);
        email.onValueChanged.AddListener(emailInput);
        primaryAddress.onValueChanged.AddListener(addressInput);
    }

    public override void OnNavigatedTo()
    {
        // All markers are hidden on entry; fields are prefilled only when an address is stored,
        // otherwise they keep their current text.
        firstNameError.SetActive(false);
        lastNameError.SetActive(false);
        phoneError.SetActive(false);
        emailError.SetActive(false);
        addressError.SetActive(false);
        updateSucces.SetActive(false);

        if (StuffObject<GameInfo>.Stuff.roleData.address != null)
        {
            firstName.text = StuffObject<GameInfo>.Stuff.roleData.address.firstName;
            lastName.text = StuffObject<GameInfo>.Stuff.roleData.address.lastName;
            phoneNumber.text = StuffObject<GameInfo>.Stuff.roleData.address.phone;
            email.text = StuffObject<GameInfo>.Stuff.roleData.address.email;
            primaryAddress.text = StuffObject<GameInfo>.Stuff.roleData.address.address;
        }
    }

    private void firstNameInput(string input)
    {
        if (!hasEnterUpdate)
        {
            return;
        }

        if (string.IsNullOrEmpty(firstName.text))
        {
            firstNameError.SetActive(true);
        }
        else
        {
            firstNameError.SetActive(false);
        }
    }

    private void lastNameInput(string input)
    {
        if (!hasEnterUpdate)
        {
            return;
        }

        if (string.IsNullOrEmpty(lastName.text))
        {
            lastNameError.SetActive(true);
        }
        else
        {
            lastNameError.SetActive(false);
        }
    }

    /// <summary>
    /// Both this and the submit check require exactly ten digits, the first being 9; a nine- or
    /// eleven-digit entry fails.
    /// </summary>
    private void phoneInput(string input)
    {
        if (!hasEnterUpdate)
        {
            return;
        }

        if (!Regex.IsMatch(phoneNumber.text, "^9\\d{9}$"))
        {
            phoneError.SetActive(true);
        }
        else
        {
            phoneError.SetActive(false);
        }
    }

    private void emailInput(string input)
    {
        if (!hasEnterUpdate)
        {
            return;
        }

        // While editing, the email only needs an '@'; the stricter pattern is applied only on
        // submit, so a value can clear its marker here and still fail there.
        if (email.text.Contains("@") == false)
        {
            emailError.SetActive(true);
        }
        else
        {
            emailError.SetActive(false);
        }
    }

    private void addressInput(string input)
    {
        if (!hasEnterUpdate)
        {
            return;
        }

        if (string.IsNullOrEmpty(primaryAddress.text))
        {
            addressError.SetActive(true);
        }
        else
        {
            addressError.SetActive(false);
        }
    }

    private async void onUpdateClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
        // Every field is checked before returning, so all invalid fields show their markers at
        // once.
        bool hasError = false;
        if (string.IsNullOrEmpty(firstName.text))
        {
            firstNameError.SetActive(true);
            hasError = true;
        }

        if (string.IsNullOrEmpty(lastName.text))
        {
            lastNameError.SetActive(true);
            hasError = true;
        }

        Regex phoneReg = new Regex("^9\\d{9}$");
        if (!phoneReg.IsMatch(phoneNumber.text))
        {
            phoneError.SetActive(true);
            hasError = true;
        }

        // A local part of word characters, hyphens or dots, then '@', then either dotted labels or
        // a bracketed numeric prefix, ending in 2 to 4 letters or 1 to 3 digits, with an optional
        // closing bracket.
        string reg = @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$";
        if (!Regex.IsMatch(email.text, reg))
        {
            emailError.SetActive(true);
            hasError = true;
        }

        if (string.IsNullOrEmpty(primaryAddress.text))
        {
            addressError.SetActive(true);
            hasError = true;
        }

        // Set even when errors are found, so from now on each edit updates its own marker.
        hasEnterUpdate = true;

        if (hasError)
        {
            return;
        }

        // The success marker shows before the request is sent, not after it returns.
        updateSucces.SetActive(true);

        Dictionary<string, string> form = new Dictionary<string, string>();
        form["firstName"] = firstName.text;
        form["lastName"] = lastName.text;
        form["phone"] = phoneNumber.text;
        form["email"] = email.text;
        form["address"] = primaryAddress.text;
        await StuffObject<NetworkManager>.Stuff.RequestMustSuccessAsync<int>((int)ReqType.UpdateAddress, form);

        // After the request, the page goes back, its pooled instance is destroyed and a completion
        // dialog appears.
        StuffObject<UIEngine>.Stuff.Back();
        StuffObject<UIEngine>.Stuff.DestroyFromPool("PreExchangeInfoPage");
        Util.Dialog(DialogStyle.DS_ConfirmOnly, "", Localization.Get("PI_UPDATE_COMPLETE"));
    }

    public void onCloseClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("close");
        StuffObject<UIEngine>.Stuff.Back();
    }
}
