namespace Enterprise.Common.DatabaseAccess
{
    /// <summary>
    /// A named command parameter and its value; a null value is sent as DBNull.
    /// </summary>
    public class SqlParameterData
    {
        public SqlParameterData(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public object Value { get; private set; }
    }
}
