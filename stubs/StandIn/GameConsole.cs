// The console of the engine stand-in: commands on standard input drive the player loop and stand in for the
// player's touches; "show" prints the screen (the active objects and what they show).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace StandIn
{
    public static class GameConsole
    {
        /// <summary>Runs commands until end of input or quit, then ends the application as Unity would: OnApplicationQuit,
        /// then every object is destroyed.</summary>
        public static void Run(TextReader input, TextWriter output)
        {
            string line;
            while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
            {
                if (line.Trim() == "quit") break;
                Execute(line, output);
            }
            Engine.Broadcast("OnApplicationQuit", null);
            foreach (GameObject root in Engine.Roots.ToList()) UnityEngine.Object.DestroyImmediate(root);
        }

        public static void Execute(string line, TextWriter output)
        {
            string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith("#")) return;
            string rest = line.Trim().Substring(w[0].Length).Trim();
            switch (w[0])
            {
                case "frames": Frames(w.Length > 1 ? int.Parse(w[1]) : 1); break;
                case "wait":
                    {
                        float until = Time.time + float.Parse(w[1], CultureInfo.InvariantCulture);
                        for (int i = 0; i < 1000000 && Time.time < until - 1e-5f && !Engine.QuitRequested; i++) Engine.Frame();
                        break;
                    }
                case "show": Show(rest, output); break;
                case "tap":
                    if (Target(rest, output) is GameObject tapped)
                    {
                        tapped = FallThrough(tapped);
                        Touch(tapped, "OnPress", true);
                        Touch(tapped, "OnPress", false);
                        Touch(tapped, "OnClick", null);
                        Frames(1);
                    }
                    break;
                case "call":
                    {
                        // call PATH METHOD [ARG]: the path may hold spaces, so METHOD is the first word after an object is found.
                        for (int i = w.Length - 1; i >= 2; i--)
                        {
                            string path = string.Join(" ", w.Skip(1).Take(i - 1));
                            GameObject go = Engine.Find(path);
                            if (go == null) continue;
                            object arg = i + 1 < w.Length ? Parse(string.Join(" ", w.Skip(i + 1))) : null;
                            go.SendMessage(w[i], arg, SendMessageOptions.DontRequireReceiver);
                            Frames(1);
                            return;
                        }
                        output.WriteLine("no object: " + rest);
                        break;
                    }
                case "key":
                    if (Enum.TryParse(rest, true, out KeyCode key)) { Input.PressKey(key); Frames(1); }
                    else output.WriteLine("no key: " + rest);
                    break;
                case "pause": Engine.Broadcast("OnApplicationPause", true); break;
                case "resume": Engine.Broadcast("OnApplicationPause", false); Frames(1); break;
                case "drag":
                    {
                        float dx = float.Parse(w[w.Length - 2], CultureInfo.InvariantCulture), dy = float.Parse(w[w.Length - 1], CultureInfo.InvariantCulture);
                        if (!(Target(string.Join(" ", w.Skip(1).Take(w.Length - 3)), output) is GameObject dragged)) break;
                        var delta = new Vector2(dx, dy);
                        Input.SetTouch(new UnityEngine.Touch { position = new Vector2(Screen.width / 2f, Screen.height / 2f), phase = TouchPhase.Began });
                        Touch(dragged, "OnPress", true);
                        Touch(dragged, "OnDragStart", null);
                        Touch(dragged, "OnDrag", delta);
                        Input.SetTouch(new UnityEngine.Touch { position = new Vector2(Screen.width / 2f + dx, Screen.height / 2f + dy), deltaPosition = delta, phase = TouchPhase.Moved });
                        Frames(1);
                        Touch(dragged, "OnDragEnd", null);
                        Touch(dragged, "OnPress", false);
                        Input.SetTouch(new UnityEngine.Touch { position = new Vector2(Screen.width / 2f + dx, Screen.height / 2f + dy), phase = TouchPhase.Ended });
                        Frames(1);
                        break;
                    }
                case "pinch":
                    {
                        // Two fingers about the screen's centre move apart by D (together when D < 0), ending at least 200 pixels apart.
                        float d = float.Parse(rest, CultureInfo.InvariantCulture), half = Math.Max(100, 100 + d / 2), x = Screen.width / 2f, y = Screen.height / 2f;
                        Input.SetTouch(new UnityEngine.Touch { position = new Vector2(x - half, y), deltaPosition = new Vector2(-d / 2, 0), phase = TouchPhase.Moved },
                            new UnityEngine.Touch { fingerId = 1, position = new Vector2(x + half, y), deltaPosition = new Vector2(d / 2, 0), phase = TouchPhase.Moved });
                        Frames(1);
                        break;
                    }
                default: output.WriteLine("unknown command: " + w[0]); break;
            }
        }

        static void Frames(int n)
        {
            for (int i = 0; i < n && !Engine.QuitRequested; i++) Engine.Frame();
        }

        static GameObject Target(string path, TextWriter output)
        {
            GameObject go = Engine.Find(path);
            if (go == null) output.WriteLine("no object: " + path);
            return go;
        }

        /// <summary>A world object with a collider on a layer the UI camera does not take: NGUI's ray misses it, so the
        /// touch, at the object's point on the screen of the camera that shows it, goes to UICamera.fallThrough.</summary>
        static GameObject FallThrough(GameObject go)
        {
            UICamera ui = UICamera.current;
            if (ui == null || UICamera.fallThrough == null || go.GetComponent<Collider>() == null || (ui.eventReceiverMask.value & (1 << go.layer)) != 0) return go;
            Camera cam = Camera.allCameras.FirstOrDefault(c => c.GetComponent<UICamera>() == null && (c.cullingMask & (1 << go.layer)) != 0);
            if (cam == null) return go;
            Input.SetTouch(new UnityEngine.Touch { position = cam.WorldToScreenPoint(go.transform.position), phase = TouchPhase.Began });
            return UICamera.fallThrough;
        }

        static void Touch(GameObject go, string message, object arg)
        {
            if (go != null && go.activeInHierarchy && UICamera.Accepts(go)) go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        static object Parse(string s)
        {
            if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) return i;
            if (float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) return f;
            if (bool.TryParse(s, out bool b)) return b;
            return s;
        }

        /// <summary>The active objects under path (all roots without one), indented, with what each shows.</summary>
        public static void Show(string path, TextWriter output)
        {
            if (path.Length > 0)
            {
                if (Target(path, output) is GameObject go) Print(go.transform, 0, output);
                return;
            }
            foreach (GameObject root in Engine.Roots.ToList()) if (root.activeInHierarchy) Print(root.transform, 0, output);
        }

        static void Print(Transform t, int depth, TextWriter output)
        {
            string shown = string.Join("  ", t.gameObject.components.Select(c => c.Shown()).Where(s => !string.IsNullOrEmpty(s)));
            output.WriteLine(new string(' ', depth * 2) + t.gameObject.name + (shown.Length > 0 ? "  " + shown : ""));
            foreach (Transform c in t.children.ToList()) if (c.gameObject.activeSelf) Print(c, depth + 1, output);
        }
    }
}
