// Stand-in for the Google Analytics v4 Unity plugin: a timing hit.
public class TimingHitBuilder : HitBuilder<TimingHitBuilder>
{
    public TimingHitBuilder SetTimingCategory(string category) { return Set("category", category); }

    public TimingHitBuilder SetTimingInterval(long interval) { return Set("interval", interval); }

    public TimingHitBuilder SetTimingName(string name) { return Set("name", name); }
}
