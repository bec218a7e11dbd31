/*
 * Shows one battle player's card: color theme, portrait, name, coins, HP icons, dice face,
 * alliance emblem and placing badge. InitPlayer must run first, since the other methods read
 * player and colorVal. On a turn, BeginTimeImageAnim ticks RefreshTimeImageAnim once per second
 * and calls delegateRoundRover with the player's uid when time runs out, and ResetTimeAnim stops
 * it. PlayPieceAnim shows dice results. SendPiece asks BattleManager for a roll, and GetUserInfo
 * opens the player's profile.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PlayerInfoPanel : MonoBehaviour {
    /// <summary>
    /// False in local battles, where the turn timer never starts.
    /// </summary>
    public bool IsCalcuteTime = true;
    public Image bkgImage;
    public Image headBKGImage;
    public Image headImage;
    public GameObject nativeObj;
    public Image nativeImage;
    public Text playerNameText;
    public Text coinText;
    public Image[] hpList;

    public GameObject DiceRoot;
    public Image TimeImage;
    public Image DicImage;

    public SpecialPosControl spcPos;
    public PlayerInfo player;

    public Image ShowUseImage;

    private string colorVal = "";

    private Animation showUserAnim;


    #region Time
    /// <summary>
    /// Turn length in ticks; RefreshTimeImageAnim adds one tick per second.
    /// </summary>
    private const float waitTime = 20.0f;    //Time
    #endregion

    /// <summary>
    /// The BattleColorTable row for player.Color supplies the background sprites. In local battles
    /// the face button is hidden and the timer is turned off. A negative union hides the emblem;
    /// otherwise union keys AllianceTable.
    /// </summary>
    public void InitPlayer(PlayerInfo _player)
    {
        player = _player;

        var row = StuffObject<StaticData>.Stuff.BattleColorTable[player.Color];

        bkgImage.sprite = Single<ResLoader>.Instance.loadSprite("BattleAtlas", row.bkg);
        headBKGImage.sprite = Single<ResLoader>.Instance.loadSprite("BattleAtlas", row.headbkg);

        Util.setHeadIcon(headImage, player.icon);

        playerNameText.text = player.name;

        coinText.text = player.coin.ToString();

        DicImage.enabled = true;
        TimeImage.enabled = false;
        ShowUseImage.enabled = false;

        if (showUserAnim == null)
        {
            showUserAnim = ShowUseImage.GetComponent<Animation>();
        }

        RefreshHPList();
        if (btnFace != null)
        {
            btnFace.SetActive(!Singleton<BattleManager>.ins.IsLocalBattle);
        }
        IsCalcuteTime = !Singleton<BattleManager>.ins.IsLocalBattle;

        if (_player.union < 0)
        {
            nativeObj.SetActive(false);
        }
        else 
        {
            nativeObj.SetActive(true);        
            var allianceRow = StuffObject<StaticData>.Stuff.AllianceTable[_player.union.ToString()];

            nativeImage.sprite = Single<ResLoader>.Instance.loadSprite("UnionIconAtlase", allianceRow.logo);
        }
        stateImage.enabled = false;

        SetBKGColor(player.Color);

        this.arrowAnim.gameObject.SetActive(false);
    }  

    /// <summary>
    /// Tints every piece image, the piece background and the arrow with the row's hex color, and
    /// stores it in colorVal for SetPlayerState.
    /// </summary>
    public void SetBKGColor(int color)
    {
        var row = StuffObject<StaticData>.Stuff.BattleColorTable[color];

        for (int i = 0; i < piecebkgImageColor.Length; i++)
        {
            piecebkgImageColor[i].color = Util.HexToColor(row.color);
        }       

        pieceBBkgImage.color = Util.HexToColor(row.color);

        arrowImage.color = Util.HexToColor(row.color);

        colorVal = row.color;

    }

    /// <summary>
    /// Enables the first player.hp icons; hp 2 with three icons shows icons 0 and 1 and hides 2,
    /// and hp at or above the length shows all.
    /// </summary>
    public void RefreshHPList()
    {
        for (int i = 0; i < hpList.Length; i++)
        {
            if (i >= player.hp)
            {
                hpList[i].enabled = false;
            }
            else
            {
                hpList[i].enabled = true;
            }
        }
    }

    public UIFxSimple dicFx;
    public System.Action delegateDicFinish;

    public void PlayPieceAnim(int value)
    {
        // On the battle page the effect plays with true and the finish delegate is set beforehand.
        // Elsewhere it plays with false and waitFinish runs as a coroutine here.
        if (StuffObject<UIEngine>.Stuff.Top.name == "BattlePage")
        {
            dicFx.delegatePlayFinish = delegateDicFinish;
            dicFx.Play(true);
        }
        else
        {
            dicFx.Play(false);

            dicFx.delegatePlayFinish = delegateDicFinish;

            StartCoroutine(dicFx.waitFinish());
        }
        DicImage.enabled = true;

        // Only values up to 6 switch the face to sprite s+value; larger values keep the previous
        // face.
        if (value <= 6)
        {
            DicImage.sprite = Single<ResLoader>.Instance.loadSprite("BattleAtlas", "s" + value);
        }

    }


    public GameObject btnFace;
    public System.Action<string> delegateRoundRover;

    /// <summary>
    /// Resets first so a repeated call doesn't stack a second InvokeRepeating; the first tick runs
    /// immediately.
    /// </summary>
    public void BeginTimeImageAnim()
    {
        ResetTimeAnim();
        if (IsCalcuteTime)
        {
            TimeImage.enabled = true;
            InvokeRepeating("RefreshTimeImageAnim", 0f, 1f);
        }
        ShowUseImage.enabled = true;
        if (showUserAnim != null)
        {
            showUserAnim.Play("battlepage_show_ani_001");
        }


        arrowAnim.gameObject.SetActive(true);

        if(arrowAnim != null)
        {
            arrowAnim.Play("battle_arrow1");
        }

    }

    /// <summary>
    /// Each tick adds one; past 10 the cd sound plays on every tick, and fill is 1 - t/20, so t 5
    /// gives 0.75. The tick that sets t to 20 empties the ring. The next tick cancels the repeat
    /// and reports the uid to delegateRoundRover, about 20 seconds after the start.
    /// </summary>
    private void RefreshTimeImageAnim()
    {
        if (currentTime >= waitTime)
        {
            TimeImage.fillAmount = 0;

            CancelInvoke("RefreshTimeImageAnim");

            if (delegateRoundRover != null)
            {
                delegateRoundRover(player.uid);
            }
        }
        else
        {
            currentTime++;

            if (currentTime > 10)
            {
                StuffObject<VideoMgr>.Stuff.PlaySE("cd");
            }


            TimeImage.fillAmount = 1 - ((currentTime) / waitTime);
        }
    }

    public float currentTime = 0;

    /// <summary>
    /// Returns the timer to full and hidden, stops the highlight animation and the repeat, and
    /// hides the arrow.
    /// </summary>
    public void ResetTimeAnim()
    {
        Debug.Log("ResetTimeAnim");
        currentTime = 0;

        TimeImage.fillAmount = 1f;

        TimeImage.enabled = false;

        ShowUseImage.enabled = false;

        if (showUserAnim != null)
        {
            showUserAnim.Stop("battlepage_show_ani_001");
        }

        CancelInvoke("RefreshTimeImageAnim");

        this.arrowAnim.gameObject.SetActive(false);


    }


    public Image pieceBBkgImage;
    public Image[] piecebkgImageColor;

    public Image arrowImage;

    /// <summary>
    /// Requests a dice roll only when the logged-in role is BattleManager's current player and this
    /// card isn't the computer.
    /// </summary>
    public void SendPiece()
    {
        if (StuffObject<GameInfo>.Stuff.roleData._id != Singleton<BattleManager>.ins.currentPlayer
            || player.uid == "computer")
        {
            return;
        }

        Singleton<BattleManager>.ins.PlayerRollDiceRequest();
    }

    public Image stateImage;

    public Animation arrowAnim;

    /// <summary>
    /// 5 loads icon-taopao tinted with colorVal; 1 to 3 load win_1 to win_3 in white; any other
    /// value hides the badge.
    /// </summary>
    public void SetPlayerState(int sort)
    {
        if (sort == 5)
        {
            stateImage.sprite = Single<ResLoader>.Instance.loadSprite("BattleAtlas", "icon-taopao");

            stateImage.color = Util.HexToColor(colorVal);

            stateImage.enabled = true;
        }
        else if (sort > 0 && sort <= 3)
        {
            stateImage.sprite = Single<ResLoader>.Instance.loadSprite("BattleAtlas", "win_" + sort);

            stateImage.color = Color.white;

            stateImage.enabled = true;
        }
        else
        {
            stateImage.enabled = false;
        }
    }

    /// <summary>
    /// Does nothing for the computer. For another player it fetches the profile with the listed
    /// fields and opens it only if the reply contains that uid. The local player's own roleData
    /// opens without a request. Editing is closed in both cases.
    /// </summary>
    public async void GetUserInfo()
    {
        if (player.uid == "computer")
        {
            return;
        }

        if (player.uid != StuffObject<GameInfo>.Stuff.roleData._id)
        {
            Dictionary<string, string> sendData = new Dictionary<string, string>();
            sendData["uid"] = player.uid;
            sendData["key"] = "_id,name,icon,totalMatch,totalWin,killNumber,killed,union";
            Dictionary<string, RoleData> info = await StuffObject<NetworkManager>.Stuff.RequestMustSuccessAsync<Dictionary<string, RoleData>>((int)GameHttp.GetRoleSimple, sendData);
            if (info != null)
            {
                if (info.ContainsKey(player.uid))
                {
                    var roleInfoPage = StuffObject<UIEngine>.Stuff.Forward<RoleInfoPage>(info[player.uid]);
                    roleInfoPage.CloseEditor();
                }
            }
        }
        else 
        {
            var roleInfoPage = StuffObject<UIEngine>.Stuff.Forward<RoleInfoPage>(StuffObject<GameInfo>.Stuff.roleData);
            roleInfoPage.CloseEditor();
        }

    }
}
