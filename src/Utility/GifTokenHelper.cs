/*
 * Holds one unique object, used as the token for the cut-complete message.
 */
using System;
using System.Windows;

namespace GIF.Client.Utility
{
    public class GifTokenHelper
    {
        /// <summary>
        /// 视频裁切完成Token
        /// </summary>
        public static readonly object CutVideoCompleteToken = Guid.NewGuid();
    }
}
