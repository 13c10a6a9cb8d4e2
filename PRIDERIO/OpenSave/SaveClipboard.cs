/*
 * Serializable copy of clipboard contents held in public fields. The ClipboardInfo constructor
 * converts the device grids, row comments and device comments into Save* records, and
 * GetClipboardInfo rebuilds a ClipboardInfo from them. Cells and Links are lists of device lists
 * paired by index. The parameterless constructor leaves Cells and Links null, so they must be
 * filled before GetClipboardInfo is called.
 */
using System.Collections.Generic;
using PRIDERIO.Clipboard;
using PRIDERIO.DeviceMap;

namespace PRIDERIO.OpenSave
{
    class SaveClipboard
    {
        /// <summary>
        /// Each outer index pairs a cell list with the link list at the same index in Links.
        /// </summary>
        public List<List<SaveDeviceInfo>> Cells;
        public List<SaveCommentInfo> CommentInfos = new List<SaveCommentInfo>();
        public List<SaveDeviceCommentInfo> CommentDeviceInfos = new List<SaveDeviceCommentInfo>();
        public List<List<SaveDeviceInfo>> Links;


        public SaveClipboard()
        {
        }

        public SaveClipboard(ClipboardInfo clipboardInfo)
        {
            copy_from(clipboardInfo);
        }

        private void copy_from(ClipboardInfo clipboardInfo)
        {
            Cells = get_save_devices(clipboardInfo.Cells);
            Links = get_save_devices(clipboardInfo.Links);
            for (int i = 0; i < clipboardInfo.NumberOfComments; i++)
            {
                var comment = new SaveCommentInfo(clipboardInfo.GetCommentInfo(i).Comment,
                                                  clipboardInfo.GetCommentInfo(i).Row);
                CommentInfos.Add(comment);
            }
            for (int i = 0; i < clipboardInfo.NumberOfDeviceComments; i++)
            {
                var comment = new SaveDeviceCommentInfo(clipboardInfo.GetDeviceCommentInfo(i).NameIO,
                                                        clipboardInfo.GetDeviceCommentInfo(i).Comment,
                                                        clipboardInfo.GetDeviceCommentInfo(i).Description);
                CommentDeviceInfos.Add(comment);
            }
        }

        /// <summary>
        /// Keeps the nesting: each inner device list becomes its own inner list of SaveDeviceInfo,
        /// in the same order.
        /// </summary>
        private static List<List<SaveDeviceInfo>> get_save_devices(IEnumerable<List<DeviceInfo>> deviceInfos)
        {
            var save_device_list = new List<List<SaveDeviceInfo>>();
            foreach (var deviceInfo in deviceInfos)
            {
                var save_devices = new List<SaveDeviceInfo>();
                foreach (var device in deviceInfo)
                {
                    save_devices.Add(new SaveDeviceInfo(device));
                }
                save_device_list.Add(save_devices);
            }
            return save_device_list;
        }

        public ClipboardInfo GetClipboardInfo()
        {
            var clipboardInfo = new ClipboardInfo();
            // Cells drives the loop; when Links has fewer entries, the missing ones are added as
            // empty link lists, and extra Links entries are ignored.
            for (int i = 0; i < Cells.Count; i++)
            {
                var cells = new List<DeviceInfo>();
                var links = new List<DeviceInfo>();
                foreach (var cell in Cells[i])
                {
                    cells.Add(cell.GetDevice());
                }
                if (i < Links.Count)
                {
                    foreach (var link in Links[i])
                    {
                        links.Add(link.GetDevice());
                    }
                }
                clipboardInfo.Add(cells, links);
            }
            // Row comments and device comments are added after all cell rows, in stored order.
            foreach (SaveCommentInfo commentInfo in CommentInfos)
            {
                clipboardInfo.Add(commentInfo.Comment, commentInfo.Row);
            }
            foreach (SaveDeviceCommentInfo saveDeviceCommentInfo in CommentDeviceInfos)
            {
                clipboardInfo.Add(saveDeviceCommentInfo.NameIO, saveDeviceCommentInfo.Comment,
                                  saveDeviceCommentInfo.Description);
            }
            return clipboardInfo;
        }
    }
}
