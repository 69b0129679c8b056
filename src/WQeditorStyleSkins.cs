using System.Web;

namespace WQeditor
{
    /// <summary>
    /// Members take implicit values 0 to 6 in declaration order, so Defult is the zero default;
    /// reordering or inserting changes stored numeric values.
    /// </summary>
    public enum WQeditorStyleSkins
    {
        /// <summary>
        ///默认
        /// </summary>
        Defult,
        /// <summary>
        ///黄
        /// </summary>
        Yellow,
        /// <summary>
        ///绿
        /// </summary>
        Green,
        /// <summary>
        ///红
        /// </summary>
        Red,
        /// <summary>
        ///灰
        /// </summary>
        Gray,
        /// <summary>
        ///紫
        /// </summary>
        Purple,
        /// <summary>
        ///粉
        /// </summary>
        Pink
    }
}
