namespace TORLATIA.Net
{
    /// <summary>
    /// Frees what a stream stood on (its connection) when the stream is closed.
    /// </summary>
    public interface IDestroyer
    {
        void Destroy();
    }
}
