// The start: does the engine's part. It loads the main scene and reads typed commands, one a line,
// until "quit" or the end of the input; either quits as Application.Quit does.
using System;
using System.Globalization;
using UnityEngine;

Host.LoadScene("Main");
string line;
while (!Host.Quitting && (line = Console.ReadLine()) != null)
{
    string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) continue;
    string arg = words.Length > 1 ? words[1] : "";
    switch (words[0])
    {
        case "wait": Host.Run(float.Parse(arg, CultureInfo.InvariantCulture)); break;
        case "click": Console.WriteLine(Host.Click(arg) ?? "clicked " + arg); Host.Frame(); break;
        case "key": Host.PressKey(Enum.Parse<KeyCode>(arg)); break;
        case "pause": Host.Pause(true); break;
        case "resume": Host.Pause(false); break;
        case "show": Console.Write(Host.Show()); break;
        case "quit": Application.Quit(); break;
        default: Console.WriteLine("unknown command: " + words[0]); break;
    }
}
Application.Quit();
