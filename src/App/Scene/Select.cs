/*
 * Builds the stage select grid from a recycled pool of item views. Start picks the stage to scroll
 * to. One frame later it measures the scroll view, lays out every entry of DataStage.Order as a
 * SelectItemParam cell, sizes and scrolls the content, and creates a fixed pool of SelectItem
 * objects. On each LateUpdate it tests every cell against the visible area: a pooled item is bound
 * to each cell that comes into view and released from each cell that leaves it.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using UnityGame.Core;
using UnityGame.App.Presenter;
using UnityGame.App.Manager;
using UnityGame.Data;

namespace UnityGame.App.Scene
{
    /// <summary>
    /// ステージ選択
    /// </summary>
	public class Select : Base
    {
        [SerializeField]
        DataStage _DataStage;
        [SerializeField]
        GameObject _PrefabSelectItem;
        [SerializeField]
        RectTransform _Content;

        //=========================================
        // functions of MonoBehaviour
        //=========================================
        // Start is called before the first frame update
        void Start()
        {
            // Selects the stages that the save data marks as unlocked but not yet cleared.
            var releases = SaveManager.Instance.Game.Stages.Where(x => (x.IsRelease && !x.IsClear)).ToList();
            // Takes the first entry in Order's sequence that is among those stages as the initial
            // scroll target. It is null when there is none, for example when every unlocked stage
            // is cleared.
            var progressing = releases != null && releases.Count > 0 ? _DataStage.Order.FirstOrDefault(x => releases.Any(y => y.StageNo == x.StageNo)) : null;

            System.Func<SelectItemParam, SelectItem> getUI = (p) =>
            {
                return GameObject.Instantiate(_PrefabSelectItem, _Content).GetComponent<SelectItem>();
            };

            List<SelectItemParam> param = new List<SelectItemParam>();
            List<SelectItem> items = new List<SelectItem>();
            int maxItem = _DataStage.Order.Count;
            RectOffset padding = new RectOffset(0, 0, 10, 10);
            Vector2 cellSize = new Vector2(120, 120);
            Vector2 spacing = new Vector2(20, 20);
            // A helper object, parented to the content later. It is used only to convert cell
            // corners from content-local coordinates to world coordinates.
            var go = new GameObject();

            /// レイアウトなどの処理は描画前にしたいためちょっと遅めにして、
            this.UpdateAsObservable()
            .DelayFrame(1)
            .Take(1)
            .Subscribe(a =>
            {
                var contentArea = _Content.GetComponentInParent<ScrollRect>().GetComponent<RectTransform>();
                var areaWidth = contentArea.rect.width;
                var areaHeight = contentArea.rect.height;
                // Sets the number of columns that fit: a width of 720 gives floor(720 / 140) = 5.
                // createY is the number of rows that fit in the view plus two spare rows, and
                // countY is the number of rows all stages need.
                int countX = Mathf.FloorToInt((areaWidth - padding.left - padding.right) / (cellSize.x + spacing.x));
                int createY = Mathf.CeilToInt(((areaHeight) / (cellSize.y + spacing.y))) + 2;
                int countY = Mathf.CeilToInt(maxItem / (float)countX);
                float baseX = areaWidth * 0.5f;

                // baseX is the center of the first column, placed so the columns are centered in
                // the view. With 720 wide and 5 columns it is 360 - 2*140 = 80, giving centers 80
                // to 640. With 600 wide and 4 columns it is 300 - (10 + 60 + 140) = 90, giving
                // centers 90 to 510 around a midpoint of 300.
                if (countX % 2 == 0)
                {
                    baseX -= (spacing.x * 0.5f + cellSize.x * 0.5f + (countX / 2 - 1) * (cellSize.x + spacing.x));
                }
                else
                {
                    baseX -= (countX / 2) * (cellSize.x + spacing.x);
                }

                // The first row's center sits padding.top plus half a cell below the top of the
                // content, which is 70. Rows continue downward, which is why Center.y is negated.
                float baseY = padding.top + cellSize.y * 0.5f;

                // Uiを作成
                Enumerable.Range(0, countX * createY).ToList().ForEach(i => {
                    // The pool size is countX * createY, for example 5 * 10 = 50, whatever the
                    // stage count. Cells are served from this pool as they scroll into view.
                    items.Add(getUI(null));
                });

                // スクロールの高さを調整
                _Content.SetSizeY(countY * (cellSize.y + spacing.y) - spacing.y + padding.top + padding.bottom);
                // Parenting go to the content makes its localPosition use the same space as the
                // cell coordinates computed below.
                go.transform.parent = _Content;

                _DataStage.Order.ToList().ForEach((d) =>
                {
                    // The position in Order gives a row-major grid slot. With 5 columns, index 7
                    // is column 2 of row 1.
                    var index = _DataStage.Order.IndexOf(d);
                    var indexX = index % countX;
                    var indexY = Mathf.FloorToInt(index / countX);

                    var p = new SelectItemParam();
                    p.Order = d;
                    p.StageIndex = index;
                    p.Center = new Vector3(baseX + indexX * (cellSize.x + spacing.x), -(baseY + indexY * (cellSize.y + spacing.y)), 0);
                    p.LeftTop = new Vector2(p.Center.x - cellSize.x * 0.5f, p.Center.y + cellSize.y * 0.5f);
                    p.RightBottom = new Vector2(p.Center.x + cellSize.x * 0.5f, p.Center.y - cellSize.y * 0.5f);
                    param.Add(p);
                });

                //クリア状況に応じて、開始位置を調整
                var pos = 0f;
                if (progressing != null)
                {
                    var search = param.FirstOrDefault(p => p.Order.StageNo == progressing.StageNo);
                    if (search != null)
                    {
                        // Scrolls so the center of the progressing stage's cell sits in the middle
                        // of the view. The clamp that follows keeps the position within the
                        // content.
                        pos = Mathf.Abs(search.Center.y) - areaHeight * 0.5f;
                    }
                }
                // Keeps the scroll inside the content; content shorter than the view stays at 0.
                pos = Mathf.Clamp(pos, 0, Mathf.Max(0, _Content.sizeDelta.y - areaHeight));
                _Content.SetLocalPositionY(pos);

                // 描画範囲に入ったらUi作成、出たら開放
                Vector3[] cs = new Vector3[4];
                var scrollRect = _Content.GetComponentInParent<ScrollRect>().GetComponent<RectTransform>();
                scrollRect.GetWorldCorners(cs);
                // cs[0] is the bottom-left world corner of the scroll view and cs[2] the top-right
                // one. They are read only once, here.
                var area = new Rect(cs[0].x, cs[0].y, cs[2].x - cs[0].x, cs[2].y - cs[0].y);

                Rect uiRect = new Rect();
                this.LateUpdateAsObservable().Subscribe(__ =>
                {
                    param.ForEach(d =>
                    {
                        go.transform.localPosition = d.LeftTop; var uiLT = go.transform.position;
                        go.transform.localPosition = d.RightBottom; var uiRB = go.transform.position;
                        uiRect.x = uiLT.x;
                        uiRect.y = uiRB.y;
                        uiRect.width = Mathf.Abs(uiRB.x - uiLT.x);
                        uiRect.height = Mathf.Abs(uiRB.y - uiLT.y);

                        // A cell overlapping the view takes the first inactive pooled item. If
                        // none is free, the cell stays unbound and is tried again on the next
                        // frame.
                        if (area.Overlaps(uiRect))
                        {
                            if (d.SelectItem == null)
                            {
                                var t = items.FirstOrDefault(i => !i.Active);
                                if (t != null)
                                {
                                    t.Active = true;
                                    d.SelectItem = t;
                                    t.ApplyUI(d);
                                }
                            }
                        }
                        else if (d.SelectItem != null)
                        {
                            // A cell that leaves the view returns its item to the pool by
                            // deactivating it.
                            d.SelectItem.Active = false;
                            d.SelectItem = null;
                        }
                    });
                });
            });
        }
    }
}
