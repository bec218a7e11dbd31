/*
 * Plays a looping DOTween sequence on target from Start: rise and turn together, then squash,
 * sliding sideways throughout.
 */
using DG.Tweening;// 引入使用DoTween的dll文件
using UnityEngine;
using UnityEngine.UI;

public class Sequences : MonoBehaviour
{
    public Transform target;
   private void Start()  //成功创建一个Tween序列，并将各种动画添加到序列中，最后设置循环次数
    {
        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(target.DOMoveY(2, 1));//Append,插入;按顺序
        mySequence.Join(//Join:加入;一起
            target.DORotate(new Vector3(0, 135, 0), 1));
        mySequence.Append(target.DOScaleY(0.2f, 1));
        // Duration() is read here, after the Appends, so it is 2 seconds and the relative X move
        // of 4 spans the whole sequence.
        mySequence.Insert(0,//Insert:插入;在指定位置插入
            target.DOMoveX(4, mySequence.Duration())
            .SetRelative());
        mySequence.SetLoops(4, LoopType.Yoyo);
    }
}
