// Stand-in for UniRx (Reactive Extensions for Unity), the engine-free part: Unit, Pair, Subject,
// ReactiveProperty, ReactiveCollection, MessageBroker and the operators that src/ calls.
// Time-based operators and the Unity glue are in UniRx.Unity.cs.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.ExceptionServices;

namespace UniRx
{
    [Serializable]
    public struct Unit
    {
        public static readonly Unit Default = new Unit();

        public override string ToString() => "()";
    }

    public struct Pair<T>
    {
        public T Previous { get; }
        public T Current { get; }

        public Pair(T previous, T current)
        {
            Previous = previous;
            Current = current;
        }

        public override string ToString() => "(" + Previous + ", " + Current + ")";
    }

    public struct CollectionRemoveEvent<T>
    {
        public int Index { get; }
        public T Value { get; }

        public CollectionRemoveEvent(int index, T value)
        {
            Index = index;
            Value = value;
        }

        public override string ToString() => "Index:" + Index + " Value:" + Value;
    }

    internal sealed class ActionDisposable : IDisposable
    {
        private Action action;

        public ActionDisposable(Action action)
        {
            this.action = action;
        }

        public bool IsDisposed => action == null;

        public void Dispose()
        {
            var a = action;
            action = null;
            a?.Invoke();
        }

        public static IDisposable Empty => new ActionDisposable(() => { });

        public static IDisposable Of(params IDisposable[] all) =>
            new ActionDisposable(() => { foreach (var d in all) d?.Dispose(); });
    }

    internal sealed class Observer<T> : IObserver<T>
    {
        private readonly Action<T> next;
        private readonly Action<Exception> error;
        private readonly Action completed;

        public Observer(Action<T> next, Action<Exception> error, Action completed)
        {
            this.next = next;
            this.error = error;
            this.completed = completed;
        }

        public void OnNext(T value) => next(value);
        public void OnError(Exception e) => error(e);
        public void OnCompleted() => completed();
    }

    // Passes notifications on until the first OnError/OnCompleted or Dispose, and then
    // unsubscribes from upstream, so finished chains let go of their sources.
    internal sealed class Sink<T> : IObserver<T>, IDisposable
    {
        private IObserver<T> downstream;
        private IDisposable upstream;
        private bool stopped;

        public Sink(IObserver<T> downstream)
        {
            this.downstream = downstream;
        }

        public void SetUpstream(IDisposable d)
        {
            if (stopped) d?.Dispose();
            else upstream = d;
        }

        public void OnNext(T value)
        {
            if (!stopped) downstream.OnNext(value);
        }

        public void OnError(Exception e)
        {
            if (stopped) return;
            var d = downstream;
            Dispose();
            d.OnError(e);
        }

        public void OnCompleted()
        {
            if (stopped) return;
            var d = downstream;
            Dispose();
            d.OnCompleted();
        }

        public void Dispose()
        {
            stopped = true;
            var u = upstream;
            upstream = null;
            u?.Dispose();
        }
    }

    internal sealed class AnonymousObservable<T> : IObservable<T>
    {
        private readonly Func<IObserver<T>, IDisposable> subscribe;

        public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe)
        {
            this.subscribe = subscribe;
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            var sink = new Sink<T>(observer);
            sink.SetUpstream(subscribe(sink));
            return sink;
        }
    }

    public sealed class Subject<T> : IObserver<T>, IObservable<T>
    {
        private readonly List<IObserver<T>> observers = new List<IObserver<T>>();
        private bool stopped;
        private Exception error;

        public void OnNext(T value)
        {
            if (stopped) return;
            foreach (var o in observers.ToArray()) o.OnNext(value);
        }

        public void OnError(Exception e)
        {
            if (stopped) return;
            stopped = true;
            error = e;
            var all = observers.ToArray();
            observers.Clear();
            foreach (var o in all) o.OnError(e);
        }

        public void OnCompleted()
        {
            if (stopped) return;
            stopped = true;
            var all = observers.ToArray();
            observers.Clear();
            foreach (var o in all) o.OnCompleted();
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (stopped)
            {
                if (error != null) observer.OnError(error);
                else observer.OnCompleted();
                return ActionDisposable.Empty;
            }
            observers.Add(observer);
            return new ActionDisposable(() => observers.Remove(observer));
        }
    }

    [Serializable]
    public class ReactiveProperty<T> : IObservable<T>
    {
        [UnityEngine.SerializeField] private T value;
        [NonSerialized] private Subject<T> publisher;

        public ReactiveProperty()
        {
        }

        public ReactiveProperty(T initialValue)
        {
            value = initialValue;
        }

        public T Value
        {
            get => value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
                this.value = value;
                publisher?.OnNext(value);
            }
        }

        // The current value is sent at once, then every change.
        public IDisposable Subscribe(IObserver<T> observer)
        {
            observer.OnNext(value);
            if (publisher == null) publisher = new Subject<T>();
            return publisher.Subscribe(observer);
        }
    }

    [Serializable]
    public class IntReactiveProperty : ReactiveProperty<int>
    {
        public IntReactiveProperty() { }
        public IntReactiveProperty(int initialValue) : base(initialValue) { }
    }

    [Serializable]
    public class BoolReactiveProperty : ReactiveProperty<bool>
    {
        public BoolReactiveProperty() { }
        public BoolReactiveProperty(bool initialValue) : base(initialValue) { }
    }

    [Serializable]
    public class FloatReactiveProperty : ReactiveProperty<float>
    {
        public FloatReactiveProperty() { }
        public FloatReactiveProperty(float initialValue) : base(initialValue) { }
    }

    [Serializable]
    public class ReactiveCollection<T> : Collection<T>
    {
        [NonSerialized] private Subject<CollectionRemoveEvent<T>> remove;
        [NonSerialized] private Subject<int> countChanged;

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            countChanged?.OnNext(Count);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            remove?.OnNext(new CollectionRemoveEvent<T>(index, item));
            countChanged?.OnNext(Count);
        }

        protected override void ClearItems()
        {
            var before = Count;
            base.ClearItems();
            if (before > 0) countChanged?.OnNext(0);
        }

        public IObservable<CollectionRemoveEvent<T>> ObserveRemove() =>
            remove ?? (remove = new Subject<CollectionRemoveEvent<T>>());

        public IObservable<int> ObserveCountChanged(bool notifyCurrentCount = false)
        {
            if (countChanged == null) countChanged = new Subject<int>();
            return new AnonymousObservable<int>(o =>
            {
                if (notifyCurrentCount) o.OnNext(Count);
                return countChanged.Subscribe(o);
            });
        }
    }

    public interface IConnectableObservable<T> : IObservable<T>
    {
        IDisposable Connect();
    }

    internal sealed class ConnectableObservable<T> : IConnectableObservable<T>
    {
        private readonly IObservable<T> source;
        private readonly Subject<T> subject = new Subject<T>();
        private IDisposable connection;

        public ConnectableObservable(IObservable<T> source)
        {
            this.source = source;
        }

        public IDisposable Connect()
        {
            if (connection == null) connection = source.Subscribe(subject);
            return new ActionDisposable(() =>
            {
                connection?.Dispose();
                connection = null;
            });
        }

        public IDisposable Subscribe(IObserver<T> observer) => subject.Subscribe(observer);
    }

    // Messages are told apart by their static type T, as in UniRx.
    public class MessageBroker
    {
        /// <summary>
        /// In this stub every MessageBroker instance shares the one static table of subjects, so a
        /// new MessageBroker sends and receives the same messages as Default. In UniRx each
        /// instance keeps its own table.
        /// </summary>
        public static readonly MessageBroker Default = new MessageBroker();

        // Static and not readonly, so that Stubs.Engine.Reset empties it.
        private static Dictionary<Type, object> subjects = new Dictionary<Type, object>();

        public void Publish<T>(T message)
        {
            if (subjects.TryGetValue(typeof(T), out var s)) ((Subject<T>)s).OnNext(message);
        }

        public IObservable<T> Receive<T>()
        {
            if (!subjects.TryGetValue(typeof(T), out var s)) subjects[typeof(T)] = s = new Subject<T>();
            return (Subject<T>)s;
        }
    }

    public static partial class Observable
    {
        private static IObservable<R> Op<T, R>(IObservable<T> source, Func<IObserver<R>, IObserver<T>> wrap) =>
            new AnonymousObservable<R>(o => source.Subscribe(wrap(o)));

        private static void Throw(Exception e) => ExceptionDispatchInfo.Capture(e).Throw();

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            var sink = new Sink<T>(new Observer<T>(onNext, Throw, () => { }));
            sink.SetUpstream(source.Subscribe(sink));
            return sink;
        }

        public static IObservable<T> Return<T>(T value) =>
            new AnonymousObservable<T>(o =>
            {
                o.OnNext(value);
                o.OnCompleted();
                return ActionDisposable.Empty;
            });

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) =>
            Op<T, T>(source, o => new Observer<T>(x => { if (predicate(x)) o.OnNext(x); }, o.OnError, o.OnCompleted));

        public static IObservable<R> Select<T, R>(this IObservable<T> source, Func<T, R> selector) =>
            Op<T, R>(source, o => new Observer<T>(x => o.OnNext(selector(x)), o.OnError, o.OnCompleted));

        public static IObservable<T> First<T>(this IObservable<T> source) =>
            Op<T, T>(source, o => new Observer<T>(x => { o.OnNext(x); o.OnCompleted(); }, o.OnError,
                () => o.OnError(new InvalidOperationException("sequence is empty"))));

        public static IObservable<T> Take<T>(this IObservable<T> source, int count)
        {
            // In this stub a negative count completes at once, as zero does. UniRx throws
            // ArgumentOutOfRangeException for a negative count.
            if (count <= 0) return new AnonymousObservable<T>(o => { o.OnCompleted(); return ActionDisposable.Empty; });
            return new AnonymousObservable<T>(o =>
            {
                var left = count;
                return source.Subscribe(new Observer<T>(x =>
                {
                    o.OnNext(x);
                    if (--left == 0) o.OnCompleted();
                }, o.OnError, o.OnCompleted));
            });
        }

        /// <summary>
        /// In this stub a negative count lets every value through. UniRx throws
        /// ArgumentOutOfRangeException for a negative count.
        /// </summary>
        public static IObservable<T> Skip<T>(this IObservable<T> source, int count) =>
            new AnonymousObservable<T>(o =>
            {
                var left = count;
                return source.Subscribe(new Observer<T>(x => { if (left > 0) left--; else o.OnNext(x); }, o.OnError, o.OnCompleted));
            });

        public static IObservable<T> DoOnCompleted<T>(this IObservable<T> source, Action onCompleted) =>
            Op<T, T>(source, o => new Observer<T>(o.OnNext, o.OnError, () => { onCompleted(); o.OnCompleted(); }));

        public static IObservable<Pair<T>> Pairwise<T>(this IObservable<T> source) =>
            new AnonymousObservable<Pair<T>>(o =>
            {
                var has = false;
                var prev = default(T);
                return source.Subscribe(new Observer<T>(x =>
                {
                    if (has) o.OnNext(new Pair<T>(prev, x));
                    has = true;
                    prev = x;
                }, o.OnError, o.OnCompleted));
            });

        // Completes when other sends a value; other completing without a value changes nothing.
        public static IObservable<T> TakeUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other) =>
            new AnonymousObservable<T>(o =>
            {
                var stop = other.Subscribe(new Observer<TOther>(_ => o.OnCompleted(), o.OnError, () => { }));
                return ActionDisposable.Of(stop, source.Subscribe(o));
            });

        // Every value starts an inner stream; the result ends when the outer and all inner streams have.
        public static IObservable<R> SelectMany<T, R>(this IObservable<T> source, Func<T, IObservable<R>> selector) =>
            new AnonymousObservable<R>(o =>
            {
                var subscriptions = new List<IDisposable>();
                var active = 1;
                Action done = () => { if (--active == 0) o.OnCompleted(); };
                subscriptions.Add(source.Subscribe(new Observer<T>(x =>
                {
                    active++;
                    subscriptions.Add(selector(x).Subscribe(new Observer<R>(o.OnNext, o.OnError, done)));
                }, o.OnError, done)));
                return new ActionDisposable(() => { foreach (var d in subscriptions.ToArray()) d.Dispose(); });
            });

        public static IObservable<R> SelectMany<T, R>(this IObservable<T> source, IObservable<R> other) =>
            source.SelectMany(_ => other);

        public static IConnectableObservable<T> Publish<T>(this IObservable<T> source) =>
            new ConnectableObservable<T>(source);

        // Connects on the first subscriber and disconnects when the last one leaves.
        public static IObservable<T> RefCount<T>(this IConnectableObservable<T> source)
        {
            var count = 0;
            IDisposable connection = null;
            return new AnonymousObservable<T>(o =>
            {
                var subscription = source.Subscribe(o);
                if (++count == 1) connection = source.Connect();
                return new ActionDisposable(() =>
                {
                    subscription.Dispose();
                    if (--count == 0) connection.Dispose();
                });
            });
        }
    }
}

namespace UniRx.Examples
{
    // UniRx ships its samples in this namespace; two src files import it and use nothing from it.
    // A namespace exists only if it holds a type, hence this empty one.
    public static class SampleNamespace
    {
    }
}
