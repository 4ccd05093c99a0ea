/*
 * Drives a TweakBar node linked to a GetVariable node through the stub host, checking the Message
 * output, the per-type name lists, keyboard shortcuts and the values GetVariable reads back. The
 * fixture constructor links the nodes and runs two frames, so the layer has created and then
 * updated its device data before any test sets a pin. Bang and Key each set inputs and then run
 * one frame, so effects show only after that frame. ExampleTests instead runs the example host as
 * a separate process and checks drawn bars and mouse events in its standard output.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using VVVV.Hosting;
using VVVV.Nodes;
using VVVV.PluginInterfaces.V2.EX9;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TweakBarNodes.Tests
{
    // A TweakBar node linked to a GetVariable node, its layer on a renderer, as vvvv joins them.
    public class TweakBarTests : IDisposable
    {
        readonly NodeHost FTweakBar = new NodeHost(typeof(TweakBarNode));
        readonly NodeHost FGetVariable = new NodeHost(typeof(GetVariableNode));
        readonly Renderer FRenderer = new Renderer();

        public TweakBarTests()
        {
            FTweakBar.Link("TweakBar Variables", FGetVariable, "TweakBar Variables");
            FRenderer.Connect((ILayer)FTweakBar.Node);
            Frame();
            Frame();
        }

        public void Dispose()
        {
            FRenderer.Disconnect((ILayer)FTweakBar.Node);
            FTweakBar.Delete();
        }

        void Frame() => FRenderer.Frame(FTweakBar, FGetVariable);

        /// <summary>
        /// Spreads wrap, so a single type or parameter slice applies to every name. The bang is
        /// reset to 0 after evaluation, so each call fires again.
        /// </summary>
        string Bang(string pin, string names, string types = "Double", string parameters = "")
        {
            FTweakBar.Set(pin + " Name", names.Split('|'));
            FTweakBar.Set("Add Type", types.Split('|'));
            FTweakBar.Set("Add Parameters", parameters.Split('|'));
            FTweakBar.Set(pin, "1");
            Frame();
            return FTweakBar["Message"].ToString();
        }

        string Key(params string[] codes)
        {
            FTweakBar.Set("KeyCode", codes);
            Frame();
            return FGetVariable["Integer"].ToString();
        }

        [Fact]
        public void AddListsEachVariableUnderItsType()
        {
            // The message names the last variable added.
            Assert.Equal("Add on successed", Bang("Add", "count|on", "Integer|Toggle"));
            Assert.Equal("count", FTweakBar["Integer Name"].ToString());
            Assert.Equal("on", FTweakBar["Toggle Name"].ToString());
        }

        [Fact]
        public void AddRefusesWhatAntTweakBarCannotTake()
        {
            // Refused: a duplicate name, an empty name on a value type, and a parameter token
            // without '='. A separator may have an empty name. Only the first speed stays in the
            // Double list.
            Bang("Add", "speed");
            Assert.Equal("speed already exists", Bang("Add", "speed"));
            Assert.Equal("Add Integer failed: empty name", Bang("Add", "", "Integer"));
            Assert.Equal("Add Separator successed", Bang("Add", "", "Separator"));
            Assert.Equal("bad definition: a token is not name=value", Bang("Add", "broken", "Double", "min"));
            Assert.Equal("speed", FTweakBar["Double Name"].ToString());

            // A single Toggle slice wraps over all 21 names. The last one fails because
            // UnmanagedClass holds 20 slots per type, so the list keeps 20.
            string names = string.Join("|", Enumerable.Range(0, 21).Select(i => "t" + i));
            Assert.Equal("Add t20 failed: Toggle is full", Bang("Add", names, "Toggle"));
            Assert.Equal(20, ((VVVV.PluginInterfaces.V2.ISpread<string>)FTweakBar["Toggle Name"]).SliceCount);
        }

        [Fact]
        public void DeletingANodeWhoseBarWasNeverCreatedLeavesTheOtherBar()
        {
            // A node that never rendered a frame is deleted while the fixture's node stays alive
            // and must still accept an Add.
            new NodeHost(typeof(TweakBarNode)).Delete();
            Assert.Equal("Add speed successed", Bang("Add", "speed"));
        }

        [Fact]
        public void RemoveTakesVariablesOff()
        {
            Bang("Add", "speed|angle");
            Assert.Equal("Remove speed successed", Bang("Remove", "speed"));
            Assert.Equal("angle", FTweakBar["Double Name"].ToString());
            Assert.Equal("ghost not found", Bang("Remove", "ghost"));
        }

        [Fact]
        public void KeyboardReachesTheBarsShortcuts()
        {
            Bang("Add", "count", "Integer", "keyincr=A keydecr=a");
            // GetVariable looks the variable up by the same name the TweakBar node listed.
            FGetVariable.Set("Integer Name", "count");
            // The two codes arrive together in one frame and raise count to 1; the single code
            // then lowers it back to 0.
            Assert.Equal("1", Key("16", "65"));
            Assert.Equal("0", Key("65"));
        }

        [Fact]
        public void GetVariableReadsEveryType()
        {
            string[] types = { "Toggle", "Integer", "Double", "String", "Color", "Direction", "Quaternion" };
            // The three parameter slices wrap over the seven types, so Double gets "keyincr=x
            // step=0.5", and Toggle, String and Quaternion get "key=t".
            Bang("Add", "on|count|speed|label|tint|heading|spin", string.Join("|", types), "key=t||keyincr=x step=0.5");
            foreach (var type in types)
                FGetVariable.Set(type + " Name", FTweakBar[type + " Name"].ToString(), "ghost");
            Key("84", "88");
            // After one frame with both key codes, the toggle is on and speed has risen by one 0.5
            // step. The other first slices are the starting values: direction 0 1 0 and colour and
            // quaternion 0 0 0 1.
            string[] values = { "1 | 0", "0 | 0", "0.5 | 0", " | ", "0 0 0 1 | 0 0 0 0", "0 1 0 | 0 0 0", "0 0 0 1 | 0 0 0 0" };
            Assert.Equal(values, types.Select(t => FGetVariable[t].ToString()));
        }
    }

    // What only the stand-in AntTweakBar draws or receives, read from the example host's output.
    public class ExampleTests
    {
        /// <summary>
        /// Standard input is closed so the host's read loop ends. All output is read before waiting
        /// for exit so a full pipe cannot block the child.
        /// </summary>
        static string Run(string patch)
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "example.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            using var process = Process.Start(start);
            process.StandardInput.Write(patch);
            process.StandardInput.Close();
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output;
        }

        [Fact]
        public void BarIsDrawnWithItsPinsWhileEnabledAndConnected()
        {
            string output = Run("TweakBar Title = Speeds\nTweakBar Color = 1 0 0 0.5\nTweakBar Text = Dark\nframe\nframe\n"
                + "TweakBar Title = Other\nTweakBar Text = Light\nframe\nTweakBar Enabled = 0\nframe\ndisconnect\nframe\n");
            // The colour 1 0 0 0.5 appears as 255 0 0 alpha 127, and the text name is lower-cased.
            Assert.Contains("bar 'Speeds' color 255 0 0 alpha 127 text dark\n", output);
            Assert.Contains("bar 'Other' color 255 0 0 alpha 127 text light\n", output);
            // Bar definitions appear once per title set. The draw count covers all five frames,
            // including the disabled and disconnected ones.
            Assert.Equal(2, output.Split("bar '").Length - 1);
            Assert.Equal(4, output.Split("TwDraw").Length - 1);
        }

        [Fact]
        public void MouseArrivesInPixelsOverTheWindowSize()
        {
            // Two frames run before the mouse moves so the layer has its device data. With a 640
            // by 480 window, XY 0.5 0.5 arrives as 480 120.
            string output = Run("TweakBar Window Size = 640 | 480\nframe\nframe\nTweakBar Mouse XY = 0.5 | 0.5\nTweakBar Mouse Button = 1\nframe\nTweakBar Mouse Button = 0\nframe\n");
            Assert.Contains("TwMouseMotion 480 120\nTwMouseButton pressed 1\n", output);
            Assert.Contains("TwMouseButton released 1\n", output);
        }
    }
}
