namespace PRIDERIO.Clipboard
{
    using PRIDERIO.Others;

    /// <summary>
    /// A comment string tied to a row index; the parameterless constructor leaves Comment null and
    /// Row 0.
    /// </summary>
    public class CommentInfo : IComment
    {
        /// <summary>
        /// Gets the string that serves as a comment label.
        /// </summary>
        public string Comment { get; private set; }

        /// <summary>
        /// Gets the row index of the comment. Typically a comment is 
        /// creared associated with a row.
        /// </summary>
        public int Row { get; private set; }

        public CommentInfo()
        {
        }

        public CommentInfo(string comment, int rowIndex)
        {
            Comment = comment;
            Row = rowIndex;
        }

        /// <summary>
        /// Copies the two values, so later changes to the source do not reach this copy.
        /// </summary>
        public CommentInfo(IComment comment)
        {
            Comment = comment.Comment;
            Row = comment.Row;
        }
    }
}
