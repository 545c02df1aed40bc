/*
 * Holds one thread-safe, process-wide first-in-first-out queue of source path strings.
 */
using System.Collections.Concurrent;

namespace GIF.Client.Utility
{
    public class VideoCutHelper
    {
        public static ConcurrentQueue<string> SourcePathQueue = new ConcurrentQueue<string>();
    }
}
