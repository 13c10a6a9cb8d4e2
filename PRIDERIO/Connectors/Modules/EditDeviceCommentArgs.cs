/*
 * Turns a dictionary of device names and their Comment objects into three parallel lists carried
 * as event arguments. Entry i of DeviceNames, NewComments and NewDescriptions always describes the
 * same device.
 */
using System.Collections.Generic;

namespace PRIDERIO.Connectors.Modules
{
    /// <summary>
    /// EventHandlerの引数
    /// 新しいコメントを含む
    /// </summary>
    public class EditDeviceCommentArgs : System.EventArgs
    {
        /// <summary>
        /// 新しいコメント
        /// </summary>
        public List<string> NewComments { get; private set; }

        /// <summary>
        /// 新しい説明
        /// </summary>
        public List<string> NewDescriptions { get; private set; }

        /// <summary>
        /// コメントを変更するデバイス名
        /// </summary>
        public List<string> DeviceNames { get; private set; }

        /// <summary>
        /// EditDeviceCommentArgsのコンストラクタ
        /// </summary>
        /// <param name="deviceDict">[key : デバイス名, value : コメント]の形の辞書</param>
        public EditDeviceCommentArgs(Dictionary<string, Comment> deviceDict)
        {
            // All three lists are created empty and filled in the same loop, so they always have
            // equal length.
            DeviceNames = new List<string>();
            NewComments = new List<string>();
            NewDescriptions = new List<string>();

            // List order follows the dictionary's enumeration order. A null Comment value throws
            // when its fields are read.
            foreach (KeyValuePair<string, Comment> c in deviceDict)
            {
                this.DeviceNames.Add(c.Key);
                this.NewComments.Add(c.Value.ShortComment);
                this.NewDescriptions.Add(c.Value.Description);
            }
        }
    }
}
