/*
 * Drives one playing piece through its turn. InitPiece sets its sprite from the colour table and
 * lets only the local player's piece take input. ReadyClick starts an endless pulse and opens the
 * click gate. MoveAction tweens the piece through a list of squares, and its StopAllAnim call
 * closes the gate. BtnClick forwards a pick only when the gate is open.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using System.Collections.Generic;

/// <summary>
/// 棋子单元.
/// </summary>
public class PieceUnit : MonoBehaviour
{

	public string uid;
	public string pid;
	public int index;

	public Image pieceImage;
	public Image shadowImage;
	public Button btnClick;

	public Action<int,int> delegateClick;
	public Action delegateTweenFinish;

	public int currentIndex=-1;
	public int currentType;

	public Sequence sequenceMove,sequenceIdle;
	public Transform rootTransform;


	private bool IsCanClick;

	public void InitPiece(string _pid,int _index,int color,bool isSelf){
		// Resets to -1 for a fresh piece, and clicks stay blocked until ReadyClick.
		currentIndex=-1;

		index = _index;

		var colorRow = StuffObject<StaticData>.Stuff.BattleColorTable[color+""];

		pieceImage.sprite = Single<ResLoader>.Instance.loadSprite("BattleAtlas",colorRow.piece);

		// Other players' pieces also stop catching raycasts, so they can never be picked.
		btnClick.enabled = isSelf;
		pieceImage.raycastTarget = isSelf;
		shadowImage.raycastTarget = isSelf;

		pid = _pid;

		IsCanClick = false;
	}
		

	public void Move(int endIndex,GameObject target){

		List<Transform>  moveTransforms  = new List<Transform>();

		moveTransforms.Add (target.transform);

		MoveAction (endIndex,moveTransforms,target.transform);

	}

	/// <summary>
	/// 移动动画
	/// </summary>
	/// <param name="endIndex">结束的下标ID.</param>
	/// <param name="moveList">Move transforms.</param>
	public void MoveAction(int endIndex,List<Transform> moveList,Transform target = null){
 
		// Stored before the tween runs, so it already reads as the destination during the move.
		currentIndex = endIndex;

		StopAllAnim ();

		sequenceMove = DOTween.Sequence ();

		this.transform.localScale = Vector3.one;

		this.transform.SetParent (rootTransform);

		for (int i = 0; i < moveList.Count; i++) {

			var seq = DOTween.Sequence ();
			seq.Append (pieceImage.transform.DOScale (new Vector3 (1.2f, 1.2f, 1.2f), 0.1f));


			// Plays once per step, so a three-square list plays the sound three times.
			seq.Append (this.transform.DOLocalMove(moveList[i].localPosition,0.1f,false).OnComplete(delegate() {
				StuffObject<VideoMgr>.Stuff.PlaySE("plane_move");
			}));
			seq.Append (pieceImage.transform.DOScale (Vector3.one, 0.1f));

			sequenceMove.Append (seq);

		}


		sequenceMove.onComplete = delegate() {

			// When the move ends, the piece becomes a child of the final square.
			this.transform.SetParent (moveList[moveList.Count-1]);
			pieceImage.transform.localScale=Vector3.one;

			// Fires once and is cleared, so the caller must set it again before each move.
			if(delegateTweenFinish!=null){
				delegateTweenFinish();
				delegateTweenFinish=null;
			}

		};

		sequenceMove.Play();
	}


	/// <summary>
	/// 等待出牌的动画！.
	/// </summary>
	public void ReadyClick(){

		sequenceIdle = DOTween.Sequence ();

		sequenceIdle.Append (pieceImage.transform.DOScale (new Vector3 (1.2f, 1.2f, 1.2f), 0.2f));

		sequenceIdle.Append (pieceImage.transform.DOScale (Vector3.one, 0.2f));

		// Loops of -1 with Yoyo pulse the piece between 1.0 and 1.2 until StopAllAnim kills the
		// sequence.
		sequenceIdle.SetLoops (-1,LoopType.Yoyo);

		sequenceIdle.Play ();

		IsCanClick = true;
	}

	public void StopAllAnim(){

		if(sequenceIdle!=null){
			sequenceIdle.Kill (false);
		}
		pieceImage.transform.localScale = Vector3.one;

		IsCanClick = false;
	}




	public void BtnClick(){

		// 不是当前出牌人，跳出！
		if (BattleManager.ins.currentPlayer != StuffObject<GameInfo>.Stuff.roleData._id || BattleManager.ins.IsPlayPieceAnim || !IsCanClick)
			return;

		if (BattleManager.ins.isAutoBattle) {
			return;
		}

		if (delegateClick != null) {
			// A currentType of 0 passes 0, and any other value passes 1.
			delegateClick.Invoke (index,currentType==0?0:1);
		}
	}
}
