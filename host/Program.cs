// Host program, not part of the game: it plays the engine's part, starting the boot scene the Unity editor would have saved and feeding it typed input.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using Milelix.Rpg;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Milelix.Host
{
    /// <summary>
    /// Builds the boot scene, starts EntryPoint and runs the player loop at 50 frames per game second,
    /// driven by commands read from standard input.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Each frame advances game time by 1/50 = 0.02 seconds, and `run` turns seconds into
        /// frames with this same rate.
        /// </summary>
        private const int FramesPerSecond = 50;
        private const string Usage = "commands: run SECONDS | click TARGET | key KEY | axis NAME VALUE | show | quit";
        /// <summary>
        /// The only axis names the `axis` command accepts. The match is exact and case-sensitive
        /// because Array.IndexOf uses default string equality.
        /// </summary>
        private static readonly string[] Axes = { "Vertical", "Horizontal", "Mouse X", "Mouse Y", "Jump", "Fire1", "Fire2", "Fire3" };

        /// <summary>
        /// Returns 2 on bad arguments and 0 when input ends or `quit` is read. Commands are read
        /// one line at a time until then.
        /// </summary>
        public static int Main(string[] args)
        {
            var data = Directory.GetCurrentDirectory();
            // Anything other than a `--data DIR` pair is rejected, and so is a trailing `--data`
            // with no folder. A later `--data` overrides an earlier one.
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length)
                {
                    data = args[++i];
                }
                else
                {
                    Console.Error.WriteLine("usage: Milelix.Host [--data DIR]");
                    return 2;
                }
            }
            Start(data);

            // Piped input is echoed, so that a session reads as a transcript.
            var echo = Console.IsInputRedirected;
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                // Blank lines and lines starting with '#' are dropped before the echo, so they
                // never show up in the transcript.
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                if (echo)
                {
                    Console.WriteLine("> " + line);
                }
                if (line == "quit")
                {
                    break;
                }
                Execute(line);
            }
            return 0;
        }

        /// <summary>Builds the boot scene with the save folder at data and starts EntryPoint.</summary>
        public static void Start(string data)
        {
            // The folder is created first and its full path is stored, so a relative `--data` is
            // resolved against the working directory at startup.
            Directory.CreateDirectory(data);
            Application.persistentDataPath = Path.GetFullPath(data);

            var bootConfig = BootScene.Build();
            // Created inactive so that Awake runs with BootConfig already set.
            var entryPoint = new GameObject("EntryPoint");
            entryPoint.SetActive(false);
            entryPoint.AddComponent<EntryPoint>().BootConfig = bootConfig;
            // Activation goes through Guard, so an exception thrown while EntryPoint starts is
            // printed and the host still runs its first frame.
            Guard(() => EngineHost.Run(() => entryPoint.SetActive(true)));
            Run(1);
        }

        /// <summary>One typed command, as a user types it.</summary>
        public static void Execute(string line)
        {
            // The command is the text before the first space and is matched case-sensitively. The
            // rest, trimmed, is the argument.
            var space = line.IndexOf(' ');
            var command = space < 0 ? line : line.Substring(0, space);
            var argument = space < 0 ? "" : line.Substring(space + 1).Trim();
            switch (command)
            {
                case "run":
                    if (!float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds) || seconds < 0)
                    {
                        Error($"run needs a number of seconds, not '{argument}'");
                        return;
                    }
                    // Seconds are rounded to whole frames. For example, 1.5 gives 75 frames.
                    // Math.Round rounds halves to even, so 0.01 gives 0.5, which rounds to 0
                    // frames.
                    Run((int)Math.Round(seconds * FramesPerSecond));
                    return;
                case "click":
                    Click(argument);
                    return;
                case "key":
                    // Enum.TryParse also accepts numeric strings such as "999", even ones that
                    // name no KeyCode. The int.TryParse check turns those away, so only key names
                    // pass.
                    if (!Enum.TryParse(argument, true, out KeyCode key) || int.TryParse(argument, out _))
                    {
                        Error($"unknown key '{argument}'");
                        return;
                    }
                    Input.PressKey(key);
                    // One frame is run after the press. Axis values, by contrast, are only set and
                    // wait for the next `run`.
                    Run(1);
                    return;
                case "axis":
                    // The split is at the last space, so axis names that contain spaces still
                    // work. For example, "Mouse X 0.5" gives name "Mouse X" and value 0.5.
                    var cut = argument.LastIndexOf(' ');
                    var name = cut < 0 ? argument : argument.Substring(0, cut).Trim();
                    if (cut < 0 || Array.IndexOf(Axes, name) < 0
                        || !float.TryParse(argument.Substring(cut + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
                    {
                        Error($"axis needs one of {string.Join(", ", Axes)} and a value, not '{argument}'");
                        return;
                    }
                    Input.SetAxis(name, value);
                    return;
                case "show":
                    Show();
                    return;
                default:
                    Error($"unknown command '{command}'; {Usage}");
                    return;
            }
        }

        private static void Run(int frames)
        {
            for (var i = 0; i < frames; i++)
            {
                Guard(() => EngineHost.Step(1f / FramesPerSecond));
            }
        }

        // A click at TARGET: pointer down, up and click to the nearest handler at or above it, then one frame.
        private static void Click(string target)
        {
            if (Logic.UI == null)
            {
                Error("there is no UI");
                return;
            }
            // The whole target is tried first as a single name, so a name or text containing '/'
            // can still match. Only if that fails is it read as a path, such as "Menu/OK".
            var found = Find(Logic.UI.transform, new[] { target }, 0);
            if (found == null && target.Contains('/'))
            {
                found = Find(Logic.UI.transform, target.Split('/'), 0);
            }
            // Dropdown options are tried only when no object matched, so an object's name or text
            // wins over an option with the same wording.
            if (found == null && TryChooseOption(Logic.UI.transform, target))
            {
                Run(1);
                return;
            }
            if (found == null)
            {
                Error($"no active object named or showing '{target}'");
                return;
            }
            var handler = found;
            // The walk goes from the match up through its parents to the first object that takes
            // clicks. This lets a click on a label inside a button reach the button.
            while (handler != null && !TakesClicks(handler))
            {
                handler = handler.parent;
            }
            if (handler == null)
            {
                Error($"'{target}' takes no clicks");
                return;
            }
            // The components are collected once, before any handler runs.
            var components = handler.GetComponents<Component>();
            // The event position is the handler object's world x and y. No hit test is made.
            var eventData = new PointerEventData { position = new Vector2(handler.position.x, handler.position.y) };
            // Inside the loop, so that what the handlers await goes on in the loop.
            Guard(() => EngineHost.Run(() =>
            {
                // There are three separate passes, so every handler on the object gets pointer
                // down before any gets up, and every one gets up before any gets click. Live is
                // checked again on each call because an earlier handler may disable a later one.
                foreach (var component in components)
                {
                    if (Live(component) && component is IPointerDownHandler down)
                    {
                        down.OnPointerDown(eventData);
                    }
                }
                foreach (var component in components)
                {
                    if (Live(component) && component is IPointerUpHandler up)
                    {
                        up.OnPointerUp(eventData);
                    }
                }
                foreach (var component in components)
                {
                    if (Live(component) && component is IPointerClickHandler click)
                    {
                        click.OnPointerClick(eventData);
                    }
                    // A Button that handles the click itself already called onClick.
                    if (Live(component) && component is Button button && !(component is IPointerClickHandler))
                    {
                        button.onClick.Invoke();
                    }
                }
            }));
            Run(1);
        }

        // A dropdown's option, as the list it opens shows it: choosing one sets the dropdown's value.
        private static bool TryChooseOption(Transform scope, string text)
        {
            // The search is depth first in child order, skipping inactive children and everything
            // under them. Only the children of scope are checked, never scope itself. The first
            // dropdown with a case-insensitive option match wins.
            for (var i = 0; i < scope.childCount; i++)
            {
                var child = scope.GetChild(i);
                if (!child.gameObject.activeSelf)
                {
                    continue;
                }
                foreach (var dropdown in child.GetComponents<TMP_Dropdown>())
                {
                    var index = dropdown.options.FindIndex(x => string.Equals(x.text, text, StringComparison.OrdinalIgnoreCase));
                    // A disabled dropdown is passed over, and the search continues with its
                    // children and the later siblings.
                    if (Live(dropdown) && index >= 0)
                    {
                        // The value is set inside the loop, like a click, and Click then runs one
                        // frame.
                        Guard(() => EngineHost.Run(() => dropdown.value = index));
                        return true;
                    }
                }
                if (TryChooseOption(child, text))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool TakesClicks(Transform transform)
        {
            foreach (var component in transform.GetComponents<Component>())
            {
                // Any live pointer handler or Button is enough, even if it would not react to this
                // particular event.
                if (Live(component) && (component is IPointerDownHandler || component is IPointerUpHandler || component is IPointerClickHandler
                    || component is Button))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool Live(Component component)
        {
            // A null component does not count, and neither does a Behaviour that is disabled. A
            // component that is not a Behaviour counts whenever it is present.
            return component != null && (!(component is Behaviour behaviour) || behaviour.enabled);
        }

        // The first active object, depth first, matching path[index] with the rest of the path inside it.
        // The UI root's children are searched last first, as they are drawn: dialogs over screens.
        private static Transform Find(Transform scope, string[] path, int index)
        {
            var root = scope == Logic.UI.transform;
            for (var n = 0; n < scope.childCount; n++)
            {
                // Only at the UI root is the order reversed. With children A, B, C, the search
                // goes C, B, A, and deeper levels keep their normal order.
                var child = scope.GetChild(root ? scope.childCount - 1 - n : n);
                if (!child.gameObject.activeSelf)
                {
                    continue;
                }
                if (Matches(child, path[index].Trim()))
                {
                    // When the last path element matches, the child itself is the result.
                    // Otherwise the rest of the path is searched inside the child.
                    var found = index == path.Length - 1 ? child : Find(child, path, index + 1);
                    if (found != null)
                    {
                        return found;
                    }
                }
                // If a child matched but the rest of the path was not found inside it, its subtree
                // is still searched for path[index]. For ["Menu","OK"], a Menu without an OK is
                // passed over in favour of a deeper Menu that has one.
                var inside = Find(child, path, index);
                if (inside != null)
                {
                    return inside;
                }
            }
            return null;
        }

        // By name (a clone's too) or by a text the object shows.
        private static bool Matches(Transform transform, string name)
        {
            // Both comparisons ignore case. The caller trims the name, and the shown text is
            // trimmed here.
            if (string.Equals(transform.name, name, StringComparison.OrdinalIgnoreCase)
                || string.Equals(transform.name, name + "(Clone)", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            foreach (var text in transform.GetComponents<TMP_Text>())
            {
                // A disabled text component is ignored, and a null text is treated as empty.
                if (Live(text) && string.Equals((text.text ?? "").Trim(), name, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        // Every active object under the UI root, indented by depth, with the texts it shows.
        private static void Show()
        {
            if (Logic.UI == null)
            {
                Error("there is no UI");
                return;
            }
            var output = new StringBuilder();
            // The root itself is not printed, only what lies under it at depth 0 and below.
            Print(Logic.UI.transform, 0, output);
            Console.Write(output.ToString());
        }

        private static void Print(Transform parent, int depth, StringBuilder output)
        {
            // Children are printed in child order, not in the reversed order Find uses at the
            // root. Inactive objects are left out along with everything under them.
            for (var i = 0; i < parent.childCount; i++)
            {
                var child = parent.GetChild(i);
                if (!child.gameObject.activeSelf)
                {
                    continue;
                }
                output.Append(' ', depth * 2).Append(child.name);
                foreach (var text in child.GetComponents<TMP_Text>())
                {
                    if (Live(text))
                    {
                        // Carriage returns are removed, trailing newlines are trimmed, and inner
                        // newlines become a literal backslash-n, so each object stays on one line.
                        output.Append(" \"").Append((text.text ?? "").Replace("\r", "").TrimEnd('\n').Replace("\n", "\\n")).Append('"');
                    }
                }
                foreach (var dropdown in child.GetComponents<TMP_Dropdown>())
                {
                    // Every option is listed, and the one at the dropdown's value is marked with
                    // asterisks, as in [*Easy*]. The dropdown's enabled state is not checked here.
                    for (var option = 0; option < dropdown.options.Count; option++)
                    {
                        var chosen = option == dropdown.value;
                        output.Append(chosen ? " [*" : " [").Append(dropdown.options[option].text).Append(chosen ? "*]" : "]");
                    }
                }
                foreach (var image in child.GetComponents<Image>())
                {
                    // Only partial fills are shown, with at most two decimals, so 0.333 prints as
                    // fill=0.33.
                    if (Live(image) && image.fillAmount < 1)
                    {
                        output.Append(" fill=").Append(image.fillAmount.ToString("0.##", CultureInfo.InvariantCulture));
                    }
                }
                // Only the x scale is read and printed.
                if (child.localScale.x != 1)
                {
                    output.Append(" scale=").Append(child.localScale.x.ToString("0.##", CultureInfo.InvariantCulture));
                }
                output.AppendLine();
                Print(child, depth + 1, output);
            }
        }

        // The engine logs a script's exception and goes on; so does the host.
        private static void Guard(Action action)
        {
            try
            {
                // Each frame in Run is guarded on its own, so a frame that throws still lets the
                // rest of the requested frames run.
                action();
            }
            catch (Exception e)
            {
                Console.WriteLine("exception: " + e);
            }
        }

        private static void Error(string message)
        {
            // Errors go to standard output rather than standard error, so they stay in order with
            // the echoed commands in a transcript.
            Console.WriteLine("error: " + message);
        }
    }
}
