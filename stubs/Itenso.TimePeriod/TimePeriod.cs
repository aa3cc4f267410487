// Stand-in for Itenso.TimePeriod (not served by the registry): time ranges, a collection of them and
// the gaps between them. Defines no Day, Month, Year or similar type, as the project has its own.
namespace Itenso.TimePeriod;

public interface ITimePeriod
{
    DateTime Start { get; }
    DateTime End { get; }
}

public class TimeRange : ITimePeriod
{
    public TimeRange() { }

    public TimeRange(DateTime start, DateTime end)
    {
        Start = start;
        End = end;
    }

    public DateTime Start { get; set; }
    public DateTime End { get; set; }
    public TimeSpan Duration => End - Start;
}

public class TimeInterval : TimeRange
{
    public TimeInterval(DateTime start, DateTime end) : base(start, end) { }
}

// A list of periods; as a period it reaches from the earliest start to the latest end.
public class TimePeriodCollection : List<ITimePeriod>, ITimePeriod
{
    public TimePeriodCollection(IEnumerable<ITimePeriod> periods) : base(periods) { }

    public DateTime Start => Count == 0 ? DateTime.MinValue : this.Min(p => p.Start);
    public DateTime End => Count == 0 ? DateTime.MaxValue : this.Max(p => p.End);
}

public class TimeCalendar { }

public class TimeGapCalculator<T> where T : TimeRange, new()
{
    public TimeGapCalculator(TimeCalendar calendar) { }

    // The parts of the limits (the periods' own span without one) that no period covers, in time
    // order; overlapping and touching periods are merged first.
    public List<T> GetGaps(IEnumerable<ITimePeriod> periods, ITimePeriod limits = null)
    {
        var gaps = new List<T>();
        var sorted = periods.OrderBy(p => p.Start).ToList();
        if (sorted.Count == 0 && limits == null) return gaps;
        var start = limits?.Start ?? sorted[0].Start;
        var end = limits?.End ?? sorted.Max(p => p.End);
        foreach (var p in sorted)
        {
            var gapEnd = p.Start < end ? p.Start : end;
            if (gapEnd > start) gaps.Add(new T { Start = start, End = gapEnd });
            if (p.End > start) start = p.End;
        }
        if (end > start) gaps.Add(new T { Start = start, End = end });
        return gaps;
    }
}
