// Stand-in for the player's hands on the device: the host's typed commands.
//   wait S                  runs frames for S seconds of game time
//   click Type.member args  calls the handler `member` of the active component of type Type (as an inspector OnClick
//                           does), or invokes the onClick of its Button field `member` (of a group of buttons: the
//                           first, or the i-th when i is given), unless that button is hidden or not interactable;
//                           Type[i] picks the i-th component
//   open SCENE              loads a scene over the open ones, as the developer does in the editor
//   set Type.field V        drags a Slider field to V, or turns a Toggle field on|off
//   tap [left|right]        touches the screen for one frame
//   back                    presses the device back key
//   autoplay on|off         sets the GameSystem flag that lets the game play by itself
//   notify {data} [text]    opens a push notification with that JSON data (before the first wait: the one the game
//                           was launched from)
//   screen                  prints the open scenes, the active texts, each with its object's name, and the sounds playing
//   quit
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using QuaroNor;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
    public class Commands
    {
        readonly TextWriter output;
        public Commands(TextWriter output) { this.output = output; }

        /// <summary>Runs one command line; false when it asks to quit.</summary>
        public bool Run(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return true;
            try
            {
                switch (words[0])
                {
                    case "wait": Engine.Run(words.Length > 1 ? float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture) : 1f); break;
                    case "click": Click(words[1], words.Skip(2).ToArray()); Engine.Frame(); break;
                    case "open": SceneManager.LoadScene(words[1], LoadSceneMode.Additive); Engine.Frame(); break;
                    case "set": Set(words[1], words[2]); Engine.Frame(); break;
                    case "tap": Tap(words.Length > 1 ? words[1] : "left"); break;
                    case "back": Input.KeysDown.Add(KeyCode.Escape); Engine.Frame(); break;
                    case "notify": Notify(line.Substring(line.IndexOf("notify") + 6)); break;
                    case "autoplay": GameSystem.instance.isAutoplay = words.Length > 1 && words[1] == "on"; break;
                    case "screen": Screen(); break;
                    case "quit": return false;
                    default: output.WriteLine("unknown command: " + words[0]); break;
                }
            }
            catch (Exception e) when (!(e is TargetInvocationException))
            {
                output.WriteLine("command failed: " + e.Message);
            }
            return true;
        }

        static void Tap(string side)
        {
            float x = side == "right" ? UnityEngine.Screen.width * 0.75f : UnityEngine.Screen.width * 0.25f;
            Input.mousePosition = new Vector3(x, UnityEngine.Screen.height / 2f, 0);
            Input.ButtonDown[0] = Input.Button[0] = true; Input.touchCount = 1;
            Engine.Frame();
            Input.Button[0] = false; Input.ButtonUp[0] = true; Input.touchCount = 0;
            Engine.Frame();
        }

        /// <summary>Calls a handler or a Button's onClick on the active component named by "Type.member" or "Type[i].member".</summary>
        public static void Click(string target, params string[] args)
        {
            int dot = target.LastIndexOf('.');
            string member = target.Substring(dot + 1);
            MonoBehaviour mb = Component(target.Substring(0, dot));
            for (Type t = mb.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(member, all | BindingFlags.DeclaredOnly);
                object value = field?.GetValue(mb);
                // The button is the field's object, or the first one inside it (a group of buttons).
                GameObject holder = (value as Component)?.gameObject ?? value as GameObject;
                Button button = holder?.GetComponent<Button>() ?? (args.Length == 1 && holder != null
                    ? holder.GetComponentsInChildren<Button>()[int.Parse(args[0])] : holder?.GetComponentInChildren<Button>());
                if (button != null)
                {
                    // A touch misses a button that the game hides or greys out.
                    if (!button.gameObject.activeInHierarchy || !button.interactable)
                        throw new InvalidOperationException(target + " is hidden or not interactable: the tap misses it");
                    button.onClick.Invoke();
                    return;
                }
                MethodInfo method = t.GetMethods(all | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == member && m.GetParameters().Length == args.Length);
                if (method != null)
                {
                    object[] values = method.GetParameters().Select((p, i) => Convert.ChangeType(args[i], p.ParameterType, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                    method.Invoke(method.IsStatic ? null : mb, values);
                    return;
                }
            }
            throw new InvalidOperationException(mb.GetType().Name + " has no handler or button " + member);
        }

        const BindingFlags all = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>The active component named by "Type" or "Type[i]" (the i-th one).</summary>
        static MonoBehaviour Component(string typeName)
        {
            int index = 0;
            if (typeName.EndsWith("]"))
            {
                int open = typeName.IndexOf('[');
                index = int.Parse(typeName.Substring(open + 1, typeName.Length - open - 2));
                typeName = typeName.Substring(0, open);
            }
            MonoBehaviour[] found = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Where(m => m.GetType().Name == typeName).ToArray();
            if (found.Length <= index) throw new InvalidOperationException("no active " + typeName + (index > 0 ? "[" + index + "]" : ""));
            return found[index];
        }

        /// <summary>Drags the Slider field "Type.field" to a value, or turns its Toggle on or off: its onValueChanged
        /// runs, as a touch's does.</summary>
        static void Set(string target, string value)
        {
            int dot = target.LastIndexOf('.');
            MonoBehaviour mb = Component(target.Substring(0, dot));
            object control = mb.GetType().GetField(target.Substring(dot + 1), all)?.GetValue(mb);
            if (control is Slider slider) slider.value = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
            else if (control is Toggle toggle) toggle.isOn = value == "on";
            else throw new InvalidOperationException(target + " is no Slider or Toggle");
        }

        void Screen()
        {
            for (int i = 0; i < SceneManager.sceneCount; i++) output.WriteLine("scene: " + SceneManager.GetSceneAt(i).name);
            foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
                if (text.text.Length > 0) output.WriteLine(Path(text.transform) + ": " + text.text.Replace("\n", " / "));
            // Signs in the 3D scene, such as the finish line's, are TextMeshes.
            foreach (TextMesh text in UnityEngine.Object.FindObjectsOfType<TextMesh>())
                if (text.text.Length > 0) output.WriteLine(Path(text.transform) + ": " + text.text.Replace("\n", " / "));
            foreach (AudioSource audio in UnityEngine.Object.FindObjectsOfType<AudioSource>())
                if (audio.isPlaying) output.WriteLine("sound: " + audio.clip.name + " on " + Path(audio.transform));
        }

        /// <summary>The player opens a push notification: its JSON data, then its text.</summary>
        static void Notify(string rest)
        {
            int end = rest.LastIndexOf('}') + 1;
            var data = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, object>>(rest.Substring(0, end));
            OneSignal.DeliverNotificationOpened(rest.Substring(end).Trim(), data);
        }

        static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
    }
}
