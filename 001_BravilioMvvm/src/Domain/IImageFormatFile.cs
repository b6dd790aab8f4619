namespace Bravilio.Mvvm.Domain
{
    /// <summary>
    /// An image file whose bytes are held in memory.
    /// </summary>
    public interface IImageFormatFile
    {
        byte[] BufferedContent { get; set; }
    }
}
