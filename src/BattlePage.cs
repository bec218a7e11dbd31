/*
 * Runs the board screen of a four-player race game. Each player's pieces leave home, go round a
 * shared ring of board cells, then take that player's own special cells. Awake builds one ordered
 * path of cell transforms for each canvas position, sets up the top bar for the battle mode, and
 * connects this page's handlers to the BattleManager singleton. That singleton delivers the roll,
 * move, leave-home, round-over, escape, finish, disconnect, emoji and reconnect events. A move or
 * leave-home event that arrives while the dice animation plays is held in delegateMoveAction until
 * the dice stops. After each move tween the page asks for the next round, and at game end it polls
 * the battle-end request before opening the result page.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using DG.Tweening;
using System.Linq;

public class BattlePage : Page
{
    public override bool OnGlobleBack()
    {
        return true;
    }

    /// <summary>
    /// Declared with new, so it hides the base class Awake instead of overriding it. The four paths
    /// and maxPoint must be filled before InitBattle runs. In a local battle, InitBattle calls
    /// ReconnectGame at once, and ReconnectGame places pieces by path index.
    /// </summary>
    new void Awake()
    {
        IsBattleEnd = false;

        // Player 1 walks the ring from cell 0 and stops at the next-to-last cell. The last ring
        // cell, just behind its start, is left out, and that player's own SpecialPos cells are
        // appended after the ring.
        for (int i = 0; i < mainCellPosList.Count - 1; i++)
        {
            player1Line.Add(mainCellPosList[i].transform);
        }
        for (int i = 0; i < playerInfoPanel[0].spcPos.SpecialPos.Count; i++)
        {
            player1Line.Add(playerInfoPanel[0].spcPos.SpecialPos[i].transform);
        }

        // Player 2 starts at ring cell 39, wraps to cell 0 and stops at 37, so it skips cell 38,
        // the cell just behind its start. Each path therefore holds Count - 1 ring cells in its
        // own order. A given index is the same distance walked for every player, even though it
        // names a different cell: index 0 is cell 39 for player 2, cell 26 for player 3 and cell
        // 13 for player 4.
        for (int i = 39; i < mainCellPosList.Count; i++)
        {
            player2Line.Add(mainCellPosList[i].transform);
        }
        for (int i = 0; i < 38; i++)
        {
            player2Line.Add(mainCellPosList[i].transform);
        }
        for (int i = 0; i < playerInfoPanel[1].spcPos.SpecialPos.Count; i++)
        {
            player2Line.Add(playerInfoPanel[1].spcPos.SpecialPos[i].transform);
        }

        // Player 3 uses the same rotation starting at cell 26 and skips cell 25.
        for (int i = 26; i < mainCellPosList.Count; i++)
        {
            player3Line.Add(mainCellPosList[i].transform);
        }
        for (int i = 0; i < 25; i++)
        {
            player3Line.Add(mainCellPosList[i].transform);
        }
        for (int i = 0; i < playerInfoPanel[2].spcPos.SpecialPos.Count; i++)
        {
            player3Line.Add(playerInfoPanel[2].spcPos.SpecialPos[i].transform);
        }

        // Player 4 uses the same rotation starting at cell 13 and skips cell 12.
        for (int i = 13; i < mainCellPosList.Count; i++)
        {
            player4Line.Add(mainCellPosList[i].transform);
        }
        for (int i = 0; i < 12; i++)
        {
            player4Line.Add(mainCellPosList[i].transform);
        }
        for (int i = 0; i < playerInfoPanel[3].spcPos.SpecialPos.Count; i++)
        {
            player4Line.Add(playerInfoPanel[3].spcPos.SpecialPos[i].transform);
        }

        // The last valid path index. It comes from player 1's path but is used as the goal index
        // for all four players, so every panel must have as many SpecialPos entries as panel 0.
        maxPoint = player1Line.Count - 1;

        var recordRect = recordDetailPanel.GetComponent<RectTransform>();

        // Room battles hide the normal top bar and the reward panel and show the record panel and
        // the close button. A positive roomID selects a BattleTypesTable row that supplies the
        // coin and reward shown. Any other case is the offline mode.
        if (Singleton<BattleManager>.ins.IsRoomBattle)
        {

            TopNormalPanel.SetActive(false);

            recordPanel.gameObject.SetActive(true);
            recordPanel.transform.localPosition = new Vector3(210, -50, 0);

            recordDetailPanel.transform.localPosition = new Vector3(-100,-48, 0);

            btnCloseObj.SetActive(true);
            TopRewardPanel.gameObject.SetActive(false);

        }
        else if (Singleton<BattleManager>.ins.roomID > 0)
        {

            TopNormalPanel.SetActive(true);

            recordPanel.transform.localPosition = new Vector3(-210, -122, 0);

            recordDetailPanel.transform.localPosition = new Vector3(0, -48, 0);

            btnCloseObj.SetActive(false);
            TopRightPanel.gameObject.SetActive(false);

            TopLeftPanel.gameObject.SetActive(true);
            TopRewardPanel.gameObject.SetActive(true);

            // Both coin texts show coin[1] of the room's row. The reward icon and count come from
            // the row's first reward entry, looked up in ItemTable.
            var type = StuffObject<StaticData>.Stuff.BattleTypesTable[Singleton<BattleManager>.ins.roomID];

            RightCoinText.text = type.coin[1].ToString();
            LeftCoinText.text = type.coin[1].ToString();

            var itemtype = StuffObject<StaticData>.Stuff.ItemTable[type.reward[0].id];
            topRewardImage.sprite = Single<ResLoader>.Instance.loadSprite(itemtype.atlas, itemtype.icon);
            topRewardValue.text = type.reward[0].num.ToString();

        }
        else
        { 
            TopNormalPanel.SetActive(true);
            recordPanel.transform.localPosition = new Vector3(-210, -122, 0);
            recordDetailPanel.transform.localPosition = new Vector3(0, -48, 0);
            btnCloseObj.SetActive(true);
            TopRightPanel.gameObject.SetActive(true);
            TopLeftPanel.gameObject.SetActive(false);
            TopRewardPanel.gameObject.SetActive(false);

            // The offline reward is shown only while today's offline battle count is below
            // offlineRewardNum. For example, with a limit of 3 and 3 battles already played today,
            // both texts read 0 and the right panel is hidden.
            int battleCount = (int)StuffObject<StaticData>.Stuff.BaseTable["offlineRewardNum"];

            if (StuffObject<GameInfo>.Stuff.dailyManager.Today.offlineBattle < battleCount)
            {
                RightCoinText.text = StuffObject<StaticData>.Stuff.BaseTable["offlineRewardItemNum"].ToString();
                LeftCoinText.text = StuffObject<StaticData>.Stuff.BaseTable["offlineRewardItemNum"].ToString();

            }
            else
            {
                RightCoinText.text = "0";
                LeftCoinText.text = "0";
                TopRightPanel.gameObject.SetActive(false);
            }
        }

        // Each BattleManager callback is a single field that this assignment overwrites. Events
        // therefore go to whichever page ran Awake last.
        Singleton<BattleManager>.ins.delegateRollResponse = RollResponse;
        Singleton<BattleManager>.ins.delegateMoveResponse = MovePieceEvent;
        Singleton<BattleManager>.ins.delegateOutHomeResponse = OutHomeEvent;
        Singleton<BattleManager>.ins.delegateRoundOver = NewRoundOverResponse;
        Singleton<BattleManager>.ins.delegateBattleEscape = EnemyEscape;
        Singleton<BattleManager>.ins.delegatePlaneEnd = PlayerEnd;
        Singleton<BattleManager>.ins.delegateOffLine = RefreshPlayerInfoHP;
        Singleton<BattleManager>.ins.delegateBroadcastFace = FaceControl;
        Singleton<BattleManager>.ins.delegateReconnectGame = ReconnectGame;

        InitBattle();

        // The emoji panel starts closed; OpenFacePanel shows it.
        facePanel.SetActive(false);

        Singleton<BattleManager>.ins.SendReadyBattle();

        // Each call adds another set of emoji buttons to the grid, so it runs only once, here.
        RefreshFacePanel();
    }

    public void InitBattle()
    {
        StuffObject<VideoMgr>.Stuff.PlayMusic("battle3", true);

        // Set before any local start. Online battles reach ReconnectGame through
        // delegateReconnectGame instead of this direct call.
        Singleton<BattleManager>.ins.IsEnterGame = true;

        //当是本地战斗时，手动开始流程
        if (Singleton<BattleManager>.ins.IsLocalBattle)
            ReconnectGame();
    }

    /// <summary>
    /// Builds or refreshes every seat from BattleManager.playerList. Seat i uses playerInfoPanel[i]
    /// and playerPieceLayerList[i]. When reconnectMsg is present, each piece is moved to the place
    /// the server recorded. The method serves both the first local setup and later reconnects, so a
    /// piece is created only once per key and reused after that. UIEngine's block is held for the
    /// whole rebuild.
    /// </summary>
    public void ReconnectGame()
    {
        Debug.LogWarning("ReconnectGame");
        StuffObject<UIEngine>.Stuff.OpenBlock();
        for (int i = 0; i < Singleton<BattleManager>.ins.playerList.Length; i++)
        {
            // An empty seat hides its panel and clears its player, but still gets its seat colour
            // from colorList.
            if (Singleton<BattleManager>.ins.playerList[i] == null)
            {
                playerInfoPanel[i].stateImage.enabled = false;
                playerInfoPanel[i].player = null;
                playerInfoPanel[i].ShowUseImage.enabled = false;
                playerInfoPanel[i].gameObject.SetActive(false);

                playerInfoPanel[i].SetBKGColor(Singleton<BattleManager>.ins.colorList[i]);
            }
            else
            {

                playerInfoPanel[i].gameObject.SetActive(true);
                playerInfoPanel[i].InitPlayer(Singleton<BattleManager>.ins.playerList[i]);
                playerInfoPanel[i].delegateRoundRover = WaitTimeEnd;

                // Each player gets four pieces keyed uid + "_plane" + N, for N from 1 to 4. For
                // example, a uid of 42 gives the key 42_plane3. The move handlers rebuild the same
                // key from uid + "_" + planeId.
                for (int j = 0; j < 4; j++)
                {
                    string pieceKey = Singleton<BattleManager>.ins.playerList[i].uid + "_plane" + (j + 1);
                    if (!pieceDic.ContainsKey(pieceKey))
                    {
                        // A new piece starts in its idle slot on the player's layer. It is marked
                        // as the local player's own piece when its uid equals roleData._id.
                        GameObject pieceObj = Instantiate(pieceUnitTemplate.gameObject);
                        ToolFunc.InitTransformInfo(ref pieceObj, playerPieceLayerList[i].transform);
                        pieceObj.transform.localPosition = playerInfoPanel[i].spcPos.idelPos[j].transform.localPosition;
                        PieceUnit pieceUnit = pieceObj.GetComponent<PieceUnit>();
                        pieceUnit.uid = Singleton<BattleManager>.ins.playerList[i].uid;

                        pieceUnit.InitPiece(pieceKey, j + 1, Singleton<BattleManager>.ins.playerList[i].Color, Singleton<BattleManager>.ins.playerList[i].uid == StuffObject<GameInfo>.Stuff.roleData._id);
                        pieceUnit.rootTransform = playerPieceLayerList[i].transform;
                        // A click on a piece whose reported type is positive sends a move request.
                        // Type 0 sends a leave-home request. Both pass the index the piece
                        // reports.
                        pieceUnit.delegateClick = (index, type) =>
                        {
                            if (type > 0)
                            {
                                Singleton<BattleManager>.ins.BattleMoveRequest(index);
                            }
                            else
                            {
                                Singleton<BattleManager>.ins.BattleOutHomeRequest(index);
                            }
                        };


                        pieceDic.Add(pieceKey, pieceUnit);
                    }

                    if (Singleton<BattleManager>.ins.reconnectMsg!= null)
                    {
                        // The server's user entry is found by the seat number as a string, and the
                        // plane entry by "plane" + N.
                        BattleUserMsg user = Singleton<BattleManager>.ins.reconnectMsg.user[Singleton<BattleManager>.ins.playerList[i].site.ToString()];
                        string pieceInfoKey = "plane" + (j + 1).ToString();
                        BattlePlaneMsg plane = user.plane[pieceInfoKey];

                        // A positive type means the piece is on its path. true_address is clamped
                        // to maxPoint, so maxPoint + 3 becomes maxPoint. The result indexes the
                        // path of the owner's canvas position, from 1 to 4.
                        if (plane.type> 0)
                        {
                            Transform tran = null;
                            int pos = Singleton<BattleManager>.ins.CanvasPos(user.uid);

                            if (plane.true_address>maxPoint)
                            {
                                plane.true_address = maxPoint;
                            }
                            if (pos == 1)
                            {
                                tran = player1Line[plane.true_address];
                            }
                            else if (pos == 2)
                            {
                                tran = player2Line[plane.true_address];
                            }
                            else if (pos == 3)
                            {
                                tran = player3Line[plane.true_address];
                            }
                            else if (pos == 4)
                            {
                                tran = player4Line[plane.true_address];
                            }
                            pieceDic[pieceKey].currentIndex = plane.true_address;
                            pieceDic[pieceKey].transform.SetParent(tran);
                            pieceDic[pieceKey].transform.localScale = Vector3.one;
                            pieceDic[pieceKey].transform.localPosition = Vector3.zero;
                            pieceDic[pieceKey].currentType = plane.type;

                            pieceDic[pieceKey].StopAllAnim();
                            // A CellUnit is added to a cell the first time a piece is placed
                            // there, and is then asked to refresh its piece positions.
                            CellUnit cellu = tran.GetComponent<CellUnit>();
                            if (cellu == null)
                            {
                                cellu = tran.gameObject.AddComponent<CellUnit>();
                            }      
                            cellu.RefreshPiecePos();
                        }
                        else
                        {
                            // Type 0 puts the piece back at index 0 in its idle slot on the
                            // owner's layer.
                            pieceDic[pieceKey].currentIndex = 0;
                            pieceDic[pieceKey].currentType = 0;
                            pieceDic[pieceKey].transform.SetParent(playerPieceLayerList[i].transform);
                            pieceDic[pieceKey].transform.localPosition = playerInfoPanel[i].spcPos.idelPos[j].transform.localPosition;
                            pieceDic[pieceKey].transform.localScale = Vector3.one;
                        }
                    }
                }

                // Only the player whose turn it is gets the timer animation. On reconnect, its
                // time is taken from currentBattleTime.
                if (playerInfoPanel[i].player.uid == Singleton<BattleManager>.ins.currentPlayer)
                {
                    playerInfoPanel[i].BeginTimeImageAnim();
                    if (Singleton<BattleManager>.ins.reconnectMsg != null)
                    {
                        playerInfoPanel[i].currentTime = Singleton<BattleManager>.ins.currentBattleTime;
                    }
                }
            }
        }

        StuffObject<UIEngine>.Stuff.CloseBlock();

        recordPanel.InitRecord(Singleton<BattleManager>.ins.playerList);


        // If a reconnect finds the game already over, BeginBattle is skipped and the battle-end
        // request starts at once.
        if (Singleton<BattleManager>.ins.CheckGameEnd())
        {
            GetBattleResultEvent();
        }
        else
        {
            Singleton<BattleManager>.ins.BeginBattle();
        }
    }

    /// <summary>
    /// Returns the transforms from beginIndex to EndIndex, both included, on the path of canvas
    /// position pos. For a piece at index 5 moving to 8, begin 6 and end 8 give cells 6, 7 and 8. A
    /// begin past the end, or a pos outside 1 to 4, gives an empty list. An index beyond the path
    /// throws from the List indexer.
    /// </summary>
    public List<Transform> GetPieceMoveVec(int pos, int beginIndex, int EndIndex)
    {
        List<Transform> vecList = new List<Transform>();
        if (pos == 1)
        {
            for (int i = beginIndex ; i < EndIndex + 1; i++)
            {
                vecList.Add(player1Line[i]);
            }
        }
        else if (pos == 2)
        {
            for (int i = beginIndex; i < EndIndex + 1; i++)
            {
                vecList.Add(player2Line[i]);
            }
        }
        else if (pos == 3)
        {
            for (int i = beginIndex; i < EndIndex + 1; i++)
            {
                vecList.Add(player3Line[i]);
            }
        }
        else if (pos == 4)
        {
            for (int i = beginIndex; i < EndIndex + 1; i++)
            {
                vecList.Add(player4Line[i]);
            }
        }

        return vecList;
    }

    /// <summary>
    /// Returns the SpecialPosControl of the seat whose player has this uid. Empty seats are passed
    /// over, and null comes back when no seat matches. The move handlers use it to find the idle
    /// slots for pieces sent home.
    /// </summary>
    public SpecialPosControl GetSpecialPos(string uid)
    {
        for (int i = 0; i < playerInfoPanel.Count; i++)
        {
            if (playerInfoPanel[i].player != null)
            {
                if (playerInfoPanel[i].player.uid == uid)
                {
                    return playerInfoPanel[i].spcPos;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Handles a player leaving the battle. If that player has not already finished, its panel,
    /// piece backgrounds and four pieces are hidden and its state is set to 5. In a room battle,
    /// another player's escape leads to results only when it ends the game, while the local
    /// player's own escape always does. Outside room battles, any escape goes to results.
    /// </summary>
    void EnemyEscape(string escapeUID)
    {
        if (!Singleton<BattleManager>.ins.gameEndPlayerList.Contains(escapeUID))
        {
            PlayerInfoPanel panel = GetPlayerPanel(escapeUID);
            if (panel != null)
            {
                for (int i = 0; i < panel.piecebkgImageColor.Length; i++)
                {
                    panel.piecebkgImageColor[i].enabled = false;
                }
                panel.SetPlayerState(5);
                string pieceKey = "";
                for (int j = 1; j < 5; j++)
                {
                    pieceKey = escapeUID + "_plane" + j.ToString();
                    if (pieceDic.ContainsKey(pieceKey))
                    {
                        pieceDic[pieceKey].gameObject.SetActive(false);
                    }
                    else
                    {
                        Debug.LogWarning(pieceKey + " is null");
                    }

                }
                panel.ResetTimeAnim();
                panel.gameObject.SetActive(false);
            }
        }

        if (Singleton<BattleManager>.ins.IsRoomBattle)
        {
            if (escapeUID != Singleton<BattleManager>.ins.selfPlayer.uid)
            {
                if (Singleton<BattleManager>.ins.CheckGameEnd())
                {
                    GetBattleResultEvent();
                }
            }
            else
            {
                GetBattleResultEvent();
            }
        }
        else
        {
            GetBattleResultEvent();
        }
    }

    /// <summary>
    /// Marks a finished player: hides its piece background colours and shows sort as its state.
    /// MovePieceEvent passes the size of gameEndPlayerList, so the first finisher gets 1, the
    /// second 2, and so on.
    /// </summary>
    void PlayerEnd(string uid, int sort)
    {
        PlayerInfoPanel panel = GetPlayerPanel(uid);
        if (panel != null)
        {
            for (int i = 0; i < panel.piecebkgImageColor.Length; i++)
            {
                panel.piecebkgImageColor[i].enabled = false;
            }
            panel.SetPlayerState(sort);
        }
    }

    /// <summary>
    /// Posts BattleEnd with the battle id. A result code of 0 waits one second through
    /// waitGetBattleResult and posts again. Polling goes on until the server returns a non-zero
    /// code, and only then does BattleEnd run.
    /// </summary>
    async void GetBattleResultEvent()
    {
        var param = new Dictionary<string, string>();
        param["id"] = Singleton<BattleManager>.ins.BattleID;
        Debug.Log("Battle Enter Coin " + StuffObject<GameInfo>.Stuff.itemManager.Coin);
        var errorCode = await StuffObject<NetworkManager>.Stuff.RequestMustSuccessAsync<int>((int)GameHttp.BattleEnd, param);
        if (errorCode == 0)
        {
            StartCoroutine(waitGetBattleResult());
        }
        else
        {
            BattleEnd();
        }
    }

    /// <summary>
    /// Either leaves the battle or opens the result page. In a room battle, when the local player
    /// is in gameEspecPlayerList, manager state is cleared, the room page comes back and the pooled
    /// page is destroyed. Otherwise, a local player who has not finished goes on only when
    /// CheckGameEnd is true and IsBattleEnd is still false. A local player who has finished goes on
    /// without those checks.
    /// </summary>
    void BattleEnd()
    {
        if (Singleton<BattleManager>.ins.IsRoomBattle && Singleton<BattleManager>.ins.gameEspecPlayerList.Contains(StuffObject<GameInfo>.Stuff.roleData._id))
        {
            Singleton<BattleManager>.ins.Clear();
            StuffObject<VideoMgr>.Stuff.PlaySE("close");
            StuffObject<UIEngine>.Stuff.ForwardOrBackTo<BattleRoomPage>();
            StuffObject<UIEngine>.Stuff.DestroyFromPool("BattlePage");
            return;
        }
            if (!Singleton<BattleManager>.ins.gameEndPlayerList.Contains(StuffObject<GameInfo>.Stuff.roleData._id))
            {
                if(!Singleton<BattleManager>.ins.CheckGameEnd() || IsBattleEnd)
                {
                    return;
                }
            }

            // Set before the result page opens, so RefreshRound stops asking for rounds from now
            // on.
            IsBattleEnd = true;
            foreach (var d in pieceDic)
            {
                d.Value.StopAllAnim();
            }

            for (int i = 0; i < playerInfoPanel.Count; i++)
            {
                if (playerInfoPanel[i].player != null)
                {
                    playerInfoPanel[i].ResetTimeAnim();
                }
            }

            var battlePage = StuffObject<UIEngine>.Stuff.ForwardOrBackTo<BattleResultPage>();
            var infoList = new List<PlayerInfo>();

            // Seats are walked in playerList order. Players in gameEndPlayerList join the ended
            // group, and their uids form the sort list. Players in gameEspecPlayerList join the
            // playing group. While gameEspecPlayerList is non-empty, every other player counts as
            // ended; when it is empty, every other player counts as playing. For example, with
            // seats A, B and C, only B finished and nobody in gameEspecPlayerList, the sort list
            // is [B] and the info list is [B, A, C]. The sort list follows seat order, not the
            // order of gameEndPlayerList.
            List<PlayerInfo> gameEndplayerlist = new List<PlayerInfo>();
            List<string> gameSortlist = new List<string>();

            List<PlayerInfo> gamePlayinglist = new List<PlayerInfo>();
            for (int i = 0; i < Singleton<BattleManager>.ins.playerList.Length; i++) 
            {
                if (Singleton<BattleManager>.ins.playerList[i] != null) 
                {
                    if (Singleton<BattleManager>.ins.gameEndPlayerList.Contains(Singleton<BattleManager>.ins.playerList[i].uid))
                    {
                        gameEndplayerlist.Add(Singleton<BattleManager>.ins.playerList[i]);
                        gameSortlist.Add(Singleton<BattleManager>.ins.playerList[i].uid);
                    }
                    else if (Singleton<BattleManager>.ins.gameEspecPlayerList.Contains(Singleton<BattleManager>.ins.playerList[i].uid))
                    {
                        gamePlayinglist.Add(Singleton<BattleManager>.ins.playerList[i]);
                    }
                    else if (Singleton<BattleManager>.ins.gameEspecPlayerList.Count > 0)
                    {
                        gameEndplayerlist.Add(Singleton<BattleManager>.ins.playerList[i]);
                        gameSortlist.Add(Singleton<BattleManager>.ins.playerList[i].uid);
                    }
                    else
                    {
                        gamePlayinglist.Add(Singleton<BattleManager>.ins.playerList[i]);
                    }
                }
            }
            infoList.AddRange(gameEndplayerlist);
            infoList.AddRange(gamePlayinglist);
            battlePage.SetPage(gameSortlist, infoList, Singleton<BattleManager>.ins.roomID, Singleton<BattleManager>.ins.friendRoomID);
    }

    /// <summary>
    /// The one-second gap between battle-end polls.
    /// </summary>
    IEnumerator waitGetBattleResult()
    {
        yield return new WaitForSeconds(1.0f);
        GetBattleResultEvent();
    }

    /// <summary>
    /// Indexed by seat, matching playerList and playerPieceLayerList. The emoji buttons address it
    /// 1-based through faceUserIndex.
    /// </summary>
    public List<PlayerInfoPanel> playerInfoPanel = new List<PlayerInfoPanel>();
    public List<GameObject> playerPieceLayerList = new List<GameObject>();
    /// <summary>
    /// Every piece on the board, keyed by its uid + "_planeN" string.
    /// </summary>
    public Dictionary<string, PieceUnit> pieceDic = new Dictionary<string, PieceUnit>();

    /// <summary>
    /// The path for each of canvas positions 1 to 4, built in Awake. Index 0 is the cell a piece
    /// enters when it leaves home, and maxPoint is the last index.
    /// </summary>
    List<Transform> player1Line = new List<Transform>();
    List<Transform> player2Line = new List<Transform>();
    List<Transform> player3Line = new List<Transform>();
    List<Transform> player4Line = new List<Transform>();

    /// <summary>
    /// Shown HP is 5 minus the number of disconnects, so a disconnectTime of 2 gives 3. Only seats
    /// with a player are checked.
    /// </summary>
    void RefreshPlayerInfoHP(OffLineMsg msg)
    {
        for (int i = 0; i < playerInfoPanel.Count; i++)
        {
            if (playerInfoPanel[i].player != null)
            {
                if (playerInfoPanel[i].player.uid == msg.uid)
                {
                    playerInfoPanel[i].player.hp = 5 - msg.disconnectTime;
                    playerInfoPanel[i].RefreshHPList();
                }
            }
        }
    }

    #region FacePanel

    [SerializeField] public GameObject boardPanelCellPosRoot = null;
    /// <summary>
    /// Ring cells in board order. Awake reads them from the fixed start offsets 13, 26 and 39.
    /// </summary>
    [SerializeField] public List<GameObject> mainCellPosList = null;
    [SerializeField] public Transform pieceRoot = null;
    [SerializeField] public PieceUnit pieceUnitTemplate = null;

    [SerializeField] public Transform faceRoot = null;
    [SerializeField] public FaceUnit faceUnitTemplate = null;

    [SerializeField] public GameObject facePanel = null;
    [SerializeField] public GridLayoutGroup faceGrid = null;

    [SerializeField] public enjoyUnit tempEnjoyUnit = null;

    /// <summary>
    /// A pool of emoji fly units. FaceControl reuses the first unit that is not moving.
    /// </summary>
    List<FaceUnit> faceList = new List<FaceUnit>();

    /// <summary>
    /// The 1-based seat that the emoji panel is aimed at, or -1 while the panel is closed.
    /// </summary>
    int faceUserIndex = -1;

    /// <summary>
    /// Creates 12 emoji buttons numbered 1 to 12, each showing the emojiCostVal price. The template
    /// stays hidden and is used only as the source for the copies.
    /// </summary>
    void RefreshFacePanel()
    {
        int coin = (int)StuffObject<StaticData>.Stuff.BaseTable["emojiCostVal"];
        tempEnjoyUnit.gameObject.SetActive(false);
        for (int i = 0; i < 12; i++)
        {
            GameObject unitObj = Instantiate(tempEnjoyUnit.gameObject);
            ToolFunc.InitTransformInfo(ref unitObj, faceGrid.transform);
            enjoyUnit unit = unitObj.GetComponent<enjoyUnit>();
            unit.SetUnit(i + 1, coin);
            unit.delegateClick = BtnClickFace;
            unit.gameObject.SetActive(true);
        }
        faceGrid.CalculateLayoutInputHorizontal();
    }

    #endregion
    /// <summary>
    /// Called after each move. While the game is not over, it asks for the next round. Once it is
    /// over, the local player sends GameEndRequest only if it finished first. Local battles then
    /// report a local finish through BattleOffline and go straight to BattleEnd. Online battles
    /// start the battle-end polling.
    /// </summary>
    public async void RefreshRound()
    {
        if (IsBattleEnd == true){
            return;
        }
        if (!Singleton<BattleManager>.ins.CheckGameEnd())
        {
            Singleton<BattleManager>.ins.RoundOverRequest(0);
        }
        else
        {
            // Membership is checked with selfPlayer.uid, while the first finisher is compared with
            // roleData._id.
            if (Singleton<BattleManager>.ins.gameEndPlayerList.Contains(Singleton<BattleManager>.ins.selfPlayer.uid) && StuffObject<GameInfo>.Stuff.roleData._id == Singleton<BattleManager>.ins.gameEndPlayerList[0])
            {
                Singleton<BattleManager>.ins.GameEndRequest();
            }
            if (Singleton<BattleManager>.ins.IsLocalBattle)
            {
                if (Singleton<BattleManager>.ins.gameEndPlayerList.Contains(Singleton<BattleManager>.ins.selfPlayer.uid))
                {
                    var param1 = new Dictionary<string, string>();
                    // The returned value is not used. Awaiting it only makes BattleEnd wait until
                    // the request returns.
                    var vlue = await StuffObject<NetworkManager>.Stuff.RequestMustSuccessAsync<int>((int)GameHttp.BattleOffline, param1);
                }
                BattleEnd();
            }
            else
            {
                GetBattleResultEvent();
            }
        }

    }

    /// <summary>
    /// Builds the move as a closure in delegateMoveAction. If the dice is still animating,
    /// RollResponse's finish callback runs it later; otherwise it runs at once. In msg.ret, entries
    /// of type 0 are pieces sent home, and a non-zero entry is the mover. If there are several
    /// non-zero entries, the last one wins.
    /// </summary>
    public void MovePieceEvent(MoveMsg msg)
    {
        delegateMoveAction = () =>
        {
            Debug.Log("Excute Move Event");
            foreach (var d in pieceDic)
            {
                d.Value.StopAllAnim();
            }

            for (int i = 0; i < playerInfoPanel.Count; i++)
            {
                if (playerInfoPanel[i] != null)
                {
                    playerInfoPanel[i].ResetTimeAnim();
                }
            }

            List<MoveEventMsg> goHomeEvent = new List<MoveEventMsg>();
            MoveEventMsg evMsg = null;
            int killednum = 0;

            // Each type-0 entry adds one to its owner's killed count and one to killednum.
            // killednum is later added to the mover's killNumber.
            for (int i = 0; i < msg.ret.Count; i++)
            {
                
                if (msg.ret[i].type == 0)
                {
                    goHomeEvent.Add(msg.ret[i]);
                    Singleton<BattleManager>.ins.GetPlayer(msg.ret[i].uid).killed++;
                    killednum += 1;
                }
                else
                {
                    evMsg = msg.ret[i];
                }
            }

            if (evMsg!=null)
            {
                if (killednum > 0)
                {
                    Singleton<BattleManager>.ins.GetPlayer(evMsg.uid).killNumber += killednum;
                }
                

                // planeId carries the "planeN" form, so this key matches the ones ReconnectGame
                // created.
                string pieceKey = evMsg.uid + "_" + evMsg.planeId;
                
                PlayerInfo pInfo = Singleton<BattleManager>.ins.GetPlayer(evMsg.uid);
                int pos = Singleton<BattleManager>.ins.CanvasPos(pInfo.uid);

                // Keeps the start index, because currentIndex is overwritten with the target
                // before the tween ends.
                int tempIndex = pieceDic[pieceKey].currentIndex;

                // The path runs from the cell after the current one up to target p. A p that is
                // not beyond the current index gives an empty list. In that case the animation is
                // skipped, the next round is asked for at once and currentIndex is left unchanged.
                List<Transform> moveList = GetPieceMoveVec(pos, pieceDic[pieceKey].currentIndex + 1, evMsg.p);

                if (moveList.Count == 0)
                {
                    RefreshRound();
                    Singleton<BattleManager>.ins.IsPlayPieceAnim = false;
                    return;
                }

                // Index and type are set to the target as the tween starts, so code reading
                // pieceDic during the tween already sees the destination.
                pieceDic[pieceKey].MoveAction(evMsg.p, moveList);
                pieceDic[pieceKey].currentIndex = evMsg.p;
                pieceDic[pieceKey].currentType = evMsg.type;
                // Runs once the tween ends. It sends captured pieces home, plays sounds, refreshes
                // the landing cell, handles safe cells and finish rank, and schedules the next
                // round.
                pieceDic[pieceKey].delegateTweenFinish = () =>
                {
                    for (int i = 0; i < goHomeEvent.Count; i++)
                    {
                        var ev = goHomeEvent[i];
                        var specialPosControl = GetSpecialPos(ev.uid);
                        string key = goHomeEvent[i].uid + "_" + goHomeEvent[i].planeId;
                        if (specialPosControl != null && pieceDic.ContainsKey(key))
                        {
                            // A planeId of "plane3" becomes "3" and so idle slot 2. Index becomes
                            // 0 and the type comes from the message.
                            string id = goHomeEvent[i].planeId.Replace("plane", "");
                            pieceDic[key].Move(-1, specialPosControl.idelPos[int.Parse(id) - 1]);
                            pieceDic[key].currentIndex = 0;
                            pieceDic[key].currentType = goHomeEvent[i].type;
                        }
                    }

                    // The capture sound takes priority. The end sound and effect play only when
                    // nothing was captured and the mover's type is now 3.
                    if (goHomeEvent.Count > 0)
                    {
                        StuffObject<VideoMgr>.Stuff.PlaySE("plane_eat");
                    }
                    else
                    {
                        if (pieceDic[pieceKey].currentType == 3)
                        {
                            StuffObject<VideoMgr>.Stuff.PlaySE("plane_end");
                            PlayPlaneFx(pos);
                        }
                    }

                    Transform endTransform = moveList[moveList.Count - 1];

                    CellUnit cellUnit = endTransform.GetComponent<CellUnit>();
                    if (cellUnit == null)
                    {
                        cellUnit = endTransform.gameObject.AddComponent<CellUnit>();
                    }

                    cellUnit.RefreshPiecePos();

                    int newsafeindex = 0;
                    // The landing cell's name is parsed as a number, and one is added to get the
                    // BattleSafeTable key; a cell named 7 looks up row 8. If the name is not
                    // numeric, this step is skipped. The sound plays only when the row's ifsafe is
                    // 1.
                    if (int.TryParse(endTransform.name,out newsafeindex))
                    {
                        newsafeindex++;
                        if (StuffObject<StaticData>.Stuff.BattleSafeTable.ContainsKey(newsafeindex))
                        {
                            var safeRow = StuffObject<StaticData>.Stuff.BattleSafeTable[newsafeindex];
                            if(safeRow!=null && safeRow.ifsafe == 1)
                            {
                                StuffObject<VideoMgr>.Stuff.PlaySE("plane_gohome");
                            }
                        }
                    }
                    
                    
                    // The rank is the size of gameEndPlayerList at this moment.
                    if (Singleton<BattleManager>.ins.gameEndPlayerList.Contains(evMsg.uid))
                    {
                        PlayerEnd(evMsg.uid, Singleton<BattleManager>.ins.gameEndPlayerList.Count);

                    }
                    // The next round starts after a 0.5 second pause, and waitStartNewRound clears
                    // IsPlayPieceAnim.
                    StartCoroutine(waitStartNewRound());

                    Debug.Log("Move Finish");

                    RefreshRecordPanel();
                };

                //开始移动的时候设置
                Transform beginTransform = null;
                // The start cell comes from tempIndex, so pieces left behind there are laid out
                // again at once. An index outside the path logs a warning and skips this step, and
                // so does a cell that has no CellUnit.
                if (pos == 1)
                {
                    if (tempIndex >= 0 && tempIndex < player1Line.Count)
                    {
                        beginTransform = player1Line[tempIndex];
                    }
                    else
                    {
                        Debug.LogWarning("beginIndex 1越界拉");
                    }
                }
                else if (pos == 2)
                {
                    if (tempIndex >= 0 && tempIndex < player2Line.Count)
                    {
                        beginTransform = player2Line[tempIndex];
                    }
                    else
                    {
                        Debug.LogWarning("beginIndex 2越界拉");
                    }
                }
                else if (pos == 3)
                {
                    if (tempIndex >= 0 && tempIndex < player3Line.Count)
                    {
                        beginTransform = player3Line[tempIndex];
                    }
                    else
                    {
                        Debug.LogWarning("beginIndex 3越界拉");
                    }
                }
                else if (pos == 4)
                {
                    if (tempIndex >= 0 && tempIndex < player4Line.Count)
                    {
                        beginTransform = player4Line[tempIndex];
                    }
                    else
                    {
                        Debug.LogWarning("beginIndex 4越界拉");
                    }
                }

                if (beginTransform!=null)
                {
                    CellUnit cellUnit = beginTransform.GetComponent<CellUnit>();
                    if (cellUnit != null)
                    {
                        cellUnit.RefreshPiecePos();
                    }
                }

                // Stays true while the tween runs. It is cleared by waitStartNewRound, or by the
                // empty-path branch above.
                Singleton<BattleManager>.ins.IsPlayPieceAnim = true;
            }
            else
            {
                Debug.LogError("~~~~~~~~~~~~!!!!!");
            }
        };

        // While the dice is rolling, the closure waits in delegateMoveAction. A second move
        // message arriving before then replaces it.
        if (!Singleton<BattleManager>.ins.IsRollAniming)
        {
            delegateMoveAction.Invoke();
            delegateMoveAction = null;
        }
    }

    IEnumerator waitStartNewRound()
    {
        // Leaves a 0.5 second pause after a tween before RefreshRound runs.
        yield return new WaitForSeconds(0.5f);
        RefreshRound();
        Singleton<BattleManager>.ins.IsPlayPieceAnim = false;
    }

    /// <summary>
    /// Leave-home handling expects exactly one entry in msg.ret. The piece animates onto index 0 of
    /// its owner's path, while currentIndex is set to ev.p from the message. When the tween ends,
    /// the next round is asked for right away, without MovePieceEvent's 0.5 second pause, and the
    /// cell at index 0 is laid out again.
    /// </summary>
    public void OutHomeEvent(MoveMsg msg)
    {
        delegateMoveAction = () =>
        {
            if (msg.ret.Count == 1)
            {
                Debug.Log("Excute Out Home");
                MoveEventMsg ev = msg.ret[0];
                string pieceKey = ev.uid + "_" + ev.planeId;

                int pos = Singleton<BattleManager>.ins.CanvasPos(ev.uid);
                List<Transform> moveList = GetPieceMoveVec(pos, 0, 0);

                pieceDic[pieceKey].MoveAction(0, moveList);
                pieceDic[pieceKey].currentIndex = ev.p;
                pieceDic[pieceKey].currentType = ev.type;

                pieceDic[pieceKey].delegateTweenFinish = () =>
                {
                    Singleton<BattleManager>.ins.RoundOverRequest(0);
                    Singleton<BattleManager>.ins.IsPlayPieceAnim = false;
                    StuffObject<VideoMgr>.Stuff.PlaySE("plane_outhome");

                    Transform beginTransform = moveList[moveList.Count - 1];
                    CellUnit cellUnit = beginTransform.GetComponent<CellUnit>();
                    if (cellUnit == null)
                    {
                        cellUnit = beginTransform.gameObject.AddComponent<CellUnit>();
                    }
                    cellUnit.RefreshPiecePos();
                };

                Singleton<BattleManager>.ins.IsPlayPieceAnim = true;
            }
            else
            {
                Debug.LogError("~~~~~~~~~~~~!!!!!");
            }
        };

        if (!Singleton<BattleManager>.ins.IsRollAniming)
        {
            delegateMoveAction.Invoke();
            delegateMoveAction = null;
        }
    }

    /// <summary>
    /// Syncs every piece to the server's state at round end, then hands the timer to msg.uid. Plane
    /// entries whose key is not in pieceDic are skipped. After the sync, all animations stop and
    /// every timer resets; if auto battle is on and it is the local player's turn, the dice is
    /// rolled automatically.
    /// </summary>
    public void NewRoundOverResponse(BattleRoundOver msg)
    {
        //执行回合结束时的位置变化

        for (int i = 0; i < msg.plane.Count;i++) 
        {
            //防止动画时，位置不正确
            string key = msg.plane[i].uid + "_" + msg.plane[i].id;
            if (pieceDic.ContainsKey(key))
            {
                pieceDic[key].StopAllAnim();
                // A piece whose index or type differs from the message, and whose new type is
                // positive, snaps to the clamped true_address on its owner's path without
                // animation. A differing piece with new type 0 is left where it is.
                if (pieceDic[key].currentIndex != msg.plane[i].true_address || pieceDic[key].currentType != msg.plane[i].type) 
                {
                    if (msg.plane[i].type>0)
                    {
                        Transform tran = null;
                        int pos = Singleton<BattleManager>.ins.CanvasPos(msg.plane[i].uid);

                        if (msg.plane[i].true_address > maxPoint)
                        {
                            msg.plane[i].true_address = maxPoint;
                        }

                        if (pos == 1)
                            tran = player1Line[msg.plane[i].true_address];
                        else if (pos == 2)
                            tran = player2Line[msg.plane[i].true_address];
                        else if (pos == 3)
                            tran = player3Line[msg.plane[i].true_address];
                        else if (pos == 4)
                            tran = player4Line[msg.plane[i].true_address];

                        pieceDic[key].currentIndex = msg.plane[i].true_address;
                        pieceDic[key].transform.SetParent(tran);
                        pieceDic[key].transform.localScale = Vector3.one;
                        pieceDic[key].transform.localPosition = Vector3.zero;
                        pieceDic[key].currentType = msg.plane[i].type;

                        CellUnit cellUnit = tran.GetComponent<CellUnit>();
                        if (cellUnit == null)
                        {
                            cellUnit = tran.gameObject.AddComponent<CellUnit>();
                        }
                        cellUnit.RefreshPiecePos();

                        Debug.Log("~~~~~~~~~~~~~~~Change Piece Pos~~~~~~~~~~~~~~~~~~");
                    }
                }
                else if (msg.plane[i].type == 0 && msg.plane[i].true_address != 0)
                {
                    // Reached only when index and type already match the message, type is 0 and
                    // the address is non-zero. The piece is parented to its idle slot: id "plane2"
                    // gives slot 1.
                    SpecialPosControl panel = GetSpecialPos(msg.plane[i].uid);
                    string pieceInfoKey = msg.plane[i].id.Replace("plane", "");
                    pieceDic[key].transform.SetParent(panel.idelPos[int.Parse(pieceInfoKey) - 1].transform);
                    pieceDic[key].transform.localScale = Vector3.one;
                    pieceDic[key].transform.localPosition = Vector3.zero;
                }
            }
        }

        foreach (var d in pieceDic)
        {
            d.Value.StopAllAnim();
        }

        for (int i = 0; i < playerInfoPanel.Count; i++)
        {
            if (playerInfoPanel[i].player!=null)
            {
                playerInfoPanel[i].ResetTimeAnim();
            }
        }

        // Starts the timer for msg.uid, the player whose turn comes next.
        for (int i = 0; i < playerInfoPanel.Count; i++)
        {
            if (playerInfoPanel[i].player != null)
            {
                if (playerInfoPanel[i].player.uid == msg.uid)
                {
                    playerInfoPanel[i].BeginTimeImageAnim();
                    if (Singleton<BattleManager>.ins.isAutoBattle && msg.uid == Singleton<BattleManager>.ins.selfPlayer.uid)
                    {
                        Singleton<BattleManager>.ins.PlayerRollDiceRequest();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Handles a dice result. A 6 adds one to the roller's PlayerInfo.maxPoint counter, which is
    /// separate from this page's maxPoint. IsRollAniming stays true until the roller's panel
    /// finishes the dice animation and calls action. While that flag is set, move events wait in
    /// delegateMoveAction.
    /// </summary>
    public void RollResponse(RollMsg msg)
    {
        //roll dice and then decide which piece can be moved..
        if (msg.point == 6) 
        {
            Singleton<BattleManager>.ins.GetPlayer(msg.uid).maxPoint++;
        }

        foreach (var d in pieceDic)
        {
            d.Value.StopAllAnim();
        }

        Singleton<BattleManager>.ins.IsRollAniming = true;

        Action action = () =>
        {
            
            Debug.Log("Roll Anim finish");

            RefreshRecordPanel();
            // The flag is cleared first, so the pending closure runs its move directly instead of
            // storing itself again.
            Singleton<BattleManager>.ins.IsRollAniming = false;

            //移动
            if (delegateMoveAction != null)
            {
                // A move or leave-home that arrived during the roll runs now, and the rest of the
                // roll handling is skipped.
                delegateMoveAction.Invoke();
                delegateMoveAction = null;
                return;
            }

            if (Singleton<BattleManager>.ins.IsAutoSendRoundRequest() && !Singleton<BattleManager>.ins.IsLocalBattle)
            {
                Singleton<BattleManager>.ins.RoundOverRequest(0);
                return;
            }

            //还有玩家没有投注时，直接跳过
            if (StuffObject<GameInfo>.Stuff.roleData._id != msg.uid && !Singleton<BattleManager>.ins.IsLocalBattle)
            {
                // In an online battle, when the roller is not the local player, only
                // CheckDiedRoundOver is called. Candidate pieces are worked out on the roller's
                // own client only. A local battle works them out for every roller, including the
                // computer.
                Singleton<BattleManager>.ins.CheckDiedRoundOver();
                return;
            }

            // Stays true when no piece can move, and the turn then ends below.
            bool deviceOver = true;

            List<PieceUnit> tempList = new List<PieceUnit>();
            List<PieceUnit> openList = new List<PieceUnit>();

            // Candidates are the roller's pieces that are not at maxPoint and whose index plus
            // point does not pass maxPoint. Pieces of type 1 or 2, on the path, go to tempList;
            // pieces of type 0, at home, go to openList. If maxPoint were 56, a piece at 53
            // rolling 4 reaches 57 and is excluded, while rolling 3 it is kept.
            for (int i = 0; i < playerInfoPanel.Count; i++)
            {
                if (playerInfoPanel[i].player != null && playerInfoPanel[i].player.uid == msg.uid)
                {
                    foreach (var d in pieceDic)
                    {
                        if (d.Value.uid == msg.uid)
                        {
                            if (d.Value.currentIndex != maxPoint)  //下一步必须是可走的，不能是终点
                            {
                                if ((d.Value.currentIndex + msg.point) <= maxPoint)//下一步目标不能超过最大步数
                                {
                                    if (d.Value.currentType == 1 || d.Value.currentType == 2)
                                    {
                                        tempList.Add(d.Value);
                                    }
                                    else if (d.Value.currentType == 0)
                                    {
                                        openList.Add(d.Value);
                                    }

                                }
                            }
                        }
                    }
                }
            }

            PieceUnit firstSend = null;

            // With a 6 and exactly one candidate in either list, the turn stays open but nothing
            // is highlighted or sent here. With a 6 and several candidates, all of them are
            // highlighted. Without a 6, home pieces are ignored: one path piece keeps the turn
            // open, and several are highlighted. A 6 with no candidates, or a non-6 with no path
            // pieces, ends the turn.
            if (msg.point == 6 && tempList.Count == 1 && openList.Count == 0)
            {
                deviceOver = false;
            }
            else if (msg.point == 6 && tempList.Count == 0 && openList.Count == 1)
            {
                deviceOver = false;
            }
            else if (msg.point == 6 && tempList.Count + openList.Count > 1)
            {
                // Highlighting is skipped for the "computer" uid in a local battle. Because
                // firstSend is set only inside these loops, the computer never gets an auto move
                // from here. When both lists have pieces, the first home piece is chosen before
                // any path piece.
                if ((Singleton<BattleManager>.ins.IsLocalBattle && msg.uid!= "computer") || !Singleton<BattleManager>.ins.IsLocalBattle)
                {
                    if (tempList.Count > 0 || openList.Count > 0)
                    {
                        for (int i = 0; i < openList.Count; i++)
                        {
                            openList[i].ReadyClick();
                            if (firstSend == null)
                            {
                                firstSend = openList[i];
                            }
                        }
                        for (int i = 0; i < tempList.Count; i++)
                        {
                            tempList[i].ReadyClick();
                            if (firstSend == null)
                            {
                                firstSend = tempList[i];
                            }
                        }
                    }
                }
                deviceOver = false;
            }
            else if (tempList.Count == 1)
            {
                deviceOver = false;
            }
            else if (tempList.Count > 1)
            {
                if ((Singleton<BattleManager>.ins.IsLocalBattle && msg.uid != "computer") || !Singleton<BattleManager>.ins.IsLocalBattle)
                {
                    if (tempList.Count > 0)
                    {
                        for (int i = 0; i < tempList.Count; i++)
                        {
                            tempList[i].ReadyClick();
                            if (firstSend == null)
                            {
                                firstSend = tempList[i];
                            }
                        }
                    }
                }
                deviceOver = false;
            }

            // An online battle ends the turn only when the local player is the current player; a
            // local battle always does. Otherwise, in auto battle, firstSend's request is sent: a
            // move for a path piece, or a leave-home for a home piece.
            if (deviceOver && StuffObject<GameInfo>.Stuff.roleData._id == Singleton<BattleManager>.ins.currentPlayer && !Singleton<BattleManager>.ins.IsLocalBattle)
            {
                Singleton<BattleManager>.ins.RoundOverRequest(0);
            }
            else if (deviceOver && Singleton<BattleManager>.ins.IsLocalBattle)
            {
                Singleton<BattleManager>.ins.RoundOverRequest(0);
            }
            else if (firstSend != null && Singleton<BattleManager>.ins.isAutoBattle)
            {
                if (firstSend.currentType == 1 || firstSend.currentType == 2)
                {
                    Singleton<BattleManager>.ins.BattleMoveRequest(firstSend.index);
                }
                else if (firstSend.currentType == 0)
                {
                    Singleton<BattleManager>.ins.BattleOutHomeRequest(firstSend.index);
                }
            }
          
        };

        //翻动画
        StuffObject<VideoMgr>.Stuff.PlaySE("rolldiece");
        for (int i = 0; i < playerInfoPanel.Count; i++)
        {
            if (playerInfoPanel[i].player != null && playerInfoPanel[i].player.uid == msg.uid)
            {
                // The action is attached to the roller's panel before the dice animation starts,
                // so the panel can call it when the animation finishes.
                playerInfoPanel[i].delegateDicFinish = action;
                playerInfoPanel[i].PlayPieceAnim(msg.point);

                // Moves that player's piece layer to sibling index playerPieceLayerList.Count - 1.
                // When the layers are their parent's only children, this is the last slot, drawn
                // above the others.
                playerPieceLayerList[i].transform.SetSiblingIndex(playerPieceLayerList.Count - 1);

            }
        }
    }
    public void BtnClose()
    {

        StuffObject<UIEngine>.Stuff.ForwardOrBackTo<BattleQuitPage>();

        StuffObject<VideoMgr>.Stuff.PlaySE("close");
    }

    /// <summary>
    /// BtnFace2, 3 and 4 aim the emoji panel at 1-based seats 2 to 4, which are playerInfoPanel[1]
    /// to [3].
    /// </summary>
    public void BtnFace2()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
        OpenFacePanel(2);
    }
    public void BtnFace3()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
        OpenFacePanel(3);

    }
    public void BtnFace4()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
        OpenFacePanel(4);

    }

    void OpenFacePanel(int index)
    {
        faceUserIndex = index;
        facePanel.gameObject.SetActive(true);
        faceGrid.CalculateLayoutInputHorizontal();
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
    }

    /// <summary>
    /// Resets the target to -1, so a later button click is ignored until the panel is opened again.
    /// </summary>
    public void CloseFacePanel()
    {
        facePanel.gameObject.SetActive(false);
        faceUserIndex = -1;
        StuffObject<VideoMgr>.Stuff.PlaySE("close");
    }

    /// <summary>
    /// Sends emoji faceid to the player at the chosen seat, and does nothing while no seat is
    /// chosen. The emoji is sent only when selfPlayer has at least emojiCostVal coins and
    /// emojiCostKey equals 11001. Otherwise a notice dialog appears with an empty callback.
    /// </summary>
    void BtnClickFace(int faceid)
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
        if (faceUserIndex < 0)
        {
            return;
        }
        string targetUid = playerInfoPanel[faceUserIndex - 1].player.uid;
        int costkey = (int)StuffObject<StaticData>.Stuff.BaseTable["emojiCostKey"];
        int costvariety = (int)StuffObject<StaticData>.Stuff.BaseTable["emojiCostVal"];
        if (Singleton<BattleManager>.ins.selfPlayer.coin >= costvariety && costkey == 11001)
        {
            // The cost is taken from the player on seat 0 and shown in its coin text right away,
            // before FaceRequest is sent.
            playerInfoPanel[0].player.coin -= costvariety;
            playerInfoPanel[0].coinText.text = playerInfoPanel[0].player.coin.ToString();
            Singleton<BattleManager>.ins.FaceRequest(faceid, targetUid);
            CloseFacePanel();
        }
        else
        {
            Util.Dialog(DialogStyle.DS_ConfirmOnly, Localization.Get("PI_NOTICE"), Localization.Get("PI_NO_ENOUGH_GOLDS"), (str) =>
            {
            });
        }
    }

    /// <summary>
    /// Plays a received emoji. faceId has the form face&amp;targetUid: "4&amp;u2" flies face 4 from
    /// the sender's head image to the head image of player u2. A malformed faceId, or a missing
    /// sender or target panel, logs an error and stops; a unit created just before stays in the
    /// pool.
    /// </summary>
    public void FaceControl(FaceMsg msg)
    {
        FaceUnit useUnit = null;
        for (int i = 0; i < faceList.Count; i++)
        {
            if (faceList[i].IsMoving == false)
            {
                useUnit = faceList[i];
                break;
            }
        }

        if (useUnit == null)
        {
            GameObject faceObj = Instantiate(faceUnitTemplate.gameObject);
            ToolFunc.InitTransformInfo(ref faceObj, faceRoot.transform);
            useUnit = faceObj.GetComponent<FaceUnit>();
            useUnit.transform.localPosition = Vector3.zero;
            // Named by its 1-based position in the pool.
            useUnit.transform.name = (faceList.Count + 1).ToString();
            faceList.Add(useUnit);
        }

        string[] faceParts = msg.faceId.Split('&');
        if (faceParts.Length != 2)
        {
            Debug.LogError("Face data is error " + msg.faceId);
            return;
        }

        PlayerInfoPanel player = null;
        PlayerInfoPanel enemy = null;
        for (int i = 0; i < playerInfoPanel.Count; i++)
        {
            if (playerInfoPanel[i].player != null)
            {
                if (playerInfoPanel[i].player.uid == msg.uid)
                {
                    player = playerInfoPanel[i];
                }
                else if(playerInfoPanel[i].player.uid == faceParts[1])
                {
                    enemy = playerInfoPanel[i];
                }
            }
        }

        if (player==null || enemy == null)
        {
            Debug.LogError("Face Player is error ");
            return;
        }

        // Moved to the last sibling under faceRoot, so it is drawn above earlier units.
        useUnit.transform.SetAsLastSibling();
        useUnit.gameObject.SetActive(true);
        useUnit.MoveFace(int.Parse(faceParts[0]), player.headImage.transform, enemy.headImage.transform);
    }

    public UIFxSimple player1PlaneEndFx = null;
    public UIFxSimple player2PlaneEndFx = null;
    public UIFxSimple player3PlaneEndFx = null;
    public UIFxSimple player4PlaneEndFx = null;
    /// <summary>
    /// Plays the end effect for canvas positions 1 to 4, but only while UIEngine's top page is
    /// named "BattlePage". It is skipped while another page is on top, and any other pos does
    /// nothing.
    /// </summary>
    public void PlayPlaneFx(int pos)
    {
        if(StuffObject<UIEngine>.Stuff.Top.name!= "BattlePage")
        {
            return;
        }

        if (pos == 1)
        {
            player1PlaneEndFx.Play(true);
        }
        else if (pos == 2)
        {
            player2PlaneEndFx.Play(true);
        }
        else if (pos == 3)
        {
            player3PlaneEndFx.Play(true);
        }
        else if (pos == 4)
        {
            player4PlaneEndFx.Play(true);
        }
    }

    /// <summary>
    /// Assigned to every panel's delegateRoundRover in ReconnectGame. Its body is empty, so that
    /// callback has no effect on this page.
    /// </summary>
    public void WaitTimeEnd(string uid)
    {

    }

    /// <summary>
    /// Returns the panel whose player has this uid, or null when no seat with a player matches.
    /// </summary>
    PlayerInfoPanel GetPlayerPanel(string uid)
    {
        for (int i = 0; i < playerInfoPanel.Count; i++)
        {
            if (playerInfoPanel[i].player != null)
            {
                if (playerInfoPanel[i].player.uid == uid)
                {
                    return playerInfoPanel[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Set by BattleEnd before the result page opens. While it is true, RefreshRound returns at
    /// once; Awake clears it.
    /// </summary>
    public bool IsBattleEnd = false;

    /// <summary>
    /// Pushes the current playerList into the record panel. It runs after each dice animation and
    /// after each move tween.
    /// </summary>
    void RefreshRecordPanel()
    {
        recordPanel.RefreshInfo(Singleton<BattleManager>.ins.playerList);
    }

    #region BattlePageDebug

    public GameObject recordDetailPanel = null;

    public BattleRecordPanel recordPanel = null;

    public GameObject TopNormalPanel = null;
    public GameObject TopRightPanel = null;
    public Text RightCoinText = null;
    public GameObject TopLeftPanel = null;
    public Text LeftCoinText = null;
    public GameObject TopRewardPanel = null;
    public Image topRewardImage = null;
    public Text topRewardValue = null;

    public GameObject btnCloseObj = null;

    /// <summary>
    /// Holds a move or leave-home closure from the time its event arrives until the dice animation
    /// ends.
    /// </summary>
    public Action delegateMoveAction = null;

    /// <summary>
    /// The last path index, set in Awake from player 1's path.
    /// </summary>
    int maxPoint = 0;

    #endregion


    #region DebugControl

    bool IsOpenDebug = false;
    public InputField inputField = null;
    int clickNum = 0;

    public void BtnDebugClick()
    {
        
    }

    int clickAutoNum = 0;

    public void BtnOpenAutoBattle()
    {

    }

    #endregion

}
