namespace Canvas.Common.Model
{
    /// <summary>
    /// An id with its description, such as a sync error code and its text.
    /// </summary>
    public class GenericObject
    {
        public GenericObject(long id, object description)
        {
            ID = id;
            Description = description;
        }

        public long ID { get; set; }

        public object Description { get; set; }
    }
}
