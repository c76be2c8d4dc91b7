/// <summary>
/// Exposes whether this object has been triggered, for others to poll.
/// </summary>
public interface ITriggerTarget
{
    bool WasTriggered { get; }
}
