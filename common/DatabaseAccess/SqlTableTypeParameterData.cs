namespace Enterprise.Common.DatabaseAccess
{
    /// <summary>
    /// A table-valued parameter: its value is a DataTable of the named table type.
    /// </summary>
    public sealed class SqlTableTypeParameterData : SqlParameterData
    {
        public SqlTableTypeParameterData(string name, object value, string typeName)
            : base(name, value)
        {
            TypeName = typeName;
        }

        public string TypeName { get; private set; }
    }
}
