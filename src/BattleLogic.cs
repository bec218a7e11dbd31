/*
 * Plays an offline two-side game, the user at site 1 against a computer at site 3, with four
 * planes each. Each step updates the planes in playerDic, packs the result into JSON inside a
 * SocketIOEvent, and hands it to the matching delegate. A turn goes RollLogic, then MoveLogic or
 * OutHomeLogic. RoundOver, called between turns, picks who plays next and starts ExctureAI half a
 * second later for site 3. A plane's progress is true_address from 0 to maxPoint, and its type
 * marks home (0), track (1), home column (2) or finished (3).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BattleLogic : Singleton<BattleLogic> {
	/// <summary>
	/// Site whose turn it is: 1 is the user and 3 the computer. The user moves first.
	/// </summary>
	public int currentSite = 1;
	/// <summary>
	/// Last die value. It is -1 before any roll and 0 after RoundOver until the next roll.
	/// </summary>
	private int currentPoint = -1;
	private Dictionary<int, PlayerData> playerDic = new Dictionary<int, PlayerData>();
	/// <summary>
	/// For each site, how many extra turns in a row it has been granted. RoundOver uses it to cap
	/// bonus sixes.
	/// </summary>
	private Dictionary<int, int> rollSixSaveDic = new Dictionary<int, int>();
	private List<int> siteList = new List<int> ();
	/// <summary>
	/// The true_address of a finished plane. Addresses 51-55 are the home column.
	/// </summary>
	private int maxPoint = 56;

	public Action<SocketIO.SocketIOEvent> delegateOffLine;
	public Action<SocketIO.SocketIOEvent> delegateRollDice;
	public Action<SocketIO.SocketIOEvent> delegateMove;
	public Action<SocketIO.SocketIOEvent> delegateOutHome;
	public Action<SocketIO.SocketIOEvent> delegateRoundOver;
	public Action<SocketIO.SocketIOEvent> delegateGameEnd;


	/// <summary>
	/// Set by GetMoveEvent when a move captures or finishes a plane. Either one keeps the turn in
	/// RoundOver, which then clears both.
	/// </summary>
	private bool IsEatPiece = false;
	private bool IsPlaneEnd = false;
	/// <summary>
	/// False when the roll left no legal action, so a six then grants no bonus turn.
	/// </summary>
	private bool IsHaveOperate = false;

	/// <summary>
	/// Uses Dictionary.Add, so a second call on the same instance throws on the duplicate keys.
	/// Planes are numbered 1-4 in their site field and start at home.
	/// </summary>
	public void InitLogic (){
		PlayerData selfData = new PlayerData ();
		selfData.uid = StuffObject<GameInfo>.Stuff.roleData._id;
		selfData.site = 1;
		selfData.hp = 5;
		for (var i = 0; i < 4; i++) {
			BattlePlaneMsg plane = new BattlePlaneMsg ();
			plane.site = i + 1;
			plane.userSite = 1;
			plane.true_address = 0;
			plane.type = 0;
			selfData.planeList.Add (plane);
		}
		this.rollSixSaveDic.Add (1, 0);
		playerDic.Add (1, selfData);

		PlayerData otherData = new PlayerData ();
		otherData.uid = "computer";
		otherData.site = 3;
		otherData.hp = 5;
		for (var i = 0; i < 4; i++) {
			BattlePlaneMsg plane = new BattlePlaneMsg ();
			plane.site = i + 1;
			plane.userSite = 3;
			plane.true_address = 0;
			plane.type = 0;
			otherData.planeList.Add (plane);
		}
		this.rollSixSaveDic.Add (3, 0);
		playerDic.Add (3, otherData);
	}

	/// <summary>
	/// Rolls for the site and picks a move. A six with a plane at home brings the first one out.
	/// Otherwise it tries, in order, a capture, landing on a safe cell, reaching maxPoint exactly,
	/// and finally the furthest plane. Planes whose move would pass maxPoint are left out.
	/// </summary>
	public void ExctureAI (int site){
		RollLogic (site, 0);
		var MoveUnitList = new List<BattlePlaneMsg>();
		var idelUnitList = new List<BattlePlaneMsg>();
		for (int i = 0; i < playerDic [site].planeList.Count; i++) {
			var unit = playerDic [site].planeList [i];
			if (unit.true_address + currentPoint <= maxPoint) {
				if (unit.type == 1 || unit.type == 2) {
					MoveUnitList.Add (unit);
				} else if (unit.type == 0) {

					idelUnitList.Add (unit);
				}
			}
			
		}
		Debug.Log ("MoveUnitList " + MoveUnitList.Count);
		Debug.Log ("idelUnitList " + idelUnitList.Count);
		if (currentPoint == 6 && idelUnitList.Count > 0) {
			OutHomeLogic (site, idelUnitList [0].site);
		} else {
			if (currentPoint == 6 && MoveUnitList.Count == 0 && idelUnitList.Count == 0) {
				IsHaveOperate = false;
			} else {
				bool isCanMove = false;
				// AI首先判断能不能吃子
				MoveUnitList.Sort ((BattlePlaneMsg data1, BattlePlaneMsg data2)=> {
					if (data1.true_address > data2.true_address) {
						return -1;
					} else if (data1.true_address == data2.true_address) {
						return 0;
					} else {
						return 1;
					}
				});

				for (int i = 0; i < MoveUnitList.Count; i++) {
					int p = MoveUnitList [i].true_address + currentPoint;
					// Only track positions below 51 can capture. For site 3, p is shifted half a
					// lap by 26 before it is compared with the opponent's PiecePos; for example,
					// 24 becomes 50 and 30 becomes 4.
					if (p < 51) {
						if (site == 3) {
							if (p < 26) {
								p = p + 26;
							} else {
								p = p - 26;
							}
						}
						BattleSafeRow table = StuffObject<StaticData>.Stuff.BattleSafeTable [p + 1];
						// An ifsafe value of 1 marks a safe cell where nobody can be taken.
						if (table != null && table.ifsafe != 1) {
							int otherSite = site == 1 ? 3 : 1;
							for (int j = 0; j < playerDic [otherSite].planeList.Count; j++) {
								if (playerDic [otherSite].planeList [j].type == 1) {
									if (playerDic [otherSite].planeList [j].PiecePos == p) {
										MoveLogic (site, MoveUnitList [i].site);
										isCanMove = true;
										break;
									}
								}
							}
							if (isCanMove) {
								break;
							}
						}
					}
					
				}

				if (!isCanMove) {
					// 安全区判断能不能进

					for (int i = 0; i < MoveUnitList.Count; i++) {
						int p = MoveUnitList [i].true_address + currentPoint;
						BattleSafeRow table = StuffObject<StaticData>.Stuff.BattleSafeTable [p + 1];
						if (table != null && table.ifsafe == 1) {
							MoveLogic (site, MoveUnitList [i].site);
							isCanMove = true;
							break;
						}
					}

				}
				if (!isCanMove) {
					// 判断能不能到HOME

					for (int i = 0; i < MoveUnitList.Count; i++) {
						int p = MoveUnitList [i].true_address + currentPoint;
						if (p == maxPoint) {
							MoveLogic (site, MoveUnitList [i].site);
							isCanMove = true;
							break;
						}
					}
				}

				// No capture, safe cell or finish was found, so the furthest plane moves if any
				// plane can.
				if (!isCanMove && MoveUnitList.Count > 0) {
					MoveLogic (site, MoveUnitList [0].site);
				}

			}
		}
	}
		
	/// <summary>
	/// Called when a site lets its turn pass. Each call costs one hp and plays the turn by AI; for
	/// example, the first miss takes hp from 5 to 4 and sends disconnectTime 1. The call that would
	/// bring hp to 0 instead ends the game in the other site's favor.
	/// </summary>
	public void noAction(int site){
		if (playerDic [site].hp - 1 == 0) {
			int otherSite = site == 1 ? 3 : 1;
			GameEnd (playerDic[otherSite].uid);
		} else {
			playerDic [site].hp--;
			OffLineMsg offmsg = new OffLineMsg();
			offmsg.uid = playerDic [currentSite].uid;
			offmsg.disconnectTime = 5 - playerDic [site].hp;
			var json = JSONObject.Create(CustomLitJson.JsonMapper.Instance.ToJson(offmsg));
			SocketIO.SocketIOEvent e = new SocketIO.SocketIOEvent("noAction", json);
			if (this.delegateOffLine != null) {
				this.delegateOffLine (e);
			}

			// 出手
			ExctureAI (site);
		}
	}

	/// <summary>
	/// A six with an action taken gives another turn while the counter is under 2, so at most two
	/// bonus sixes in a row. A capture or a finished plane also keeps the turn and adds to the
	/// counter. Otherwise the turn passes and the new site's counter resets to 0.
	/// </summary>
	public void RoundOver (){
		if (currentPoint == 6 && rollSixSaveDic [this.currentSite] < 2 && IsHaveOperate) {
			rollSixSaveDic [this.currentSite] ++;
		} else {
			if (IsEatPiece || IsPlaneEnd) {
				Debug.Log("Current site not change");
				rollSixSaveDic [this.currentSite]++;
			} else {
				currentSite = NextSite (currentSite);
				rollSixSaveDic [this.currentSite] = 0;
			}		
		}
		IsHaveOperate = true;
		IsEatPiece = false;
		IsPlaneEnd = false;
		Debug.Log (this.currentSite + " save six " + rollSixSaveDic [this.currentSite]);
		// Reset so the next RoundOver sees a six only after a new roll.
		currentPoint = 0;
		StartMsg startMsg = new StartMsg ();
		startMsg.uid = playerDic [currentSite].uid;
		var json = JSONObject.Create (CustomLitJson.JsonMapper.Instance.ToJson (startMsg));
		SocketIO.SocketIOEvent e = new SocketIO.SocketIOEvent ("roundOver", json);
		if (this.delegateRoundOver != null) {
			this.delegateRoundOver (e);
		}

		// Site 3 is the computer, so its turn is played automatically after a delay.
		if (this.currentSite == 3) {
			StartCoroutine (this.waitExctureAI (this.currentSite));
		}
	}

	private IEnumerator waitExctureAI(int site){
		yield return new WaitForSeconds (0.5f);
		this.ExctureAI (site);
	}

	/// <summary>
	/// A positive inputValue sets the die only on the user's turn. Otherwise Random.Range(1, 7)
	/// gives 1-6, since its int upper bound is exclusive.
	/// </summary>
	public void RollLogic (int site, int inputValue = 0){
		if (inputValue > 0 && this.currentSite == 1) {
			this.currentPoint = inputValue;
		} else {
			this.currentPoint = UnityEngine.Random.Range (1, 7);
		}
		RollMsg rollMsg = new RollMsg ();
		rollMsg.uid = playerDic [currentSite].uid;
		rollMsg.point = this.currentPoint;
		JSONObject json = JSONObject.Create (CustomLitJson.JsonMapper.Instance.ToJson (rollMsg));
		SocketIO.SocketIOEvent e = new SocketIO.SocketIOEvent ("roll_dice", json);
		if (this.delegateRollDice != null) {
			this.delegateRollDice (e);
		}
		// For the user, plays forced moves automatically. A six with nothing on the board and one
		// plane at home brings that plane out. Without a six, or with at most one option, a single
		// movable plane moves. No option at all clears IsHaveOperate. Otherwise nothing moves
		// here.
		if (site == 1) {
			// 如果玩家可以直接走 需要转换成move logic
			var MoveUnitList = new List<BattlePlaneMsg>();
			var idelUnitList = new List<BattlePlaneMsg>();
			for (int i = 0; i < playerDic [site].planeList.Count; i++) {
				var unit = playerDic [site].planeList [i];
				if (unit.true_address + currentPoint <= maxPoint) {
					if (unit.type == 1 || unit.type == 2) {
						MoveUnitList.Add (unit);
					} else if (unit.type == 0) {

						idelUnitList.Add (unit);
					}
				}

			}
			this.IsHaveOperate = true;
			if (currentPoint == 6 && MoveUnitList.Count == 0 && idelUnitList.Count == 1) {
				OutHomeLogic (1, idelUnitList [0].site);
				return;
			}
			if (currentPoint != 6 || (MoveUnitList.Count + idelUnitList.Count) <= 1) {
				if (MoveUnitList.Count == 1) {
					if(MoveUnitList [0].true_address + currentPoint <= maxPoint){
						MoveLogic (1, MoveUnitList [0].site);
						return;
					}

				} else if (MoveUnitList.Count == 0) {
					if (idelUnitList.Count == 0) {
						IsHaveOperate = false;
					}
				}
			}
		
		}


	}

	/// <summary>
	/// Applies the move. If every plane of the site is then finished, plane_end is sent before the
	/// move event.
	/// </summary>
	public void MoveLogic(int site, int planeIndex ){
		MoveMsg msg = this.GetMoveEvent (site, planeIndex, currentPoint);
		if (msg == null) return;	// 走过终点：GetMoveEvent 已结束回合
		JSONObject json = JSONObject.Create (CustomLitJson.JsonMapper.Instance.ToJson (msg));
		SocketIO.SocketIOEvent e = new SocketIO.SocketIOEvent ("move", json);
		if (this.CheckGameEnd (site)) {
			this.GameEnd (this.playerDic [site].uid);
		}
		if (this.delegateMove != null) {
			this.delegateMove (e);
		}
		
	}

	/// <summary>
	/// planeIndex is 1-based. The new address sets the type: up to 50 is track, 51-55 is home
	/// column, 56 is finished. For example, 48 + 5 = 53 gives type 2.
	/// </summary>
	private MoveMsg GetMoveEvent(int site, int planeIndex, int point){
		var list = new List<MoveEventMsg> ();
		MoveEventMsg eventData = new MoveEventMsg ();
		eventData.uid = this.playerDic [site].uid;
		int pos = this.playerDic [site].planeList [planeIndex - 1].true_address + point;
		if (pos <= 50) {
			eventData.type = 1;
		} else if (pos >= 51 && pos <= 55) {
			eventData.type = 2;
		} else if (pos == 56) {
			this.IsPlaneEnd = true;
			eventData.type = 3;
		} else {
			Debug.LogError ("Plane " + planeIndex + " address error " + pos);
			RoundOver ();
			return null;
		}
		eventData.p = pos;
		eventData.planeId = "plane" + planeIndex.ToString ();
		this.playerDic [site].planeList [planeIndex - 1].true_address = pos;
		this.playerDic [site].planeList [planeIndex - 1].type = eventData.type;
		list.Add (eventData);
		if (eventData.type == 1) {
			int otherSite = site == 1 ? 3 : 1;
			// Captures happen only on the track, on a cell the safe table lists with ifsafe 0; a
			// cell missing from the table counts as safe. Every opponent track plane on that cell
			// goes home, each with its own event.
			int piecePos = this.playerDic [site].planeList [planeIndex - 1].PiecePos;
			bool isSafeCell = true;
			if (StuffObject<StaticData>.Stuff.BattleSafeTable.ContainsKey ((piecePos + 1).ToString ()) && StuffObject<StaticData>.Stuff.BattleSafeTable [piecePos + 1].ifsafe ==0) {
				isSafeCell = false;
			}

			if (!isSafeCell) {
				List<BattlePlaneMsg> planeList = this.playerDic [otherSite].planeList;
				for (int i = 0; i < planeList.Count; i++) {
					if (planeList [i].type == 1) {
						if (planeList [i].PiecePos == piecePos) {
							planeList [i].type = 0;
							planeList [i].true_address = 0;
							MoveEventMsg otherEvent = new MoveEventMsg ();
							otherEvent.uid = this.playerDic [otherSite].uid;
							otherEvent.p = 0;
							otherEvent.planeId = "plane" + (i + 1).ToString ();
							otherEvent.type = 0;
							list.Add (otherEvent);
							this.IsEatPiece = true;
						}
					}
				}
			}
		
		}
		MoveMsg msg = new MoveMsg ();
		msg.ret = list;
		return msg;
	}

	/// <summary>
	/// Puts the plane on the track at address 0 and sends out_home. The die value is not checked
	/// here.
	/// </summary>
	public void OutHomeLogic(int site, int planeIndex){
		this.playerDic [site].planeList [planeIndex - 1].type = 1;
		this.playerDic [site].planeList [planeIndex - 1].true_address = 0;
		var list = new List<MoveEventMsg> ();
		MoveEventMsg eventData = new MoveEventMsg ();
		eventData.uid = this.playerDic [site].uid;
		eventData.p = 0;
		eventData.planeId = "plane" + planeIndex.ToString ();
		eventData.type = 1;
		list.Add (eventData);
		MoveMsg msg = new MoveMsg ();
		msg.ret = list;
		JSONObject json = JSONObject.Create (CustomLitJson.JsonMapper.Instance.ToJson (msg));
		SocketIO.SocketIOEvent e = new SocketIO.SocketIOEvent ("out_home", json);
		if (this.delegateOutHome != null) {
			this.delegateOutHome (e);
		}
	}

	/// <summary>
	/// Announces the winner as plane_end, using StartMsg only to carry the uid.
	/// </summary>
	public void GameEnd(string uid){
		StartMsg msg = new StartMsg ();
		msg.uid = uid;
		JSONObject json = JSONObject.Create (CustomLitJson.JsonMapper.Instance.ToJson (msg));
		SocketIO.SocketIOEvent e = new SocketIO.SocketIOEvent ("plane_end", json);
		if (this.delegateGameEnd != null) {
			this.delegateGameEnd (e);
		}
	}
		
	/// <summary>
	/// Alternates between the two sites; any value other than 1 gives 1.
	/// </summary>
	private int NextSite(int currentSite){
		if (currentSite == 1) {
			return 3;
		} else {
			return 1;
		}
	}
		

	/// <summary>
	/// True only when every plane of the site is finished.
	/// </summary>
	private bool CheckGameEnd(int site){
		List<BattlePlaneMsg> planeList = this.playerDic [site].planeList;
		for (int i = 0; i < planeList.Count; i++) {
			if (planeList [i].type != 3) {
				return false;
			}
		}
		return true;
	}

}
