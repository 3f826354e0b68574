// The example: plays the engine's part. It builds the scenes (Scenes.cs), starts Init, runs frames and
// reads one command a line from standard input: wait SECONDS, click NAME, drag X0 Y0 X1 Y1, pause,
// resume, show, quit. The data folder is the one GAME_DATA_PATH names.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class Program
    {
        public static void Main()
        {
            Scenes.Register();
            Host.Start();
            Host.Step();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var args = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (args.Length == 0)
                {
                    continue;
                }
                float F(int i) => float.Parse(args[i], CultureInfo.InvariantCulture);
                switch (args[0])
                {
                    case "wait":
                        Host.Wait(F(1));
                        break;
                    case "click":
                        var name = string.Join(" ", args.Skip(1));
                        Console.WriteLine(Click(name) ? $"clicked {name}" : $"no active button {name}");
                        Host.Step();
                        break;
                    case "drag":
                        Drag(new Vector2(F(1), F(2)), new Vector2(F(3), F(4)));
                        break;
                    case "pause":
                    case "resume":
                        Host.Pause(args[0] == "pause");
                        Host.Step();
                        break;
                    case "show":
                        Show();
                        break;
                    case "quit":
                        return;
                    default:
                        Console.WriteLine($"unknown command {args[0]}");
                        break;
                }
            }
        }

        /// <summary>
        /// A button by its object's name, else by the text on it (the stage tiles show their number).
        /// </summary>
        public static bool Click(string name)
        {
            if (Host.Click(name))
            {
                return true;
            }
            var button = Host.Objects().Select(x => x.GetComponent<Button>()).FirstOrDefault(x => x != null && x.GetComponentInChildren<Text>()?.text == name);
            return button != null && Host.Click(button.gameObject);
        }

        /// <summary>
        /// Press, move and release in screen pixels, a frame each.
        /// </summary>
        public static void Drag(Vector2 from, Vector2 to)
        {
            Host.SetPointer(from, true);
            Host.Step();
            Host.SetPointer(to, true);
            Host.Step();
            Host.SetPointer(to, false);
            Host.Step();
        }

        public static void Show()
        {
            foreach (var go in Host.Objects())
            {
                var p = go.transform.position;
                var line = $"{go.scene.name}: {go.name} ({p.x:0.00}, {p.y:0.00})";
                var text = go.GetComponent<Text>();
                if (text != null)
                {
                    line += $" text=\"{text.text}\"";
                }
                var image = go.GetComponent<Image>();
                if (image != null)
                {
                    line += $" image={(image.enabled ? "on" : "off")}:{image.sprite?.name}";
                }
                var button = go.GetComponent<Button>();
                if (button != null)
                {
                    line += $" button={(button.interactable ? "on" : "off")}";
                }
                var slider = go.GetComponent<Slider>();
                if (slider != null)
                {
                    line += $" slider={slider.value:0.00}";
                }
                var group = go.GetComponent<CanvasGroup>();
                if (group != null)
                {
                    line += $" group={group.alpha:0.00}";
                }
                var sprite = go.GetComponent<SpriteRenderer>();
                if (sprite != null)
                {
                    line += $" alpha={sprite.color.a:0.00}";
                }
                Console.WriteLine(line);
            }
            Console.WriteLine($"sent: {string.Join(", ", StubLog.Events)}");
            Console.WriteLine($"ads: {string.Join(", ", IronSource.Calls)}");
        }
    }
}
