namespace Canvas.Common
{
    using System;

    /// <summary>
    /// The sheet picked in the table of contents: its section index and one-based sheet number.
    /// </summary>
    public class List : EventArgs
    {
        public List(int sectionIndex, int sheetNumber)
        {
            SectionIndex = sectionIndex;
            SheetNumber = sheetNumber;
        }

        public int SectionIndex { get; private set; }

        public int SheetNumber { get; private set; }
    }
}
