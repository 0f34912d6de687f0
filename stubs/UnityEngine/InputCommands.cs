// Stand-in for the touch panel and the keyboard: the console's click, drag, touch, swipe, type and key
// commands, sent as Unity's EventSystem and Input would deliver them.
using System;
using System.Globalization;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    internal static class InputCommands
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            Scene.EndSteps.Add(Input.EndFrame);
            var commands = PlayerConsole.Commands;
            commands["click"] = args => Click(PlayerConsole.Find(args[0]));
            commands["drag"] = args => Drag(PlayerConsole.Find(args[0]), Float(args[1]), Float(args[2]), Frames(args, 3));
            commands["touch"] = args => Swipe(new Vector2(Float(args[0]), Float(args[1])), new Vector2(Float(args[0]), Float(args[1])), 0);
            commands["swipe"] = args => Swipe(new Vector2(Float(args[0]), Float(args[1])), new Vector2(Float(args[2]), Float(args[3])), Frames(args, 4));
            commands["type"] = args => Type(PlayerConsole.Find(args[0]), args.Length > 1 ? args[1] : "");
            commands["key"] = args => Key((KeyCode) Enum.Parse(typeof(KeyCode), args[0], true));
        }

        private static float Float(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        private static int Frames(string[] args, int index) => args.Length > index ? Math.Max(1, int.Parse(args[index])) : 10;

        /// <summary>Pointer up, then click, each to its nearest handler, in one frame.</summary>
        private static void Click(GameObject target)
        {
            Scene.Frame(() =>
            {
                var data = new PointerEventData();
                EventDispatch.ExecuteHierarchy<IPointerUpHandler>(target, h => h.OnPointerUp(data));
                EventDispatch.ExecuteHierarchy<IPointerClickHandler>(target, h => h.OnPointerClick(data));
            });
        }

        /// <summary>
        /// As Unity: the drag object is the nearest one with a drag handler; begin-drag, each drag and
        /// end-drag go to every handler on it. The delta is split over the frames.
        /// </summary>
        private static void Drag(GameObject target, float dx, float dy, int frames)
        {
            var handler = EventDispatch.Nearest<IDragHandler>(target) ?? throw new ArgumentException("no drag handler at " + target.name);
            var step = new Vector2(dx / frames, dy / frames);
            for (int i = 0; i < frames; i++)
            {
                bool first = i == 0, last = i == frames - 1;
                Scene.Frame(() =>
                {
                    var data = new PointerEventData { delta = step };
                    if (first) EventDispatch.Execute<IBeginDragHandler>(handler, h => h.OnBeginDrag(data));
                    EventDispatch.Execute<IDragHandler>(handler, h => h.OnDrag(data));
                    if (last) EventDispatch.Execute<IEndDragHandler>(handler, h => h.OnEndDrag(data));
                });
            }
        }

        /// <summary>A touch: Began at the start, Moved over the frames, Ended at the end (a tap when frames is 0).</summary>
        private static void Swipe(Vector2 from, Vector2 to, int frames)
        {
            Scene.Frame(() => Input.SetTouch(TouchPhase.Began, from));
            for (int i = 1; i <= frames; i++)
            {
                var point = from + (to - from) * ((float) i / frames);
                Scene.Frame(() => Input.SetTouch(TouchPhase.Moved, point));
            }
            Scene.Frame(() => Input.SetTouch(TouchPhase.Ended, to));
        }

        private static void Type(GameObject target, string text)
        {
            var field = target.GetComponent<InputField>() ?? throw new ArgumentException("no InputField at " + target.name);
            Scene.Frame(() => field.text = text);
        }

        private static void Key(KeyCode key) => Scene.Frame(() => Input.PressKey(key));
    }
}
