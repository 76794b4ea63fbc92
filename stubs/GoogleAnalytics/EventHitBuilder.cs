// Stand-in for the Google Analytics v4 Unity plugin: an event hit.
public class EventHitBuilder : HitBuilder<EventHitBuilder>
{
    public EventHitBuilder SetEventCategory(string category) { return Set("category", category); }

    public EventHitBuilder SetEventAction(string action) { return Set("action", action); }

    public EventHitBuilder SetEventLabel(string label) { return Set("label", label); }

    public EventHitBuilder SetEventValue(long value) { return Set("value", value); }
}
