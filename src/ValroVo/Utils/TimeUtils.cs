/*
 * Converts between fixed-step frames and time, returns the current Unix time in milliseconds,
 * formats seconds as hours, minutes and seconds, and checks whether a millisecond timestamp falls
 * on today's local date.
 */
using UnityEngine;

namespace ValroVo.Utils
{
    public class TimeUtils
    {
        /// <summary>
        /// 获取帧数
        /// </summary>
        public static float Frame
        {
            // Fixed updates per second; for example, fixedDeltaTime 0.02 gives 50.
            get => 1.0f / Time.fixedDeltaTime;
        }
        /// <summary>
        /// 获取时间
        /// </summary>
        public static long Now
        {
            get
            {
                System.DateTime dateTime = System.DateTime.Now;
                dateTime = dateTime.ToUniversalTime();
                // Subtracting the tick count of 1970-01-01 UTC and dividing by 10000 ticks per
                // millisecond gives Unix time in milliseconds.
                return (dateTime.Ticks - 621355968000000000) / 10000;
            }
        }

        /// <summary>
        /// 获取Timer的Delay(时间转换)
        /// </summary>
        public static int GetTimerDelay(float time)
        {
            // Seconds to fixed steps, rounded up: 0.05 / 0.02 = 2.5 becomes 3.
            return Mathf.CeilToInt(time / Time.fixedDeltaTime);
        }
        /// <summary>
        /// 获取时间(时间转换)
        /// </summary>
        public static int GetTimestamp(float frame)
        {
            // Fixed steps to milliseconds, rounded down: 3 steps × 0.02 × 1000 = 60.
            return Mathf.FloorToInt(frame * Time.fixedDeltaTime * 1000);
        }
        /// <summary>
        /// 时间格式
        /// </summary>
        public static string[] TimeFormat = new string[] { "{0}:{1}:{2}", };
        /// <summary>
        /// 获取时间字符串
        /// </summary>
        public static string GetTimeFormat(int time, string timeFormat)
        {
            // time is in seconds. Example: 3725 gives h=1, m=2, s=5, formatted as "01:02:05" with
            // TimeFormat[0]; hours above 99 keep all their digits.
            int h = time / 3600;
            int m = (time - h * 3600) / 60;
            int s = time % 60;
            string hTmp = h < 10 ? "0" + h.ToString() : h.ToString();
            string mTmp = m < 10 ? "0" + m.ToString() : m.ToString();
            string sTmp = s < 10 ? "0" + s.ToString() : s.ToString();

            return string.Format(timeFormat, hTmp, mTmp, sTmp);
        }
        /// <summary>
        /// 是否是今天
        /// </summary>
        public static bool IsToday(long timeStamp)
        {
            //将时间戳转为本地日期对象
            System.DateTime startTime = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            // timeStamp is in milliseconds. Integer division drops the fraction of a second, and
            // the date is compared in local time against the local now.
            System.DateTime dt = startTime.AddSeconds(timeStamp / 1000).ToLocalTime();

            //当前时间
            System.DateTime currentTime = System.DateTime.Now;
            return dt.Year == currentTime.Year && dt.Month == currentTime.Month && dt.Day == currentTime.Day;
        }
    }
}
