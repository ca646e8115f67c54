namespace Enterprise.Common.XmlSerialization
{
    /// <summary>
    /// Turns objects of one type into XML text and back.
    /// </summary>
    public interface IXmlSerializer
    {
        string Serialize(object value);

        object Deserialize(string xml);
    }
}
