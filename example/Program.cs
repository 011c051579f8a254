/*
 * Main starts the portal with the two arguments and gives the portal's login and current-result
 * URLs to the scene builders. It then loops: one engine step, then at most one queued command.
 * Console lines come from a background thread through a blocking queue, so the loop waits on input
 * no more than 10 ms at a time. It stops when the host's quitRequested is set, or when input has
 * ended and every queued line has run; the portal is then disposed and Main returns 0.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Text;
using System.Threading;
using Portal;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The start: plays the engine's part. It runs the portal stand-in with the account given on its command line,
// loads LoginScene, runs the frames in real time and takes typed commands, one a line:
//   type NAME TEXT | click NAME | wait SECONDS | show
public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length != 2)
        {
            Console.WriteLine("Usage: dotnet run --project example -- LOGIN PASSWORD");
            return 2;
        }

        using (PortalServer portal = new PortalServer(args[0], args[1]))
        {
            portal.Start();
            // The API paths are appended to Url with no slash between, so Url has to end in one.
            Scenes.Register(portal.Url + "api/auth/login", portal.Url + "api/agent/result/current");

            BlockingCollection<string> commands = new BlockingCollection<string>();
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    commands.Add(line);
                commands.CompleteAdding();
            });
            reader.IsBackground = true;
            reader.Start();

            SceneManager.LoadScene("LoginScene");
            EngineHost.Step();

            // IsCompleted needs both CompleteAdding and an empty queue, so lines typed before the
            // end of input still run.
            while (!EngineHost.quitRequested && !commands.IsCompleted)
            {
                EngineHost.Step();

                string command;
                if (commands.TryTake(out command, 10))
                    Run(command);
            }
        }

        return 0;
    }

    static void Run(string command)
    {
        // A count of three keeps the spaces inside TEXT: type inputUser my name gives type,
        // inputUser and my name. Empty entries are kept, so two spaces after click pass an empty
        // name.
        string[] words = command.Trim().Split(' ', 3);

        // A verb without its argument counts as unknown and a blank line does nothing; a wait
        // value that is not a number throws out of Run and ends the program.
        if (words[0] == "type" && words.Length > 1)
            EngineHost.Type(words[1], words.Length > 2 ? words[2] : "");
        else if (words[0] == "click" && words.Length > 1)
            EngineHost.Click(words[1]);
        else if (words[0] == "wait" && words.Length > 1)
            EngineHost.RunFor(float.Parse(words[1], CultureInfo.InvariantCulture));
        else if (words[0] == "show")
            Show();
        else if (words[0] != "")
            Console.WriteLine("Unknown command: " + command);
    }

    static void Show()
    {
        foreach (GameObject go in EngineHost.Objects)
        {
            if (!go.activeInHierarchy)
                continue;

            StringBuilder line = new StringBuilder("  " + go.name);

            Text text = go.GetComponent<Text>();
            if (text != null)
                line.Append(" text=\"" + text.text + "\"");

            InputField input = go.GetComponent<InputField>();
            if (input != null)
                line.Append(" input=\"" + input.text + "\"");

            Toggle toggle = go.GetComponent<Toggle>();
            if (toggle != null)
                line.Append(" on=" + toggle.isOn);

            Selectable selectable = go.GetComponent<Selectable>();
            if (selectable != null)
                line.Append(" interactable=" + selectable.interactable);

            Image image = go.GetComponent<Image>();
            if (image != null && image.sprite != null)
                line.Append(" sprite=" + image.sprite.name);

            SpriteRenderer spriteRenderer = go.GetComponent<SpriteRenderer>();
            if (spriteRenderer != null && spriteRenderer.sprite != null)
                line.Append(" sprite=" + spriteRenderer.sprite.name);

            WheelSpinner wheel = go.GetComponent<WheelSpinner>();
            if (wheel != null && wheel.wheelTransform != null)
                line.Append(" angle=" + wheel.wheelTransform.localEulerAngles.z.ToString("0.0"));

            WorldReelSlider slider = go.GetComponent<WorldReelSlider>();
            if (slider != null && slider.strip != null)
                line.Append(" strip=" + slider.strip.localPosition);

            Console.WriteLine(line);
        }
    }
}
