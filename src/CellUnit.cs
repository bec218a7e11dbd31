/*
 * Lays out the PieceUnit children of a cell. A single piece sits at the local origin at full
 * scale. Zero or more pieces are halved in scale and arranged by a GridLayoutGroup that the
 * component adds to itself on first use. The piece count picks the grid: up to 4 gives 2 columns
 * of 25x25 cells, 5 or 6 give 3 columns of 15x20, and more than 6 give 4 columns of 10x20. Zero
 * pieces take the four-piece branch, which only configures the grid.
 */
using UnityEngine;
using UnityEngine.UI;

public class CellUnit : MonoBehaviour
{

    GridLayoutGroup gird;
    RectTransform rectTran;

    public void RefreshPiecePos()
    {
        if (rectTran == null)
        {
            rectTran = gameObject.GetComponent<RectTransform>();
        }
        if (gird == null)
        {
            gird = gameObject.AddComponent<GridLayoutGroup>();
            gird.spacing = Vector2.zero;
            gird.startCorner = GridLayoutGroup.Corner.UpperLeft;
            gird.startAxis = GridLayoutGroup.Axis.Horizontal;
            gird.childAlignment = TextAnchor.MiddleCenter;
            gird.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
        }
        // By default, inactive pieces are not returned, so they are neither counted nor scaled.
        var pieces = transform.GetComponentsInChildren<PieceUnit>();
        if (pieces.Length == 1)
        {
            gird.cellSize = Vector3.zero;
            pieces[0].transform.localPosition = Vector3.zero;
            pieces[0].transform.localScale = Vector3.one;
            return;
        }
        if (pieces.Length <= 4)
        {
            SetFourPiece(pieces);
            return;
        }
        if (pieces.Length > 4 && pieces.Length <= 6)
        {
            SetSixPiece(pieces);
            return;
        }
        if (pieces.Length > 6)
        {
            SetEightPiece(pieces);
        }
    }

    private void SetFourPiece(PieceUnit[] units)
    {
        for (int i = 0; i < units.Length; i++)
        {
            units[i].transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        }
        gird.cellSize = new Vector2(25f, 25f);
        gird.constraintCount = 2;
        gird.enabled = true;
        // The layout is rebuilt immediately so piece positions are correct in this frame instead
        // of after the next layout pass.
        LayoutRebuilder.ForceRebuildLayoutImmediate(rectTran);
    }

    private void SetEightPiece(PieceUnit[] units)
    {
        for (int i = 0; i < units.Length; i++)
        {
            units[i].transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        }
        gird.cellSize = new Vector2(10f, 20f);
        gird.constraintCount = 4;
        gird.enabled = true;
        LayoutRebuilder.ForceRebuildLayoutImmediate(rectTran);
    }

    private void SetSixPiece(PieceUnit[] units)
    {
        for (int i = 0; i < units.Length; i++)
        {
            units[i].transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        }
        gird.cellSize = new Vector2(15f, 20f);
        gird.constraintCount = 3;
        gird.enabled = true;
        LayoutRebuilder.ForceRebuildLayoutImmediate(rectTran);
    }

}
