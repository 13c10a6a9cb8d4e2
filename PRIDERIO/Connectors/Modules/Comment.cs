namespace PRIDERIO.Connectors.Modules
{
    /// <summary>
    /// 説明付きコメント
    /// </summary>
    public class Comment
    {
        /// <summary>
        /// 説明なしのコメント
        /// </summary>
        public string ShortComment { get; set; }

        /// <summary>
        /// 説明文
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Commentのコンストラクタ
        /// </summary>
        public Comment()
        {
            // Starts blank, so IsNullOrWhite returns true for a new Comment.
            ShortComment = string.Empty;
            Description = string.Empty;
        }

        /// <summary>
        /// Commentのコンストラクタ
        /// </summary>
        /// <param name="shortComment">説明無しのコメント</param>
        /// <param name="description">説明</param>
        public Comment(string shortComment, string description)
        {
            // Null values are kept as given; IsNullOrWhite still treats them as blank.
            ShortComment = shortComment;
            Description = description;
        }

        /// <summary>
        /// コメントと説明の両方が空白文字列or空文字列かどうか
        /// </summary>
        public bool IsNullOrWhite()
        {
            // True only when both parts are null, empty or whitespace, so a Comment with just a
            // description is not blank.
            return string.IsNullOrWhiteSpace(this.ShortComment) && string.IsNullOrWhiteSpace(this.Description);
        }
    }
}
