/*
 * Carries out the host's stdin commands, one line at a time. Run splits the line into words,
 * dispatches on the first, and returns false only for quit. Most input commands run a frame after
 * they act, so their effect is in place before the next line is read.
 */
using System;
using System.Globalization;
using pumpkin.events;
using UnityEngine;

namespace FarmCubesHost
{
    /// <summary>
    /// The host's stdin commands. Input commands take effect on the frame they run.
    /// </summary>
    public static class Commands
    {
        /// <summary>Runs one command line; false once it was quit.</summary>
        public static bool Run(string line)
        {
            // A null separator splits on any whitespace and RemoveEmptyEntries drops the gaps
            // between runs of spaces, so a blank line yields no words and is ignored.
            string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return true;
            switch (words[0])
            {
                case "frames":
                    HeadlessPlayer.RunFrames(int.Parse(words[1]));
                    break;
                case "wait":
                    // Number parses with the invariant culture, so "0.5" reads the same whatever
                    // the machine's locale.
                    HeadlessPlayer.RunSeconds(Number(words[1]));
                    break;
                case "down":
                    // The press gets a frame before any release, so the game sees it held for a
                    // frame.
                    HeadlessPlayer.MouseDown(Number(words[1]), Number(words[2]));
                    HeadlessPlayer.RunFrame();
                    break;
                case "up":
                    HeadlessPlayer.MouseUp(Number(words[1]), Number(words[2]));
                    HeadlessPlayer.RunFrame();
                    break;
                case "tap":
                    // A tap is a down and an up on separate frames, two frames in all.
                    Run("down " + words[1] + " " + words[2]);
                    Run("up " + words[1] + " " + words[2]);
                    break;
                case "key":
                    // Matching ignores case: "space" and "Space" both give KeyCode.Space.
                    var key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1], true);
                    HeadlessPlayer.KeyDown(key);
                    HeadlessPlayer.RunFrame();
                    HeadlessPlayer.KeyUp(key);
                    HeadlessPlayer.RunFrame();
                    break;
                case "click":
                case "press":
                case "release":
                    // The path is everything after the command word, so unlike the words it may
                    // contain spaces.
                    string path = line.Trim().Substring(words[0].Length).Trim();
                    string type = words[0] == "click" ? MouseEvent.CLICK : words[0] == "press" ? MouseEvent.MOUSE_DOWN : MouseEvent.MOUSE_UP;
                    // Send returns null when the event was taken and a reason otherwise; a frame
                    // runs in both cases.
                    string refused = SwfInput.Send(path, type);
                    if (refused != null) Console.WriteLine(words[0] + " " + path + ": " + refused);
                    HeadlessPlayer.RunFrame();
                    break;
                case "screen":
                    // Prints without running a frame.
                    Console.Write(SwfInput.Screen());
                    break;
                case "gui":
                    Gui(line.Trim().Substring(3).Trim());
                    break;
                case "pause":
                    HeadlessPlayer.Pause(true);
                    break;
                case "resume":
                    HeadlessPlayer.Pause(false);
                    break;
                case "autoplay":
                    // With no argument, "" is passed, which fails to parse and reports no such
                    // level.
                    Autoplay.Run(words.Length > 1 ? words[1] : "");
                    break;
                case "quit":
                    return false;
                default:
                    Console.WriteLine("Unknown command: " + line);
                    break;
            }
            return true;
        }

        /// <summary>
        /// `gui LABEL` makes the GUI.Button of that label answer true at the next OnGUI; `gui text VALUE`
        /// types VALUE into the GUI.TextField drawn then. When nothing takes it, says what was drawn.
        /// </summary>
        static void Gui(string label)
        {
            // Quotes are trimmed from both ends, so `gui "Play"` presses the button labelled Play.
            label = label.Trim('"');
            bool typing = label.StartsWith("text ");
            // `gui text "abc"` types abc: the rest after "text " is trimmed and unquoted.
            if (typing) HeadlessPlayer.GuiTyped = label.Substring(5).Trim().Trim('"');
            else HeadlessPlayer.GuiPress = label;
            HeadlessPlayer.RunFrame();
            // The press or text is still set after the frame only when nothing drawn took it.
            if (HeadlessPlayer.GuiPress != null || HeadlessPlayer.GuiTyped != null)
                Console.WriteLine("gui " + label + ": " + (typing ? "no text field drawn" : "no such button drawn")
                    + "; buttons drawn: " + (HeadlessPlayer.GuiButtons.Count == 0 ? "none" : string.Join(", ", HeadlessPlayer.GuiButtons)));
            // Both are cleared, so a press nothing took does not carry into later frames.
            HeadlessPlayer.GuiPress = HeadlessPlayer.GuiTyped = null;
        }

        static float Number(string word)
        {
            return float.Parse(word, CultureInfo.InvariantCulture);
        }
    }
}
