// Stand-in for Prism.Events (Prism is not served by the registry): one PubSubEvent<T> per event
// type; Publish calls publisher-thread subscribers at once and posts UI-thread subscribers to the
// SynchronizationContext the aggregator was made on (PrismApplication makes it on the UI thread).
// Subscriptions are held until Unsubscribe, whether or not the subscriber asks to be kept alive.
namespace Prism.Events;

public enum ThreadOption
{
    PublisherThread,
    UIThread
}

public interface IEventAggregator
{
    TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
}

public class EventAggregator : IEventAggregator
{
    private readonly Dictionary<Type, EventBase> _events = new();
    private readonly SynchronizationContext _uiContext = SynchronizationContext.Current;

    public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
    {
        lock (_events)
        {
            if (!_events.TryGetValue(typeof(TEventType), out var e))
                _events[typeof(TEventType)] = e = new TEventType { SynchronizationContext = _uiContext };
            return (TEventType)e;
        }
    }
}

public abstract class EventBase
{
    public SynchronizationContext SynchronizationContext { get; set; }
}

public class PubSubEvent<TPayload> : EventBase
{
    private readonly List<(Action<TPayload> Action, ThreadOption Option)> _subscriptions = new();

    public void Subscribe(Action<TPayload> action) => Subscribe(action, ThreadOption.PublisherThread);

    public void Subscribe(Action<TPayload> action, ThreadOption threadOption) => Subscribe(action, threadOption, false);

    public void Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
    {
        lock (_subscriptions) _subscriptions.Add((action, threadOption));
    }

    public void Unsubscribe(Action<TPayload> subscriber)
    {
        lock (_subscriptions) _subscriptions.RemoveAll(s => s.Action == subscriber);
    }

    public void Publish(TPayload payload)
    {
        (Action<TPayload> Action, ThreadOption Option)[] subscriptions;
        lock (_subscriptions) subscriptions = _subscriptions.ToArray();
        foreach (var (action, option) in subscriptions)
        {
            if (option == ThreadOption.UIThread && SynchronizationContext != null)
                SynchronizationContext.Post(_ => action(payload), null);
            else
                action(payload);
        }
    }
}
