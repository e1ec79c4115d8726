/*
 * Runs the game from text commands. Start resets the Player, fixes a 1280 by 800 window, builds
 * the Scene and lets it run briefly, and must come before Execute. Execute turns each line into
 * Player calls: frame steps, a key press, promo-code text or synthetic touches, while Look reports
 * the active page as lines of text. Time moves only through Player.Frame in steps of FrameTime, so
 * every command advances the game a whole number of frames. Ended becomes true on quit or once the
 * Player reports a quit request.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Assets.FenvilorLib.Unity3D.Application;
using Assets.FenvilorLib.Unity3D.NativePlugins;
using Assets.FenvilorLib.Unity3D.Popup;
using UnityEngine;
using UnityEngine.Host;

namespace Phonics.Example
{
    /// <summary> The host's part: the scene, the player loop and the typed commands. </summary>
    public class Host
    {
        /// <summary>
        /// One frame is a thirtieth of a second; Wait and Touch both step by this amount.
        /// </summary>
        public const float FrameTime = 1f / 30;

        public bool Ended { get; private set; }

        public Scene Scene { get; private set; }

        public void Start()
        {
            Player.Reset();
            // The dialog flag is cleared so a new run does not start with a dialog open.
            DesktopNativePlugin.PromoCodeDialogOpen = false;
            Screen.SetResolution(1280, 800, false);
            Scene = Scene.Build();
            Wait(0.2f);
        }

        public string Execute(string line)
        {
            // Splitting drops empty entries, so runs of spaces count as one and a blank line
            // returns nothing without touching the game.
            var words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return string.Empty;
            }
            // rest is every word after the command joined by single spaces, so tap paths and promo
            // codes may contain spaces.
            var rest = string.Join(" ", words.Skip(1).ToArray());
            // While the promo-code dialog is open, these four input commands are refused; look,
            // wait, code and quit still go through.
            if (DesktopNativePlugin.PromoCodeDialogOpen && new[] { "tap", "drag", "touch", "back" }.Contains(words[0]))
            {
                return "the promo-code dialog is open: type code TEXT";
            }
            string output;
            switch (words[0])
            {
                case "look":
                    output = Look();
                    break;
                case "tap":
                    output = Drag(rest, 0, 0);
                    break;
                case "drag":
                    if (words.Length < 4)
                    {
                        output = "drag takes PATH DX DY";
                        break;
                    }
                    // The last two words are DX and DY and everything between the command and them
                    // is the path, so "drag A B 10 -5" drags path "A B" by (10, -5).
                    output = Drag(string.Join(" ", words.Skip(1).Take(words.Length - 3).ToArray()), Number(words[words.Length - 2]), Number(words[words.Length - 1]));
                    break;
                case "touch":
                    if (words.Length < 3)
                    {
                        output = "touch takes X Y";
                        break;
                    }
                    Touch(new Vector2(Number(words[1]), Number(words[2])), Vector2.zero);
                    output = string.Empty;
                    break;
                case "wait":
                    Wait(Number(rest));
                    output = string.Empty;
                    break;
                case "back":
                    Player.PressKey(KeyCode.Escape);
                    // One frame after the key press lets the game see Escape.
                    Player.Frame(FrameTime);
                    output = string.Empty;
                    break;
                case "code":
                    // Empty output means the dialog is open; only then is the code typed and 0.1
                    // seconds of frames run.
                    output = DesktopNativePlugin.PromoCodeDialogOpen ? string.Empty : "the promo-code dialog is not open";
                    if (output.Length == 0)
                    {
                        DesktopNativePlugin.TypePromoCode(rest);
                        Wait(0.1f);
                    }
                    break;
                case "quit":
                    Ended = true;
                    output = string.Empty;
                    break;
                default:
                    output = "unknown command: " + words[0];
                    break;
            }
            // Checked after every command, so a quit from any command ends the host, adding its
            // notice on a new line when there was other output.
            if (Player.QuitRequested && !Ended)
            {
                Ended = true;
                output += (output.Length > 0 ? "\n" : string.Empty) + "the game quit";
            }
            return output;
        }

        public void Wait(float seconds)
        {
            // The frame count is rounded up, so any positive fraction of a frame still runs one
            // frame; zero or negative seconds run none, and the loop stops early once the game
            // asks to quit.
            for (var frames = (int)Math.Ceiling(seconds / FrameTime); frames > 0 && !Player.QuitRequested; frames--)
            {
                Player.Frame(FrameTime);
            }
        }

        private static float Number(string text)
        {
            // Invariant culture makes "0.5" parse the same on every machine; text that is not a
            // number, including an empty wait argument, throws FormatException out of Execute.
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        /// <summary> A finger down on the object at PATH, moved by DX,DY (none for a tap), and up. </summary>
        private string Drag(string path, float dx, float dy)
        {
            // If no object matches the path, nothing is touched.
            var target = Player.Find(path);
            if (target == null)
            {
                return "nothing at " + path;
            }
            Touch(ScreenPoint(target), new Vector2(dx, dy));
            return string.Empty;
        }

        /// <summary> A finger down at a point, moved by delta over a few frames, and up. </summary>
        private void Touch(Vector2 start, Vector2 delta)
        {
            // A tap is two frames, Began then Ended at the start point; a nonzero delta adds six
            // Moved frames, each moving a sixth of the delta, so (120, 0) steps by 20.
            const int steps = 6;
            Player.SetTouches(new Touch { fingerId = 0, position = start, phase = TouchPhase.Began });
            Player.Frame(FrameTime);
            var position = start;
            if (delta.magnitude > 0)
            {
                for (var i = 0; i < steps; i++)
                {
                    position += delta / steps;
                    Player.SetTouches(new Touch { fingerId = 0, position = position, deltaPosition = delta / steps, phase = TouchPhase.Moved });
                    Player.Frame(FrameTime);
                }
            }
            // Ended is sent at the last moved position, which is start plus delta.
            Player.SetTouches(new Touch { fingerId = 0, position = position, phase = TouchPhase.Ended });
            Player.Frame(FrameTime);
        }

        private static Vector2 ScreenPoint(GameObject target)
        {
            var box = target.GetComponent<BoxCollider>();
            var box2D = target.GetComponent<Collider2D>();
            // Preference order: a 3D BoxCollider's centre, then any Collider2D's centre, then the
            // object's own position, projected through the UI camera into screen pixels.
            var world = box != null ? box.bounds.center : (box2D != null ? box2D.bounds.center : target.transform.position);
            return UICamera.mainCamera.WorldToScreenPoint(world);
        }

        /// <summary> The active page, its pop-ups, the visible widgets, the running animators and what was played since the last look. </summary>
        public string Look()
        {
            var text = new StringBuilder();
            var page = ApplicationBase.NavigationController.ActivPage();
            text.AppendLine("page: " + (page != null ? page.name : "none"));
            if (page != null)
            {
                foreach (var popUp in page.gameObject.GetComponentsInChildren<PopUpBase>())
                {
                    text.AppendLine("pop-up: " + popUp.name);
                }
                Describe(page.gameObject, page.name, text);
            }
            foreach (var record in Player.TakeLog())
            {
                text.AppendLine(record);
            }
            // TrimEnd drops the final newline left by AppendLine.
            return text.ToString().TrimEnd();
        }

        private static void Describe(GameObject go, string path, StringBuilder text)
        {
            // An inactive object hides its whole subtree, so returning here skips all its
            // children.
            if (!go.activeInHierarchy)
            {
                return;
            }
            var animator = go.GetComponent<Animator>();
            if (animator != null && animator.enabled)
            {
                text.AppendLine("animator " + path + ": on");
            }
            var cube = go.GetComponent<Assets.Scripts.Pages.Cube3D>();
            if (cube != null)
            {
                text.AppendLine("cube " + path + ": " + cube.GetVisibleFace().Name);
            }
            foreach (var widget in go.GetComponents<UIWidget>())
            {
                var screen = UICamera.mainCamera.WorldToScreenPoint(widget.transform.position);
                // Disabled widgets, fully transparent ones and those whose pivot projects outside
                // the window are skipped; only the pivot point is tested, not the widget's extent.
                if (!widget.enabled || widget.alpha <= 0 || screen.x < 0 || screen.y < 0 || screen.x > Screen.width || screen.y > Screen.height)
                {
                    continue;
                }
                var label = widget as UILabel;
                var sprite = widget as UISprite;
                var texture = widget as UITexture;
                // A widget gives at most one line: label text first, then a sprite name, then a
                // texture name; an empty label, an unnamed sprite or a texture without a texture
                // gives none.
                if (label != null && label.text.Length > 0)
                {
                    text.AppendLine("label " + path + ": " + label.text);
                }
                else if (sprite != null && !string.IsNullOrEmpty(sprite.spriteName))
                {
                    text.AppendLine("sprite " + path + ": " + sprite.spriteName);
                }
                else if (texture != null && texture.mainTexture != null)
                {
                    text.AppendLine("texture " + path + ": " + texture.mainTexture.name);
                }
            }
            for (var i = 0; i < go.transform.childCount; i++)
            {
                var child = go.transform.GetChild(i).gameObject;
                // Paths join object names with slashes from the page name down, as in
                // "WackMolePage/Hole1/Mole1".
                Describe(child, path + "/" + child.name, text);
            }
        }
    }
}
