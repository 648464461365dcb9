namespace Canvas.BusinessLayer.Model
{
    /// <summary>
    /// One column of a reference list: its name and its values, one per line.
    /// </summary>
    public class VMRefDataListsColumn
    {
        public VMRefDataListsColumn(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public string Data { get; set; }
    }
}
