namespace SOLVONEX.SharedLibrary.Helper;

/// <summary>
/// Stores a date range
/// </summary>
public struct DateRange
{
    /// <summary>
    /// The time span between the start and and of the date range.
    /// If one of them is null, the range has no end or no start,
    /// so the time span is also null
    /// </summary>
    public TimeSpan? Diff
    {
        get
        {
            if (From == null || To == null) return null;
            return To - From;
        }
    }

    /// <summary>
    /// The start of the date range.
    /// Null if no start is set.
    /// </summary>
    public DateTime? From { get; private set; }

    /// <summary>
    /// The end of the date range.
    /// Null if no end ist set.
    /// </summary>
    public DateTime? To { get; private set; }

    /// <summary>
    /// Throws when from is later than to, so a range built here is never reversed; equal values
    /// give a zero-length range.
    /// </summary>
    public DateRange(DateTime from, DateTime to)
        : this()
    {
        if (from > to) throw (new ArgumentOutOfRangeException(nameof(from)));
        From = from;
        To = to;
    }

    /// <summary>
    /// Calculates the intersection of two date ranges.
    /// </summary>
    /// <param name="range1">The first range</param>
    /// <param name="range2">The second range</param>
    /// <returns>Null if there is no intersection.</returns>
    public static DateRange? Intersect(DateRange range1, DateRange range2)
    {
        // Built through the default constructor so both ends start as null before they are
        // assigned.
        DateRange result = new DateRange();

        // The later start wins. A null start means no start, so the other start is taken.
        result.From = range1.From == null || range1.From < range2.From ? range2.From : range1.From;
        // The earlier end wins. A null end means no end, so the other end is taken.
        result.To = range2.To == null || range1.To < range2.To ? range1.To : range2.To;

        // Comparing with a null end is false, so an open-ended result is never rejected here.
        if (result.From > result.To)
            return null;

        return result;
    }
}
