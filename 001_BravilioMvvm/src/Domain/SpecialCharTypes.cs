namespace Bravilio.Mvvm.Domain
{
    /// <summary>
    /// The kind of a special character (SpecialCharsInfo.SpCharType). No code names a member, so it
    /// has none.
    /// </summary>
    public enum SpecialCharTypes
    {
    }
}
