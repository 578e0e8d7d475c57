using System;
using System.Diagnostics;

namespace RalmeDor.Models.Commons
{
    /// <summary>
    /// ログ出力ヘルパークラス。System.Diagnostics.Trace に出力し、出力先は App.config のリスナーで指定する。
    /// </summary>
    public static class LogHelper
    {
        /// <summary>
        /// デバッグログを出力する。
        /// </summary>
        /// <param name="message">メッセージ。</param>
        public static void Debug(string message)
        {
            Write(@"DEBUG", message);
        }

        /// <summary>
        /// 情報ログを出力する。
        /// </summary>
        /// <param name="message">メッセージ。</param>
        public static void Info(string message)
        {
            Write(@"INFO", message);
        }

        /// <summary>
        /// エラーログを出力する。
        /// </summary>
        /// <param name="message">メッセージ。</param>
        public static void Error(string message)
        {
            Write(@"ERROR", message);
        }

        /// <summary>
        /// 例外をエラーログに出力する。
        /// </summary>
        /// <param name="exception">例外。</param>
        public static void Error(Exception exception)
        {
            Write(@"ERROR", exception.ToString());
        }

        /// <summary>
        /// 致命的エラーログを出力する。
        /// </summary>
        /// <param name="message">メッセージ。</param>
        public static void Fatal(string message)
        {
            Write(@"FATAL", message);
        }

        /// <summary>
        /// 例外を致命的エラーログに出力する。
        /// </summary>
        /// <param name="exception">例外。</param>
        public static void Fatal(Exception exception)
        {
            Write(@"FATAL", exception.ToString());
        }

        /// <summary>
        /// レベル、日時、メッセージを出力する。
        /// </summary>
        /// <param name="level">ログレベル。</param>
        /// <param name="message">メッセージ。</param>
        private static void Write(string level, string message)
        {
            Trace.WriteLine(string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}", DateTime.Now, level, message));
        }
    }
}
