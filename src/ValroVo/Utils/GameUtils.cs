/*
 * Provides enum name lookup, in-place random shuffles for lists and arrays, and conversion of
 * positive integers to Chinese numerals. NumberToChinese splits the number into four-digit
 * sections from the low end. It turns each section into text with SectionToChinese and adds the
 * section unit. Before prepending a higher section, it inserts a zero digit when the lower section
 * does not fill its thousands place.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ValroVo.Utils
{
    public class GameUtils
    {
        /// <summary>
        /// Digit characters indexed by value 0 to 9.
        /// </summary>
        static readonly string[] ChnNumChar = { "零", "一", "二", "三", "四", "五", "六", "七", "八", "九" };
        /// <summary>
        /// Units for each four-digit section, indexed by section position from the low end.
        /// </summary>
        static readonly string[] ChnUnitSection = { "", "万", "亿", "万亿" };
        /// <summary>
        /// Place units inside a section: ones, tens, hundreds, thousands.
        /// </summary>
        static readonly string[] ChnUnitChar = { "", "十", "百", "千" };
        /// <summary>
        /// 获取枚举值
        /// </summary>
        /// <param name="enumName"></param>
        public static string GetEnumString<T>(T enumName) where T : Enum
        {
            // Enum.GetName returns null when the value has no named member.
            return Enum.GetName(typeof(T), enumName);
        }
        public static void Shuffle<T>(ref List<T> list)
        {
            // Each index swaps with a random index drawn from the whole list; an empty list is
            // left as is.
            for (var index = 0; index < list.Count; index++)
            {
                var temp = list[index];
                int randomIndex = UnityEngine.Random.Range(0, list.Count);
                list[index] = list[randomIndex];
                list[randomIndex] = temp;
            }
        }
        /// <summary>
        /// 牌堆洗牌
        /// </summary>
        public static void Shuffle<T>(ref T[] arr)
        {
            for (var index = 0; index < arr.Length; index++)
            {
                var temp = arr[index];
                int randomIndex = UnityEngine.Random.Range(0, arr.Length);
                arr[index] = arr[randomIndex];
                arr[randomIndex] = temp;
            }
        }
        /// <summary>
        /// 转换成中文数字
        /// </summary>
        public static string NumberToChinese(int num)
        {
            // Zero or a negative number skips the loop and returns an empty string.
            int unitPos = 0;
            bool needZero = false;
            String all = "";
            while (num > 0)
            {
                int section = num % 10000;
                if (needZero)
                {
                    all = (all).Insert(0, ChnNumChar[0]);
                }
                String sectionToChinese = SectionToChinese(section);
                // A section of zero gets no unit.
                sectionToChinese += section != 0 ? ChnUnitSection[unitPos] : ChnUnitSection[0];
                all = (all).Insert(0, sectionToChinese);
                // Example 10005: the low section 5 gives "五" and sets needZero; the next section 1
                // gets "零" inserted and "一万" prepended, giving "一万零五".
                needZero = (section < 1000) && (section > 0);
                num = num / 10000;
                unitPos++;
            }

            return all;
        }
        /// <summary>
        /// Reads digits from low to high and prepends each one. zero starts true, so trailing zeros
        /// are dropped, and a run of inner zeros becomes a single zero character. Example: 1005
        /// gives "五", then one "零", then "一千", for "一千零五"; 10 gives "一十".
        /// </summary>
        public static String SectionToChinese(int section) {
            String strIns;
            int unitPos = 0;
            bool zero = true;
            String ret = "";
            while (section > 0) {
                int v = section % 10;
                if (v == 0) {
                    if ((section == 0) || !zero) {
                        zero = true;
                        ret = (ret).Insert(0, ChnNumChar[v]);
                    }
                }
                else {
                    zero = false;
                    strIns = ChnNumChar[v];
                    strIns += ChnUnitChar[unitPos];
                    ret = (ret).Insert(0, strIns);
                }
                unitPos++;
                section /= 10;
            }

            return ret;
        }
    }
}
