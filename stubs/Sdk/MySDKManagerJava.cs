// Plain stand-in for the ad and analytics SDK, the Java class com/jalledex/libtoponpangle/MySDKManager that
// the game reaches through the Android bridge: analytics calls write one log line; every ad request counts
// as an ad shown and watched to the end, reported to the request's proxy on later frames, one callback a frame.
// The console's `adfail on` makes every ad request fail instead (one Error, "no fill"), until `adfail off`.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Sdk
{
    internal static class MySDKManagerJava
    {
        internal const string ClassName = "com/jalledex/libtoponpangle/MySDKManager";

        private const int Finish = 1, Close = 2, Error = 3, Show = 5;

        private sealed class Callback
        {
            internal int frame;
            internal AndroidJavaProxy proxy;
            internal string method;
            internal int state;
            internal string error;
        }

        private static readonly Queue<Callback> Pending = new Queue<Callback>();

        private static bool fail;

        [ModuleInitializer]
        internal static void Init()
        {
            Scene.InputSteps.Add(Advance);
            PlayerConsole.Commands["adfail"] = args => fail = args[0] == "on";
        }

        /// <summary>Each frame, the next callback queued on an earlier frame.</summary>
        private static void Advance()
        {
            if (Pending.Count == 0 || Pending.Peek().frame >= Scene.FrameCount) return;
            var c = Pending.Dequeue();
            Debug.Log("SDK 广告回调: " + c.method + "(" + c.state + ")");
            c.proxy.InvokeCallback(c.method, new object[] { c.state, new string[] { c.error } });
        }

        private static void Report(string what, AndroidJavaProxy proxy, string method, params int[] states)
        {
            Debug.Log("SDK 请求" + what + (fail ? ": 无广告填充" : ": 广告已播放并看完"));
            foreach (int state in fail ? new[] { Error } : states)
                Pending.Enqueue(new Callback { frame = Scene.FrameCount, proxy = proxy, method = method, state = state, error = fail ? "no fill" : null });
        }

        // ---- analytics ----

        private static void sendEventObjectToUmengAndVolcano(string eventId, string jsonValue) =>
            Debug.Log("SDK 上报事件: " + eventId + " " + jsonValue);

        private static void sendEventToUmengAndVolcano(string eventId) => Debug.Log("SDK 上报事件: " + eventId);

        private static void sendDataToVolcano(string type, string p1) => Debug.Log("SDK 上报火山数据: " + type + " " + p1);

        private static void sendDataToVolcano(string type, string p1, string p2, string p3) =>
            Debug.Log("SDK 上报火山数据: " + type + " " + p1 + " " + p2 + " " + p3);

        private static void sendDataToVolcano(string type, string p1, string p2, string p3, string p4) =>
            Debug.Log("SDK 上报火山数据: " + type + " " + p1 + " " + p2 + " " + p3 + " " + p4);

        // ---- ads ----

        private static void toShowRewardVideoAd(AndroidJavaProxy proxy) =>
            Report("激励视频", proxy, "SendRewardVideoResultToCocos", Show, Finish, Close);

        private static void toShowFullScreenVideoAd(AndroidJavaProxy proxy) =>
            Report("插屏广告", proxy, "SendFullVideoResultToCocos", Show, Close);

        private static void toShowSplashAd(AndroidJavaProxy proxy) =>
            Report("开屏广告", proxy, "SendSplashResultToCocos", Show, Close);
    }
}
