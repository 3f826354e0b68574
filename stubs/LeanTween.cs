// Stand-in for the LeanTween library: the tweens this game calls, advanced once per frame by the engine's clock. Not LeanTween itself.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class LeanTween
{
    private static readonly List<LTDescr> _Tweens = new List<LTDescr>();

    public static LTDescr value(float from, float to, float time) => Add(new LTDescr(null, false, from, to, time));
    public static LTDescr value(GameObject gameObject, float from, float to, float time) => Add(new LTDescr(gameObject, true, from, to, time));

    // Every SpriteRenderer on the object and its children, each from its own alpha when the tween starts.
    public static LTDescr alpha(GameObject gameObject, float to, float time)
    {
        var tween = new LTDescr(gameObject, true, to, to, time);
        SpriteRenderer[] renderers = null;
        float[] starts = null;
        tween.Begin = () =>
        {
            // This stub changes only SpriteRenderer colours; LeanTween itself also fades the
            // material colour of other renderers.
            renderers = gameObject.GetComponentsInChildren<SpriteRenderer>(true);
            starts = Array.ConvertAll(renderers, x => x.color.a);
            tween.From = starts.Length > 0 ? starts[0] : to;
        };
        tween.Apply = p =>
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                if (renderers[i] != null)
                {
                    var c = renderers[i].color;
                    c.a = starts[i] + (to - starts[i]) * p;
                    renderers[i].color = c;
                }
            }
        };
        return Add(tween);
    }

    public static LTDescr alpha(RectTransform rectTransform, float to, float time)
    {
        var graphic = rectTransform == null ? null : rectTransform.GetComponent<Graphic>();
        var tween = new LTDescr(graphic != null ? graphic : rectTransform, true, to, to, time);
        tween.Begin = () => tween.From = graphic != null ? graphic.color.a : to;
        tween.Apply = p =>
        {
            if (graphic != null)
            {
                var c = graphic.color;
                c.a = tween.Lerp(p);
                graphic.color = c;
            }
        };
        return Add(tween);
    }

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
    {
        var tween = new LTDescr(canvasGroup, true, to, to, time);
        tween.Begin = () => tween.From = canvasGroup.alpha;
        tween.Apply = p => canvasGroup.alpha = tween.Lerp(p);
        return Add(tween);
    }

    // localScale from its value when the tween starts; onUpdate gets the eased progress.
    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        var tween = new LTDescr(gameObject, true, 0f, 1f, time);
        var start = Vector3.zero;
        tween.Begin = () => start = gameObject.transform.localScale;
        tween.Apply = p => gameObject.transform.localScale = start + (to - start) * p;
        return Add(tween);
    }

    public static void cancel(GameObject gameObject)
    {
        if (!(gameObject is null))
        {
            Remove(x => ReferenceEquals(x.Owner, gameObject));
        }
    }

    public static void cancel(int uniqueId) => Remove(x => x.uniqueId == uniqueId);

    // Tweens made during a Tick start on the next one.
    internal static void Tick()
    {
        foreach (var tween in _Tweens.ToArray())
        {
            if (!tween.Done)
            {
                try
                {
                    tween.Step(Time.deltaTime);
                }
                catch (Exception e)
                {
                    tween.Done = true;
                    Host.Errors.Add(e);
                    Console.Error.WriteLine($"LeanTween: {e}");
                }
            }
        }
        _Tweens.RemoveAll(x => x.Done);
    }

    internal static void Reset() => _Tweens.Clear();

    private static LTDescr Add(LTDescr tween)
    {
        _Tweens.Add(tween);
        return tween;
    }

    private static void Remove(Predicate<LTDescr> match)
    {
        _Tweens.ForEach(x => x.Done |= match(x));
        _Tweens.RemoveAll(x => x.Done);
    }
}

public class LTDescr
{
    private const float Epsilon = 1e-5f;
    private static int _LastId;

    private readonly UnityEngine.Object _Target;
    private readonly bool _Bound;
    private readonly float _Duration;
    private float _Delay, _Elapsed;
    private bool _Started, _EaseOutQuart;
    private Action<float> _OnUpdate;
    private Action _OnComplete, _OnStart;

    internal readonly GameObject Owner;
    internal float From, To;
    internal bool Done;
    internal Action Begin;
    internal Action<float> Apply;

    // target: the object whose destruction stops the tween (bound tweens only).
    internal LTDescr(UnityEngine.Object target, bool bound, float from, float to, float time)
    {
        _Target = target;
        _Bound = bound;
        Owner = target as GameObject ?? (target is Component c ? c.gameObject : null);
        From = from;
        To = to;
        _Duration = time;
    }

    public int uniqueId { get; } = ++_LastId;

    public LTDescr setOnUpdate(Action<float> onUpdate) => Set(() => _OnUpdate = onUpdate);
    public LTDescr setOnComplete(Action onComplete) => Set(() => _OnComplete = onComplete);
    public LTDescr setOnStart(Action onStart) => Set(() => _OnStart = onStart);
    public LTDescr setDelay(float delay) => Set(() => _Delay = delay);
    public LTDescr setEaseOutQuart() => Set(() => _EaseOutQuart = true);

    private LTDescr Set(Action set)
    {
        set();
        return this;
    }

    internal float Lerp(float p) => From + (To - From) * p;

    internal void Step(float deltaTime)
    {
        if (_Bound && _Target == null)
        {
            Done = true;
            return;
        }
        if (_Delay > 0f)
        {
            _Delay -= deltaTime;
            if (_Delay > Epsilon)
            {
                return;
            }
            deltaTime = Math.Max(0f, -_Delay);
            _Delay = 0f;
        }
        if (!_Started)
        {
            _Started = true;
            Begin?.Invoke();
            _OnStart?.Invoke();
            if (Done)
            {
                return;
            }
        }
        _Elapsed += deltaTime;
        var p = _Elapsed >= _Duration - Epsilon ? 1f : _Elapsed / _Duration;
        var eased = _EaseOutQuart ? 1f - (1f - p) * (1f - p) * (1f - p) * (1f - p) : p;
        Apply?.Invoke(eased);
        _OnUpdate?.Invoke(Lerp(eased));
        if (p >= 1f && !Done)
        {
            Done = true;
            _OnComplete?.Invoke();
        }
    }
}
