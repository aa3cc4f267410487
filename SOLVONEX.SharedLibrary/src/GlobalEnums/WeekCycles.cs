namespace SOLVONEX.SharedLibrary.GlobalEnums;

/// <summary>
/// Beschreibt die Konstanten für
/// die unterschiedlichen Wochenzyklen
/// </summary>
public enum WeekCycles
{
    /// <summary>
    /// Beschreibt, dass die Woche am Ende
    /// eines Monats und vorhandenen Differenztage mit der
    /// 1. Kalenderwoche aufgefüllt wird und der daraffolgende
    /// Monat beginnt mit der 3. Kalenderwoche.
    /// </summary>
    TwoWeeks = 1,

    /// <summary>
    /// Beschreibt, dass die Woche am Ende
    /// eines Monats und vorhandenen Differenztage gekürzt wird
    /// und der daraffolgende Monat beginnt mit der 2. Kalenderwoche.
    /// </summary>
    OnceInMonth = 2
}
