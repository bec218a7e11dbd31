/*
 * Flies the face sprite "e"+faceID from one transform's position to another's in 0.75 s with z
 * flattened to 0. It then holds a 5-second jump at the target, made of 10 hops of height 0.5. At
 * the end it hides the image and clears IsMoving, which shows whether the unit is still busy.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FaceUnit : MonoBehaviour
{
    public Image faceImage;

    public bool IsMoving = false;

    public void MoveFace(int faceID, Transform beginTrans, Transform endTrains)
    {
        this.IsMoving = true;
        this.faceImage.sprite = Single<ResLoader>.Instance.loadSprite("BattleAtlas", "e" + faceID);
        this.faceImage.enabled = true;
        this.transform.position = new Vector3(beginTrans.position.x, beginTrans.position.y, 0);
        Vector3 targetPosition = new Vector3(endTrains.position.x, endTrains.position.y, 0);

        Sequence seq = DOTween.Sequence();
        seq.Append(transform.DOMove(targetPosition, 0.75f));
        seq.Append(transform.DOJump(targetPosition, 0.5f, 10, 5f));
        seq.onComplete = () =>
        {
            faceImage.enabled = false;
            IsMoving = false;
        };
        seq.Play();

        Debug.Log("Move b : " + beginTrans.position + "  e :" + targetPosition);
    }
}
