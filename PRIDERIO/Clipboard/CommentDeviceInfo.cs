namespace PRIDERIO.Clipboard
{
    using PRIDERIO.Others;

    /// <summary>
    /// Represents a low level device comment.
    /// </summary>
    public class CommentDeviceInfo : IDeviceComment
    {
        /// <summary>
        /// Gets the name of the device comment that this instance represents.
        /// </summary>
        public string NameIO { get; private set; }

        /// <summary>
        /// Gets the comment associated with device's name.
        /// </summary>
        public string Comment { get; private set; }

        /// <summary>
        /// Gets the description of the device.
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// Values are stored as given; null strings are accepted.
        /// </summary>
        public CommentDeviceInfo(string nameIO,
            string comment, string description)
        {
            NameIO = nameIO;
            Comment = comment;
            Description = description;
        }

        public CommentDeviceInfo()
        {
        }


        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="CommentDeviceInfo"/> class.
        /// </summary>
        /// <param name="comment">Comment from which a new one
        /// is deep copied.</param>
        public CommentDeviceInfo(IDeviceComment comment)
        {
            // Strings are immutable, so copying the three references leaves this copy apart from
            // the source.
            NameIO = comment.NameIO;
            Comment = comment.Comment;
            Description = comment.Description;
        }
    }
}
