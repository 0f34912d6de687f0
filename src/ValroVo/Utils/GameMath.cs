/*
 * Provides 2D geometry and screen helpers for the reference space set in Global. They cover
 * point-near and point-in-polygon tests, including ones built from RectTransform bounds, and
 * distances from a point to a line or segment. Other helpers give screen bounds, measured once and
 * cached, random points on the screen edge, and a vector's angle reduced to four directions.
 * ChangePosition converts a mouse position into reference units, and Bézier points come from a sum
 * of Bernstein terms.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ValroVo.Utils
{
    public class GameMath
    {
        /// <summary>
        /// 判断位置是否相近
        /// </summary>
        public static bool IsPointNear(Vector2 pointA, Vector2 pointB, float nearVal)
        {
            // Compares squared lengths so no square root is needed; a negative nearVal squares to
            // the same range as its positive value.
            float rangeSqr = nearVal * nearVal;
            Vector2 offset = pointB - pointA;
            return offset.sqrMagnitude <= rangeSqr;
        }
        /// <summary>
        /// 判断点是否是在多边形之内
        /// </summary>
        public static bool IsPointInPolygon(Vector2 p, List<Vector2> vertexs)
        {
            //交点个数
            int nCross = 0;
            // Ray casting: counts the edges crossed by a ray from p toward +x, and an odd count
            // means inside. An empty list gives zero crossings and returns false.
            for (int i = 0, count = vertexs.Count; i < count; i++)
            {
                Vector2 p1 = vertexs[i];
                // The modulo pairs the last vertex with the first to close the polygon.
                Vector2 p2 = vertexs[(i + 1) % count];

                // The half-open test counts a vertex on the ray only once and skips horizontal
                // edges, so p2.y - p1.y below is never zero.
                if (p1.y <= p.y && p2.y > p.y || p1.y > p.y && p2.y <= p.y)
                {
                    // Finds the edge's x at height p.y. Example: square (0,0),(0,2),(2,2),(2,0)
                    // and p=(1,1). Only the edges x=0 and x=2 span y=1, and only 1<2 counts, so
                    // nCross=1 and p is inside.
                    if (p.x < p1.x + (p.y - p1.y) / (p2.y - p1.y) * (p2.x - p1.x))
                    {
                        nCross++;
                    }
                }
            }
            if (nCross % 2 == 0)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 获取Rect多边形Helper
        /// </summary>
        public static bool IsPointInPolygonHelper(Vector2 p, RectTransform t, Vector3 position)
        {
            // Corners are the rect scaled by localScale and moved by position; rotation is not
            // applied, and rect's min and max already reflect the pivot.
            List<Vector2> vertexs = new List<Vector2>();
            // 左下定点
            vertexs.Add(new Vector2(t.localScale.x * t.rect.xMin + position.x, t.localScale.y * t.rect.yMin + position.y));
            // 左上定点
            vertexs.Add(new Vector2(t.localScale.x * t.rect.xMin + position.x, t.localScale.y * t.rect.yMax + position.y));
            // 右上定点
            vertexs.Add(new Vector2(t.localScale.x * t.rect.xMax + position.x, t.localScale.y * t.rect.yMax + position.y));
            // 右下定点
            vertexs.Add(new Vector2(t.localScale.x * t.rect.xMax + position.x, t.localScale.y * t.rect.yMin + position.y));
        
            return IsPointInPolygon(p, vertexs);
        }
        /// <summary>
        /// The z coordinate is dropped.
        /// </summary>
        public static bool IsPointInPolygonHelper(Vector3 p, Transform t)
        {
            return IsPointInPolygonHelper(new Vector2(p.x, p.y), t);
        }
        /// <summary>
        /// 获取Rect多边形Helper
        /// </summary>
        public static bool IsPointInPolygonHelper(Vector2 p, Transform t)
        {
            // Corners use localPosition, so p must be in the parent's local space; t needs a
            // RectTransform component.
            Vector3 position = t.localPosition;
            Rect rect = t.GetComponent<RectTransform>().rect;
            List<Vector2> vertexs = new List<Vector2>();
            // 左下定点
            vertexs.Add(new Vector2(t.localScale.x * rect.xMin + position.x, t.localScale.y * rect.yMin + position.y));
            // 左上定点
            vertexs.Add(new Vector2(t.localScale.x * rect.xMin + position.x, t.localScale.y * rect.yMax + position.y));
            // 右上定点
            vertexs.Add(new Vector2(t.localScale.x * rect.xMax + position.x, t.localScale.y * rect.yMax + position.y));
            // 右下定点
            vertexs.Add(new Vector2(t.localScale.x * rect.xMax + position.x, t.localScale.y * rect.yMin + position.y));

            return IsPointInPolygon(p, vertexs);
        }
        /// <summary>
        /// 点到直线的垂直距离
        /// </summary>
        public static float GetPointToLineDistance(Vector2 point, Vector2 linePointA, Vector2 linePointB)
        {
            float dis;
            // A vertical line has no finite slope, so the distance is just the horizontal gap.
            // Identical A and B also take this branch.
            if (linePointA.x == linePointB.x)
            {
                //垂直于X轴的直线
                dis = Mathf.Abs(point.x - linePointA.x);
                return dis;
            }

            float k = (linePointB.y - linePointA.y) / (linePointB.x - linePointA.x);
            float b = (linePointB.x * linePointA.y - linePointA.x * linePointB.y) / (linePointB.x - linePointA.x);
            // Uses the line y = kx + b. Example: A(0,0), B(1,1) gives k=1, b=0, and the point
            // (1,0) is |1-0+0|/√2 ≈ 0.707 away.
            dis = Mathf.Abs(k * point.x - point.y + b) / Mathf.Sqrt(k * k + 1);
            return dis;

        }
        // P是求点
        // AB是求线

        public static float GetPointToSegDistance(Vector2 point, Vector2 segPointA, Vector2 segPointB)
        {
            // cross holds the dot product of AB and AP; a value of 0 or less means the
            // perpendicular foot lies at or before A.
            float cross = (segPointB.x - segPointA.x) * (point.x - segPointA.x) + (segPointB.y - segPointA.y) * (point.y - segPointA.y);
            if (cross <= 0)
            {
                return Mathf.Sqrt((point.x - segPointA.x) * (point.x - segPointA.x) + (point.y - segPointA.y) * (point.y - segPointA.y));
            }

            // d2 is |AB|². A dot product of d2 or more means the foot is at or past B; a
            // zero-length segment already returned above.
            float d2 = (segPointB.x - segPointA.x) * (segPointB.x - segPointA.x) + (segPointB.y - segPointA.y) * (segPointB.y - segPointA.y);
            if (cross >= d2)
            {
                return Mathf.Sqrt((point.x - segPointB.x) * (point.x - segPointB.x) + (point.y - segPointB.y) * (point.y - segPointB.y));
            }

            // r is the fraction of AB where the foot lies. Example: A(0,0), B(4,0), P(1,3) gives
            // cross=4, d2=16, r=0.25, foot (1,0), distance 3.
            float r = cross / d2;

            float ax = segPointA.x + (segPointB.x - segPointA.x) * r;
            float ay = segPointA.y + (segPointB.y - segPointA.y) * r;
            return Mathf.Sqrt((point.x - ax) * (point.x - ax) + (ay - point.y) * (ay - point.y));
        }
        /// <summary>
        /// 是否在屏幕里面
        /// </summary>
        public static bool InScreen(Vector2 position)
        {
            var realSize = GetRealSize();

            // The bounds are centred on the origin and a point exactly on an edge counts as
            // inside, so this is the exact opposite of OutOfScreen.
            if (position.x < -realSize.x / 2 ||
                position.x > realSize.x / 2 ||
                position.y < -realSize.y / 2 ||
                position.y > realSize.y / 2)
                return false;

            return true;
        }

        /// <summary>
        /// 矩形相交
        /// </summary>
        public static bool CheckRect(Rect rect1, Rect rect2)
        {
            return rect1.Overlaps(rect2, true);
        }

        /// <summary>
        /// 是否在屏幕外面
        /// </summary>
        public static bool OutOfScreen(Vector2 position)
        {
            var realSize = GetRealSize();

            return position.x < -realSize.x / 2 ||
                   position.x > realSize.x / 2 ||
                   position.y < -realSize.y / 2 ||
                   position.y > realSize.y / 2;
        }

        /// <summary>
        /// 获取屏幕尺寸
        /// </summary>
        private static Vector2 RealSize;
        /// <summary>
        /// Computed once from Screen at the first call and cached after that; later resolution
        /// changes are not picked up.
        /// </summary>
        public static Vector2 GetRealSize()
        {
            if (RealSize != Vector2.zero)
                return RealSize;

            var rw = Global.ScreenWidth;
            var widthScale = Global.ScreenWidth / Global.ScreenHeight;
            //输入比
            float screenScale = Screen.width * 1.0f / Screen.height;
            // Width is always 1080. Height stays 1920 when the aspect ratio equals 9:16 exactly or
            // the screen is under 1080 pixels wide; otherwise it scales with the screen. Example:
            // 1080x2340 gives 2340, while 1440x2560 matches 9:16 and gives 1920.
            var rh = (widthScale == screenScale || Screen.width < Global.ScreenWidth) ? Global.ScreenHeight : (Screen.height * Global.ScreenWidth / Screen.width);

            RealSize = new Vector2(rw, rh);
            return RealSize;
        }
        /// <summary>
        /// 获取边界的坐标
        /// </summary>
        public static Vector2 GetBoundaryPosition()
        {
            Vector2 position = Vector2.zero;
            // The int Range excludes its upper bound, so dir falls between 0 and EDir.Count-1. Any
            // value that is not one of the four sides logs an error and returns Vector2.zero.
            int dir = Random.Range(0, (int)EDir.Count);
            var realSize = GetRealSize();
            float width = realSize.x;
            float height = realSize.y;

            switch ((EDir)dir)
            {
                case EDir.Up:
                {
                    // Float Random.Range includes both ends, so a corner can come out.
                    position = new Vector2(Random.Range(-width / 2, width / 2), height / 2);
                    break;
                }
                case EDir.Down:
                {
                    position = new Vector2(Random.Range(-width / 2, width / 2), -height / 2);
                    break;
                }
                case EDir.Left:
                {
                    position = new Vector2(-width / 2, Random.Range(-height / 2, height / 2));
                    break;
                }
                case EDir.Right:
                {
                    position = new Vector2(width / 2, Random.Range(-height / 2, height / 2));
                    break;
                }
                default:
                {
                    Debug.LogErrorFormat("GameMath:GetBoundaryPosition. Random Error! ret:{0}", dir);
                    break;
                }
            }
            return position;
        }
        /// <summary>
        /// 获取角度
        /// </summary>
        public static float GetAngle(Vector2 dir)
        {
            // Acos gives 0 to 180 degrees; a negative y mirrors that to 180 to 360, measured
            // counterclockwise from +x. Example: (0,-1) gives 90, then 360-90=270. A zero vector
            // divides by zero, which is why CheckDir filters it out first.
            float angle = Mathf.Acos(dir.x / dir.magnitude) * (180f / Mathf.PI);
            if (dir.y < 0)
                angle = 360 - angle;
            return angle;
        }
        /// <summary>
        /// 获取方向
        /// </summary>
        public static EDir CheckDir(Vector2 line)
        {
            //无方向
            if (line.x == 0 && line.y == 0)
                return EDir.Invalid;
            //垂直方向
            if (line.x == 0)
            {
                return line.y > 0 ? EDir.Up : EDir.Down;
            }
            //水平方向
            if (line.y == 0)
            {
                return line.x > 0 ? EDir.Right : EDir.Left;
            }
            //四项之一
            float angle = GetAngle(line);
            // Example: (-1,2) has an angle of about 116.6, which falls in the 45 to 135 sector and
            // gives Up.
            EDir dir = EDir.Invalid;
            // 45, 135, 225 and 315 fall to the lower sector.
            if (angle > 315 || angle <= 45)
                dir = EDir.Right;
            else if (angle > 45 && angle <= 135)
                dir = EDir.Up;
            else if (angle > 135 && angle <= 225)
                dir = EDir.Left;
            else if (angle > 225 && angle <= 315)
                dir = EDir.Down;
            return dir;
        }
        /// <summary>
        /// 改变鼠标位置 调整成 分辨率
        /// </summary>
        public static Vector2 ChangePosition(Vector2 position)
        {
            // Moves the origin to the screen centre and divides by the width ratio only. Example:
            // on a 2160x3840 screen, (2160,3840) becomes (1080,1920)/2 = (540,960).
            var result = position - new Vector2(Screen.width / 2, Screen.height / 2);
            //比率
            float ratio = Screen.width * 1.0f / Global.ScreenWidth;
            return result / ratio;
        }
        /// <summary>
        /// 根据伯恩斯坦公式获取贝塞尔曲线的坐标
        /// </summary>
        public static Vector3 GetCurvePointByBernstein(Vector3[] referencePoint, float t)
        {
            // Sums C(n,i)·tⁱ·(1-t)ⁿ⁻ⁱ·Pᵢ for i = 0..n. An empty array makes n = -1, so the loop
            // never runs and the result is Vector3.zero.
            uint i = 0;
            int n = referencePoint.Length - 1;
            Vector3 vec3 = Vector3.zero;
            while (i <= n)
            {
                vec3 += (BernsteinNum(i, (uint)n, t) * referencePoint[i]);
                ++i;
            }

            return vec3;
        }
        /// <summary>
        /// 计算伯恩斯坦公式
        /// </summary>
        public static float BernsteinNum(uint i, uint n, float t)
        {
            // Example: n=2, i=1, t=0.5 gives 2·0.5·0.5 = 0.5.
            return (float) CombinatorialNum(i, n) * Mathf.Pow(t, i) * Mathf.Pow((1 - t), (n - i));
        }
        /// <summary>
        /// 组合数
        /// </summary>
        public static ulong CombinatorialNum(uint i, uint n)
        {
            if (i > n)
                return 0;
            // Factorial fits in a ulong only up to 20!, so exact values need n ≤ 20. Example:
            // C(2,4) = 24/(2·2) = 6.
            return Factorial(n) / (Factorial(i) * Factorial(n - i));
        }
        /// <summary>
        /// 阶层
        /// </summary>
        public static ulong Factorial(uint n)
        {
            if (n == 0)
                return 1;
            // Multiplies n·(n-1)·…·1; for example, 4 gives 4·3·2·1 = 24.
            ulong result = n;
            n--;
            while (n > 0)
            {
                result *= n;
                n--;
            }
            return result;
        }
    }
}
