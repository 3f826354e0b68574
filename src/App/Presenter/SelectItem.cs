/*
 * Drives one stage-select button. Start wires the click to a stage scene change, builds a closure
 * that restyles the item from the saved stage record, and then hides the item. ApplyUI moves the
 * item and runs that closure. The click handler and the closure share the captured param, so
 * clicks do nothing until ApplyUI has supplied one.
 */
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App.Manager;
using UnityGame.Core;

namespace UnityGame.App.Presenter
{
    public class SelectItem : MonoBehaviour
    {
        [SerializeField]
        Sprite _SpriteUnlock = null;
        [SerializeField]
        Sprite _SpriteClear = null;
        [SerializeField]
        Sprite _SpriteLock = null;
        [SerializeField]
        Color _TextColorClear = Color.white;
        [SerializeField]
        System.Collections.Generic.List<Image> _Stars = null;

        /// <summary>
        /// Assigned only in Start; until then ApplyUI just moves the item.
        /// </summary>
        UnityEngine.Events.UnityAction<SelectItemParam> _ApplyUI;

        /// <summary>
        /// ON/OFF
        /// </summary>
        public bool Active
        {
            get { return gameObject.activeSelf; }
            set { gameObject.SetActive(value); }
        }

        void Start()
        {
            var btn = GetComponentInChildren<Button>(true);
            var image = GetComponentInChildren<Image>(true);
            var text = GetComponentInChildren<Text>(true);

            //  클릭 처리
            SelectItemParam param = null;
            // The Where filter drops clicks that arrive before any parameter has been applied.
            btn.OnClickAsObservable().Where(_ => param != null).Subscribe(_ =>
            {
                 //  스테이지로 전환
                SceneManager.Instance.Change(param.Order.StageName ?? "", true, null);
                SoundManager.Instance?.PlaySe(SoundManager.Se.Decide);
            });

            //  UI반영
            _ApplyUI = (SelectItemParam p) =>
            {
                param = p;

                // With no saved record for this stage number, the stage is neither cleared nor
                // released, so it shows as locked.
                var save = SaveManager.Instance.Game.Stages.FirstOrDefault(x => x.StageNo == param.Order.StageNo);
                var isClear = (save != null) && save.IsClear;
                var isRelease = (save != null) && save.IsRelease;

                // Resets the button and text on every apply, because the locked branch disables
                // them and the item can be reapplied.
                btn.enabled = true;
                text.enabled = true;
                text.color = Color.white;
                // Cleared is checked before released, so it wins when both are set.
                if (isClear)
                {
                    //  클리어
                    image.sprite = _SpriteClear;
                    // Shows the zero-based index as a two-digit number from one, e.g. index 4
                    // gives "05".
                    text.text = $"{(param.StageIndex + 1):00}";

                    //  획득한 수만큼 Star 표시
                    _Stars.ForEach(x => x.enabled = (_Stars.IndexOf(x) < save.Star));
                }
                else if (isRelease)
                {
                    //  해제
                    image.sprite = _SpriteUnlock;
                    text.text = $"{(param.StageIndex + 1):00}";
                    text.color = _TextColorClear;
                }
                else
                {
                    //  잠김
                    image.sprite = _SpriteLock;
                    btn.enabled = false;
                    text.enabled = false;
                }

                //  Star의 부모를 클리어 여부에 따라 Active/Inactive로 바꾼다
                _Stars.ForEach(x => x.transform.parent.gameObject.SetActive(isClear));
            };
            // Starts hidden; setting Active to true shows it.
            Active = false;
        }

        #region 공개 메서드

        /// <summary>
        /// UI반영한다 
        /// </summary>
        /// <param name="param">매개변수</param>
        public void ApplyUI(SelectItemParam param)
        {
            // --- 위치 설정
            transform.localPosition = param.Center;

            _ApplyUI?.Invoke(param);
        }

        #endregion 공개 메서드
    }
}
