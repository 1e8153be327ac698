// Stand-in for UniRx (Reactive Extensions for Unity), the Unity part: timers on the engine clock
// (Stubs.Engine.OnFrame, Time.time), coroutines, AddTo, TakeUntilDestroy/Disable, the triggers
// (UniRx.Triggers), Button.OnClickAsObservable, AsyncOperation.AsObservable and
// UniRx.Toolkit.ObjectPool.
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UniRx
{
    // Runs per-frame work from Stubs.Engine.OnFrame. Work added during a frame first runs in the
    // next frame, so Timer(0) fires one frame later, as UniRx's main-thread scheduler does.
    internal static class FramePump
    {
        private sealed class Ticker : IDisposable
        {
            public Func<bool> Tick;
            public int Frame;
            public bool Dead;

            public void Dispose() => Dead = true;
        }

        // Not readonly, so that Stubs.Engine.Reset empties it.
        private static List<Ticker> tickers = new List<Ticker>();

        public static IDisposable Add(Func<bool> tick)
        {
            // Hooked again on every add, in case Stubs.Engine.Reset dropped the handler.
            Stubs.Engine.OnFrame -= Run;
            Stubs.Engine.OnFrame += Run;
            var t = new Ticker { Tick = tick, Frame = Time.frameCount };
            tickers.Add(t);
            return t;
        }

        // True once the engine clock has reached time (a small margin absorbs float sums of 1/30).
        public static bool Reached(float time) => Time.time >= time - 1e-4f;

        private static void Run()
        {
            var count = tickers.Count;
            for (var i = 0; i < count; i++)
            {
                var t = tickers[i];
                if (t.Dead || t.Frame == Time.frameCount) continue;
                try
                {
                    if (!t.Tick()) t.Dead = true;
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            tickers.RemoveAll(t => t.Dead);
        }
    }

    // Hidden object that runs UniRx's coroutines and relays OnApplicationPause.
    internal sealed class MainThreadDispatcher : MonoBehaviour
    {
        private static MainThreadDispatcher instance;

        [NonSerialized] public Subject<bool> Pause = new Subject<bool>();

        public static MainThreadDispatcher Instance
        {
            get
            {
                if (instance == null)
                {
                    var go = new GameObject("MainThreadDispatcher");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<MainThreadDispatcher>();
                }
                return instance;
            }
        }

        private void OnApplicationPause(bool pause) => Pause.OnNext(pause);
    }

    public static partial class Observable
    {
        public static IObservable<long> Timer(TimeSpan dueTime) =>
            new AnonymousObservable<long>(o =>
            {
                var due = Time.time + (float)dueTime.TotalSeconds;
                return FramePump.Add(() =>
                {
                    if (!FramePump.Reached(due)) return true;
                    o.OnNext(0);
                    o.OnCompleted();
                    return false;
                });
            });

        // At most one value a frame.
        public static IObservable<long> Interval(TimeSpan period) =>
            new AnonymousObservable<long>(o =>
            {
                var step = (float)period.TotalSeconds;
                var next = Time.time + step;
                long index = 0;
                return FramePump.Add(() =>
                {
                    if (!FramePump.Reached(next)) return true;
                    next += step;
                    if (FramePump.Reached(next)) next = Time.time + step;
                    o.OnNext(index++);
                    return true;
                });
            });

        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime) =>
            new AnonymousObservable<T>(o =>
            {
                var delay = (float)dueTime.TotalSeconds;
                var queue = new Queue<(float due, int frame, Action send)>();
                var pump = FramePump.Add(() =>
                {
                    while (queue.Count > 0 && queue.Peek().frame < Time.frameCount && FramePump.Reached(queue.Peek().due))
                        queue.Dequeue().send();
                    return true;
                });
                Action<Action> later = send => queue.Enqueue((Time.time + delay, Time.frameCount, send));
                var subscription = source.Subscribe(new Observer<T>(
                    x => later(() => o.OnNext(x)), o.OnError, () => later(o.OnCompleted)));
                return ActionDisposable.Of(pump, subscription);
            });

        // Lets a value through, then drops the values that follow within dueTime of engine time.
        public static IObservable<T> ThrottleFirst<T>(this IObservable<T> source, TimeSpan dueTime) =>
            new AnonymousObservable<T>(o =>
            {
                var open = float.MinValue;
                return source.Subscribe(new Observer<T>(x =>
                {
                    if (!FramePump.Reached(open)) return;
                    open = Time.time + (float)dueTime.TotalSeconds;
                    o.OnNext(x);
                }, o.OnError, o.OnCompleted));
            });

        public static IObservable<bool> EveryApplicationPause() => MainThreadDispatcher.Instance.Pause;

        // Sends Unit when the coroutine ends, then completes.
        public static IObservable<Unit> FromCoroutine(Func<IEnumerator> coroutine) =>
            FromCoroutine<Unit>(o => ThenNotify(coroutine(), o));

        // The coroutine runs on a hidden object (so scene changes do not stop it) and is given the
        // observer; disposing the subscription stops it at its next step.
        public static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, IEnumerator> coroutine) =>
            new AnonymousObservable<T>(o =>
            {
                var cancel = new ActionDisposable(() => { });
                MainThreadDispatcher.Instance.StartCoroutine(Steps(coroutine(o), cancel));
                return cancel;
            });

        private static IEnumerator ThenNotify(IEnumerator e, IObserver<Unit> o)
        {
            while (e.MoveNext()) yield return e.Current;
            o.OnNext(Unit.Default);
            o.OnCompleted();
        }

        private static IEnumerator Steps(IEnumerator e, ActionDisposable cancel)
        {
            while (!cancel.IsDisposed && e.MoveNext()) yield return e.Current;
        }

        public static IObservable<AsyncOperation> AsObservable(this AsyncOperation asyncOperation) =>
            FromCoroutine<AsyncOperation>(o => WaitDone(asyncOperation, o));

        private static IEnumerator WaitDone(AsyncOperation operation, IObserver<AsyncOperation> o)
        {
            while (!operation.isDone) yield return null;
            o.OnNext(operation);
            o.OnCompleted();
        }

        public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, Component target) =>
            source.TakeUntil(target.OnDestroyAsObservable());

        public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, GameObject target) =>
            source.TakeUntil(target.OnDestroyAsObservable());

        public static IObservable<T> TakeUntilDisable<T>(this IObservable<T> source, Component target) =>
            source.TakeUntil(target.OnDisableAsObservable());

        public static IObservable<T> TakeUntilDisable<T>(this IObservable<T> source, GameObject target) =>
            source.TakeUntil(target.OnDisableAsObservable());
    }

    public static class DisposableExtensions
    {
        // Disposes when the object is destroyed (at once if it already is).
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (gameObject == null)
            {
                disposable.Dispose();
                return disposable;
            }
            gameObject.OnDestroyAsObservable().Subscribe(_ => disposable.Dispose());
            return disposable;
        }

        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable =>
            disposable.AddTo(component == null ? null : component.gameObject);
    }

    public static class UnityUIComponentExtensions
    {
        public static IObservable<Unit> OnClickAsObservable(this Button button) =>
            new AnonymousObservable<Unit>(o =>
            {
                UnityEngine.Events.UnityAction handler = () => o.OnNext(Unit.Default);
                button.onClick.AddListener(handler);
                return new ActionDisposable(() => button.onClick.RemoveListener(handler));
            });
    }
}

namespace UniRx.Triggers
{
    internal sealed class ObservableEnableTrigger : MonoBehaviour
    {
        [NonSerialized] private Subject<Unit> onEnable;
        [NonSerialized] private Subject<Unit> onDisable;

        private void OnEnable() => onEnable?.OnNext(Unit.Default);
        private void OnDisable() => onDisable?.OnNext(Unit.Default);

        private void OnDestroy()
        {
            onEnable?.OnCompleted();
            onDisable?.OnCompleted();
        }

        public IObservable<Unit> OnEnableAsObservable() => onEnable ?? (onEnable = new Subject<Unit>());
        public IObservable<Unit> OnDisableAsObservable() => onDisable ?? (onDisable = new Subject<Unit>());
    }

    internal sealed class ObservableUpdateTrigger : MonoBehaviour
    {
        [NonSerialized] private Subject<Unit> update;

        private void Update() => update?.OnNext(Unit.Default);
        private void OnDestroy() => update?.OnCompleted();

        public IObservable<Unit> UpdateAsObservable() => update ?? (update = new Subject<Unit>());
    }

    internal sealed class ObservableDestroyTrigger : MonoBehaviour
    {
        [NonSerialized] private Subject<Unit> onDestroy;
        [NonSerialized] private bool raised;

        private void OnDestroy() => Raise();

        private void Raise()
        {
            if (raised) return;
            raised = true;
            onDestroy?.OnNext(Unit.Default);
            onDestroy?.OnCompleted();
        }

        public IObservable<Unit> OnDestroyAsObservable()
        {
            if (raised || this == null) return Observable.Return(Unit.Default);
            if (onDestroy == null)
            {
                onDestroy = new Subject<Unit>();
                // Unity sends no OnDestroy to a component that never woke (its object was never
                // active, or is a prefab asset), so such objects are watched each frame instead.
                if (!Stubs.Engine.IsAwake(this))
                    FramePump.Add(() =>
                    {
                        if (this == null) Raise();
                        return !raised;
                    });
            }
            return onDestroy;
        }
    }

    public class ObservableEventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler,
        IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [NonSerialized] private Subject<PointerEventData> enter, exit, down, up, click, beginDrag, drag, endDrag;

        private static IObservable<PointerEventData> Get(ref Subject<PointerEventData> s) =>
            s ?? (s = new Subject<PointerEventData>());

        void IPointerEnterHandler.OnPointerEnter(PointerEventData e) => enter?.OnNext(e);
        void IPointerExitHandler.OnPointerExit(PointerEventData e) => exit?.OnNext(e);
        void IPointerDownHandler.OnPointerDown(PointerEventData e) => down?.OnNext(e);
        void IPointerUpHandler.OnPointerUp(PointerEventData e) => up?.OnNext(e);
        void IPointerClickHandler.OnPointerClick(PointerEventData e) => click?.OnNext(e);
        void IBeginDragHandler.OnBeginDrag(PointerEventData e) => beginDrag?.OnNext(e);
        void IDragHandler.OnDrag(PointerEventData e) => drag?.OnNext(e);
        void IEndDragHandler.OnEndDrag(PointerEventData e) => endDrag?.OnNext(e);

        public IObservable<PointerEventData> OnPointerEnterAsObservable() => Get(ref enter);
        public IObservable<PointerEventData> OnPointerExitAsObservable() => Get(ref exit);
        public IObservable<PointerEventData> OnPointerDownAsObservable() => Get(ref down);
        public IObservable<PointerEventData> OnPointerUpAsObservable() => Get(ref up);
        public IObservable<PointerEventData> OnPointerClickAsObservable() => Get(ref click);
        public IObservable<PointerEventData> OnBeginDragAsObservable() => Get(ref beginDrag);
        public IObservable<PointerEventData> OnDragAsObservable() => Get(ref drag);
        public IObservable<PointerEventData> OnEndDragAsObservable() => Get(ref endDrag);

        private void OnDestroy()
        {
            foreach (var s in new[] { enter, exit, down, up, click, beginDrag, drag, endDrag }) s?.OnCompleted();
        }
    }

    public static class ObservableTriggerExtensions
    {
        private static T Trigger<T>(GameObject gameObject) where T : Component
        {
            var trigger = gameObject.GetComponent<T>();
            return trigger != null ? trigger : gameObject.AddComponent<T>();
        }

        // What UniRx gives for a missing object: a stream that completes at once.
        private static IObservable<Unit> Empty() =>
            new AnonymousObservable<Unit>(o => { o.OnCompleted(); return ActionDisposable.Empty; });

        public static IObservable<Unit> OnEnableAsObservable(this GameObject gameObject) =>
            gameObject == null ? Empty() : Trigger<ObservableEnableTrigger>(gameObject).OnEnableAsObservable();

        public static IObservable<Unit> OnEnableAsObservable(this Component component) =>
            (component == null ? null : component.gameObject).OnEnableAsObservable();

        public static IObservable<Unit> OnDisableAsObservable(this GameObject gameObject) =>
            gameObject == null ? Empty() : Trigger<ObservableEnableTrigger>(gameObject).OnDisableAsObservable();

        public static IObservable<Unit> OnDisableAsObservable(this Component component) =>
            (component == null ? null : component.gameObject).OnDisableAsObservable();

        // Sends one Unit when the object is destroyed, then completes (at once if it already is).
        public static IObservable<Unit> OnDestroyAsObservable(this GameObject gameObject) =>
            gameObject == null ? Observable.Return(Unit.Default) : Trigger<ObservableDestroyTrigger>(gameObject).OnDestroyAsObservable();

        public static IObservable<Unit> OnDestroyAsObservable(this Component component) =>
            (component == null ? null : component.gameObject).OnDestroyAsObservable();

        public static IObservable<Unit> UpdateAsObservable(this Component component) =>
            component == null ? Empty() : Trigger<ObservableUpdateTrigger>(component.gameObject).UpdateAsObservable();

        /// <summary>
        /// This helper, and the pointer and drag extensions below that use it, has no null check: a
        /// null or destroyed component fails when its gameObject is read. UniRx's extensions for
        /// UIBehaviour instead return an empty stream for a missing component or object.
        /// </summary>
        private static ObservableEventTrigger Events(UIBehaviour component) => Trigger<ObservableEventTrigger>(component.gameObject);

        public static IObservable<PointerEventData> OnPointerEnterAsObservable(this UIBehaviour component) => Events(component).OnPointerEnterAsObservable();
        public static IObservable<PointerEventData> OnPointerExitAsObservable(this UIBehaviour component) => Events(component).OnPointerExitAsObservable();
        public static IObservable<PointerEventData> OnPointerDownAsObservable(this UIBehaviour component) => Events(component).OnPointerDownAsObservable();
        public static IObservable<PointerEventData> OnPointerUpAsObservable(this UIBehaviour component) => Events(component).OnPointerUpAsObservable();
        public static IObservable<PointerEventData> OnPointerClickAsObservable(this UIBehaviour component) => Events(component).OnPointerClickAsObservable();
        public static IObservable<PointerEventData> OnBeginDragAsObservable(this UIBehaviour component) => Events(component).OnBeginDragAsObservable();
        public static IObservable<PointerEventData> OnDragAsObservable(this UIBehaviour component) => Events(component).OnDragAsObservable();
        public static IObservable<PointerEventData> OnEndDragAsObservable(this UIBehaviour component) => Events(component).OnEndDragAsObservable();
    }
}

namespace UniRx.Toolkit
{
    // A pool of components: Rent shows a pooled (or new) instance, Return hides and keeps it,
    // Dispose destroys the kept ones.
    public abstract class ObjectPool<T> : IDisposable where T : Component
    {
        private Queue<T> queue;
        private bool disposed;

        protected abstract T CreateInstance();

        protected virtual void OnBeforeRent(T instance) => instance.gameObject.SetActive(true);

        protected virtual void OnBeforeReturn(T instance) => instance.gameObject.SetActive(false);

        protected virtual void OnClear(T instance)
        {
            if (instance != null && instance.gameObject != null) UnityEngine.Object.Destroy(instance.gameObject);
        }

        public T Rent()
        {
            if (disposed) throw new ObjectDisposedException("ObjectPool was already disposed.");
            if (queue == null) queue = new Queue<T>();
            var instance = queue.Count > 0 ? queue.Dequeue() : CreateInstance();
            OnBeforeRent(instance);
            return instance;
        }

        public void Return(T instance)
        {
            if (disposed) throw new ObjectDisposedException("ObjectPool was already disposed.");
            if (instance == null) throw new ArgumentNullException(nameof(instance));
            if (queue == null) queue = new Queue<T>();
            OnBeforeReturn(instance);
            queue.Enqueue(instance);
        }

        public void Clear()
        {
            if (queue == null) return;
            while (queue.Count != 0) OnClear(queue.Dequeue());
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            Clear();
        }
    }
}
