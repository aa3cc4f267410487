namespace SOLVONEX.UI.Views.Common
{
    /// <summary>
    /// The values of ValidationState.State the master-data items set (1 valid, 2 invalid).
    /// </summary>
    public static class ValidationResult
    {
        public const int OK = 1;
        public const int Error = 2;
    }
}
