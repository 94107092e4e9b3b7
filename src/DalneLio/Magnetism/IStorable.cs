namespace DalneLio.Magnetism
{
    /// <summary>
    /// Data kept through Easy Save: where it is read from and where it is written to.
    /// </summary>
    public interface IStorable
    {
        string LoadPath { get; }
        string SavePath { get; }
    }
}
