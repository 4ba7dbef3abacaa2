/*
 * Lays out the children as a single column or a single row that fills this RectTransform, and
 * scales every child so the largest one matches the parent along one axis. All measuring and
 * placement happen in CalculateLayoutInputHorizontal; the other layout callbacks are empty. Each
 * placed child also starts a coroutine that, one frame later, nudges the size of mainCanvasRT by
 * 0.1 percent, alternating between growing and shrinking.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace RENDABEX.i4MEETING.UI.Common
{
    [ExecuteAlways]
    public class RENDABEXFlexibleGridLayout : LayoutGroup
    {
        [SerializeField] RectTransform mainCanvasRT;
        [SerializeField] private Vector2 spacing;

        private int rows;
        private int columns;
        private Vector2 cellSize;
        private FitType _fitType;
        private FitType fitType;
        private float cellWidth;
        private float cellHeight;
        private float childheightSum;
        private float maxChildheight;
        private float childWidthSum;
        private float maxChildWidth;
        private FitType scalingFitType;
        private float parentWidth;
        private float parentHeight;
        private RectTransform rectChild;
        /// <summary>
        /// Drives Recalc: even values grow the canvas and odd ones shrink it. It cycles 0, 1, 2, 1,
        /// 2, so grow and shrink alternate.
        /// </summary>
        private int recalcingtimer = 0;
        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            parentWidth = rectTransform.rect.width;
            parentHeight = rectTransform.rect.height;

            cellWidth = 0;
            cellHeight = 0;

            for (int i = 0; i < rectChildren.Count; i++)
            {
                // Scale is reset before measuring, so a child that the scaling step below skips
                // keeps scale one rather than an earlier pass's factor.
                rectChildren[i].localScale = Vector3.one;
                rectChild = rectChildren[i];
                // Running maxima are seeded from the first child's size.
                if (i == 0)
                {
                    childheightSum = 0; 
                    maxChildheight = rectChildren[i].sizeDelta.y;
                    childWidthSum = 0;
                    maxChildWidth = rectChildren[i].sizeDelta.x;

                }

                childheightSum += rectChild.sizeDelta.y;
                maxChildheight = maxChildheight < rectChild.sizeDelta.y ? rectChild.sizeDelta.y : maxChildheight;
                childWidthSum += rectChild.sizeDelta.x;
                maxChildWidth = maxChildWidth < rectChild.sizeDelta.x ? rectChild.sizeDelta.x : maxChildWidth;
            }


            // Example: three children 100 tall sum to 300; in a 250-tall parent they go side by
            // side in one row (Heigth), and in a 400-tall parent they stack in one column (Width).
            if (childheightSum > parentHeight)
            {
                fitType = FitType.Heigth;
                scalingFitType = FitType.Heigth;
            }
            else
            {
                fitType = FitType.Width;
                scalingFitType = FitType.Width;
            }
            // The scaling axis is chosen separately: whichever total overshoots the parent more
            // wins. rectChild is the last child with its scale just reset to one, so the
            // multiplications leave the sums unchanged; if rectChild is null, height is used.
            if (rectChild != null && childWidthSum * rectChild.localScale.x - parentWidth > childheightSum * rectChild.localScale.x - parentHeight)
            {
                scalingFitType = FitType.Width;
            }
            else
            {
                scalingFitType = FitType.Heigth;
            }



            
                // Rows and columns use rectChildren.Count, so only children that are laid out
                // are counted.
                switch (fitType)
                {
                    case FitType.Width:
                        columns = 1;
                        rows = rectChildren.Count;
                        break;
                    case FitType.Heigth:
                        columns = rectChildren.Count;
                        rows = 1;
                        break;
                }
            

            // Example: parentWidth 300, three columns, spacing.x 10, no padding gives 300/3 -
            // 10/3*2 ≈ 93.3 per cell.
            cellWidth = parentWidth / columns - (fitType == FitType.Heigth ? spacing.x : 0) / columns * 2 - (float)padding.left / columns - (float)padding.right / columns;
            cellHeight = parentHeight / rows - (fitType == FitType.Heigth ? 0 : spacing.y) / rows * 2 - (float)padding.top / rows - (float)padding.bottom / rows;

            cellSize.y = cellHeight;
            cellSize.x = cellWidth;


            var rowCount = 0;
            var columnCount = 0;

            for (int i = 0; i < rectChildren.Count; i++)
            {
                // Middle children pivot at the centre. The first and last pivot on the edge facing
                // the other children, so scaling keeps that edge fixed.
                rectChildren[i].pivot = new Vector2(0.5f, 0.5f);
                if (fitType == FitType.Heigth)
                {
                    columnCount = i;
                    rowCount = 0;
                    if (i == 0) { rectChildren[i].pivot = new Vector2(1f, 0.5f); }
                    if (i == rectChildren.Count - 1) { rectChildren[i].pivot = new Vector2(0f, 0.5f); }
                }
                else
                {
                    columnCount = 0;
                    rowCount = i;
                    if (i == 0) { rectChildren[i].pivot = new Vector2(0.5f, 0f); }
                    if (i == rectChildren.Count - 1) { rectChildren[i].pivot = new Vector2(0.5f, 1f); }
                }



                if (scalingFitType == FitType.Heigth)
                {
                    // The factor makes the tallest child match the parent height; for example,
                    // parent 200 and tallest 100 give scale 2. A factor of exactly 1 or a zero
                    // size leaves the reset scale of one.
                    if (parentHeight / maxChildheight != 1 && parentHeight != 0 && maxChildheight != 0)
                    {
                        rectChildren[i].localScale = Vector3.one * (parentHeight / maxChildheight);
                    }
                }
                else
                {
                    if (parentWidth / maxChildWidth != 1 && parentWidth != 0 && maxChildWidth != 0)
                    {
                        rectChildren[i].localScale = Vector3.one * (parentWidth / maxChildWidth);
                    }
                }

                // Offsets start from the left and top padding. Spacing is added only along the
                // stacking axis, matching the spacing subtracted in the cell size.
                var xPos = cellSize.x * columnCount + (fitType == FitType.Heigth ? spacing.x * columnCount : 0) + padding.left;
                var yPos = cellSize.y * rowCount + (fitType == FitType.Heigth ? 0 : spacing.y * rowCount) + padding.top;

                SetChildAlongAxis(rectChildren[i], 0, xPos, cellSize.x);
                SetChildAlongAxis(rectChildren[i], 1, yPos, cellSize.y);

              // This runs once per child, so one pass queues as many Recalc coroutines as there
              // are children.
              Recalculate();


            }

        }


        public override void CalculateLayoutInputVertical()
        {
        }

        public override void SetLayoutHorizontal()
        {
        }

        public override void SetLayoutVertical()
        {
        }

        public void Recalculate()
        {
            StartCoroutine(Recalc());
        }
        public IEnumerator Recalc()
        {
            // Waiting one frame makes the canvas change happen after the current layout pass.
            yield return null;

            if (recalcingtimer % 2 == 0)
            {
                mainCanvasRT.sizeDelta *= 1.001f;
            }
            else
            {
                mainCanvasRT.sizeDelta /= 1.001f;
            }
            recalcingtimer = recalcingtimer%2 + 1;
          


        }

    }
}
