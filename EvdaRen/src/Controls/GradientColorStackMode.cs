namespace EvdaRen.Controls
{
    /// <summary>
    /// The direction in which GradientGrid stacks its colours.
    /// </summary>
    public enum GradientColorStackMode
    {
        ToRight,
        ToLeft,
        ToTop,
        ToBottom
    }
}
