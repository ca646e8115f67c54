namespace Enterprise.Common.Logging
{
    /// <summary>
    /// Log of one component, which writes its event codes and free text.
    /// </summary>
    public interface IComponentLogger<TEvent>
    {
        void Write(TEvent componentEvent);

        void WriteInformation(string message);
    }
}
