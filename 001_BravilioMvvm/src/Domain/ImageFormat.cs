namespace Bravilio.Mvvm.Domain
{
    /// <summary>
    /// Image formats of a reader image; the names are parsed from and written to strings.
    /// </summary>
    public enum ImageFormat
    {
        Unknown,
        Raw,
        Pgm,
        Jpg,
        Bmp,
        Gif,
        Base64
    }
}
