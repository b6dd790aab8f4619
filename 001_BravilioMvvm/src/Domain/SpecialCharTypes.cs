namespace Bravilio.Mvvm.Domain
{
    /// <summary>
    /// The kind of a special character (SpecialCharsInfo.SpCharType). No code names a member, and
    /// no file gives them, so it has none.
    /// </summary>
    public enum SpecialCharTypes
    {
    }
}
