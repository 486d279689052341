namespace PDFConverter.Helper
{
    /// <summary>
    /// How often FrequencyController.CanTrigger lets a key fire again after MarkTriggered.
    /// </summary>
    public enum TriggerMode
    {
        /// <summary>Once, until Reset.</summary>
        OnceEver,
        /// <summary>Once per calendar day.</summary>
        Daily,
        /// <summary>Again once the given interval has passed.</summary>
        Interval,
    }
}
