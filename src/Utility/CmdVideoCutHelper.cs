using System;
using System.Diagnostics;
using System.IO;

namespace GIF.Client.Utility
{
    public class CmdVideoCutHelper
    {
        /// <summary>
        /// Bare name, so Windows finds it by its usual executable search, not a fixed path.
        /// </summary>
        static string ffmpegfile = "ffmpeg.exe";

        /// <summary>
        /// 运行FFMPEG 裁切视频
        /// </summary>
        /// <param name="source"></param>
        /// <param name="beginValue"></param>
        /// <param name="endValue"></param>
        /// <param name="folderName"></param>
        /// <param name="outFilePath"></param>
        public static void RunVideoCut(string source, TimeSpan beginValue, TimeSpan endValue, string folderName, ref string outFilePath)
        {
            FileInfo file = new FileInfo(source);
            // GetExtension of an extension returns it unchanged, so the cut keeps the source
            // container.
            var extension = Path.GetExtension(file.Extension);
            var fileName = Guid.NewGuid().ToString() + extension;
            // Set before ffmpeg runs; a failed cut throws, so the caller never reads a file that was
            // not made.
            outFilePath = Path.Combine(folderName, fileName);
            /**
             * 格式：  ffmpeg -ss 02:00 -i in.mp4 -vcodec copy -acodec copy -t 00:10 out.mp4
             *      -ss 开始时间  02:00 从视频的第2分钟开始
             *      -t  持续时间  00:10
             **/
            string param = "-ss " + beginValue.ToString() + "  -i \"" + source
                        + "\" -vcodec copy -acodec copy -t " + (endValue - beginValue).ToString() + " \"" + outFilePath + "\"" + "   -preset slow";

            // With -ss before -i, ffmpeg seeks the input. -t is a length: begin 00:02:00 and end
            // 00:02:10 give -t 00:00:10. Stream copy means no re-encoding.
            ProgramRun(param);
        }

        /// <summary>
        /// 进程执行
        /// </summary>
        /// <param name="program"></param>
        private static void ProgramRun(string param)
        {
            try
            {
                Process p = new Process();
                p.StartInfo.FileName = ffmpegfile;

                p.StartInfo.Arguments = param;

                //设置cmd窗口不显示
                p.StartInfo.UseShellExecute = false;                //是否使用操作系统shell启动 
                p.StartInfo.CreateNoWindow = true;                  //不显示程序窗口
                p.StartInfo.RedirectStandardInput = true;           //重定向输入
                p.StartInfo.RedirectStandardOutput = true;          //重定向标准输出
                p.StartInfo.RedirectStandardError = true;           //重定向错误输出                
                // ffmpeg writes its progress to stderr; draining it asynchronously keeps a full
                // pipe from stalling the process.
                p.ErrorDataReceived += VideoFormatOutputDataReceived;
                p.Start();
                p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                p.BeginErrorReadLine();
                // Blocks until ffmpeg exits. A missing ffmpeg.exe or a failed cut throws to the
                // caller.
                p.WaitForExit();    //阻塞至ffmpeg执行完成
                int exitCode = p.ExitCode;
                p.Close();
                p.Dispose();
                if (exitCode != 0)
                {
                    throw new InvalidOperationException("ffmpeg exited with code " + exitCode);
                }
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("ffmpeg could not cut the video: " + param, ex);
            }
        }

        /// <summary>
        /// 回调函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void VideoFormatOutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            // Lines are read only to drain the pipe and are discarded.
            if (e != null && e.Data != null)
            {
            }
        }
    }
}
