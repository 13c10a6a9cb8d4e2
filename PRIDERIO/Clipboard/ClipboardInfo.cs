namespace PRIDERIO.Clipboard
{
    using PRIDERIO.DeviceMap;
    using PRIDERIO.Others;
    using PRIDERIO.Utilities;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// This class represents the contents of the copied rectangle from
    /// the cell map. The top left corner of the ladder devices is always at
    /// the top left corner in the new cell map. For the normal cells, the index
    /// of the outer list represents the row number; the index of the inner list 
    /// represents the column number. The height of outer list is the number of
    /// rows and the width of the inner list is the number of columns, i.e. the
    /// copied rectangle is the border lines including.\n
    ///
    /// To copy the link devices, the columns must be increased one because
    /// the previous column is required to know if the first vertical link 
    /// device exists. Ex.
    /// -|-  -  -  
    ///  -  -  -|
    ///  
    /// Thus the coordinates of link devices and normal cell devices are
    /// different. The link list is aligned with the cell list which are
    /// stored in the ClipboardInfo, if there is a normal device you can
    /// get a link device at the same coordinate in the link list.
    /// </summary>
    public class ClipboardInfo
    {
        /// <summary>
        /// Gets the cell map position of the top left corner of the 
        /// ladder device area.
        /// </summary>
        public CellMapPosition TopLeft
        {
            // Null when nothing has been copied or the first row is empty; otherwise a copy of the
            // first cell's position, so changing it leaves the cells alone.
            get
            {
                if (cells.IsNullOrEmpty())
                {
                    return null;
                }
                if (cells.First().IsNullOrEmpty() == false)
                {
                    return new CellMapPosition(
                        cells.First().First().Position);
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the live list, not a copy, so callers that change it change this clipboard.
        /// </summary>
        public List<List<DeviceInfo>> Cells
        {
            get { return cells; }
        }

        /// <summary>
        /// Link rows run parallel to Cells: row i of Links goes with row i of Cells, but its
        /// columns start one to the left.
        /// </summary>
        public List<List<DeviceInfo>> Links
        {
            get { return links; }
        }

        private List<List<DeviceInfo>> cells = new List<List<DeviceInfo>>();
        private List<List<DeviceInfo>> links = new List<List<DeviceInfo>>();
        private List<CommentInfo> _comment_infos = new List<CommentInfo>();
        private List<CommentDeviceInfo> _comment_device_infos = 
            new List<CommentDeviceInfo>();

        public void Clear()
        {
            cells.Clear();
            links.Clear();
            _comment_infos.Clear();
            _comment_device_infos.Clear();
        }

        /// <summary>
        /// The cell row and link row are added together, keeping Cells and Links the same length.
        /// </summary>
        public void Add(List<DeviceInfo> cellList, List<DeviceInfo> linkList)
        {
            insert_cells_links(cellList, linkList);
        }

        /// <summary>
        /// commentRowIndex is stored exactly as given; it is not checked against NumberOfRows.
        /// </summary>
        public void Add(string comment, int commentRowIndex)
        {
            CommentInfo commentInfo =
                new CommentInfo(comment, commentRowIndex);
            _comment_infos.Add(commentInfo);
        }

        private void insert_cells_links(
            List<DeviceInfo> cellList, List<DeviceInfo> linkList)
        {
            cells.Add(cellList);
            links.Add(linkList);
        }

        /// <summary>
        /// Records an operand's comment and description by name so they can be applied together
        /// with the copied devices.
        /// </summary>
        public void Add(
            string nameIO, string comment, string description)
        {
            CommentDeviceInfo commentInfo =
                new CommentDeviceInfo(nameIO, comment, description);
            _comment_device_infos.Add(commentInfo);
        }

        /// <summary>
        /// Gets number of comments that needs to be copied
        /// </summary>
        public int NumberOfComments
        {
            get { return _comment_infos.Count; }
        }

        /// <summary>
        /// Gets number of device comments that needs to be copied.
        /// </summary>
        public int NumberOfDeviceComments
        {
            get { return _comment_device_infos.Count; }
        }

        /// <summary>
        /// Returns a comment info given an index.
        /// </summary>
        /// <param name="index">index of comment</param>
        public IComment GetCommentInfo(int index)
        {
            return _comment_infos[index];
        }

        public IDeviceComment GetDeviceCommentInfo(int index)
        {
            return _comment_device_infos[index];
        }

        /// <summary>
        /// Measured on the first row only: from the first cell's column to the last column taken by
        /// its last device. E.g. first cell at column 2 and a last device at column 7 with width 3
        /// (last column 9) gives 9 - 2 + 1 = 8.
        /// </summary>
        public int NumberOfColumns
        {
            get
            {
                if (cells.IsNullOrEmpty())
                {
                    return 0;
                }
                if (cells[0].IsNullOrEmpty())
                {
                    return 0;
                }
                return cells.First().Last().GetLastColumn() -
                    cells.First().First().Position.Column + 1;
            }
        }

        public int NumberOfRows
        {
            get
            {
                if (cells.IsNullOrEmpty() == false)
                {
                    return cells.Count;
                }
                return 0;
            }
        }

        /// <summary>
        /// This method determines if a ClipboardInfo has an output.
        /// </summary>
        /// <returns>True if a row of the ClipboardInfo ends with an output.</returns>
        public bool HaveOutput()
        {
            // Only the last device of each row is checked; an output anywhere else in a row does
            // not count.
            foreach (List<DeviceInfo> row in Cells)
            {
                if (row.IsNullOrEmpty()) continue;
                if (row.Last().IsOutput) return true;
            }
            return false;
        }

        /// <summary>
        /// Device comments are not checked, so a clipboard holding only device comments still
        /// reports empty.
        /// </summary>
        public bool IsEmpty()
        {
            return cells.IsNullOrEmpty() &&
                links.IsNullOrEmpty() &&
                _comment_infos.IsNullOrEmpty();
        }
    }
}
