namespace Canvas.Common.Model
{
    /// <summary>
    /// An attribute of a request parameter.
    /// </summary>
    public class SyncRequestAttribute
    {
        public SyncRequestAttribute(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public string Value { get; set; }
    }
}
