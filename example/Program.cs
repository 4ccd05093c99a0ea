// The example host: does vvvv's part for a patch of one TweakBar node linked to one GetVariable node,
// its layer on a renderer, driven by the patch file named on the command line or standard input.
using System;
using System.IO;
using System.Linq;
using VVVV.Hosting;
using VVVV.Nodes;
using VVVV.PluginInterfaces.V2.EX9;

var nodes = new[] { new NodeHost(typeof(TweakBarNode)), new NodeHost(typeof(GetVariableNode)) };
// Link hands over the output spread object itself, so GetVariable reads the very spread TweakBar
// writes.
nodes[0].Link("TweakBar Variables", nodes[1], "TweakBar Variables");
var layer = (ILayer)nodes[0].Node;
var renderer = new Renderer();
renderer.Connect(layer);

// The patch comes from the file named as the first argument, else from standard input, which is
// how the tests pipe one in.
var patch = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
for (string line; (line = patch.ReadLine()?.Trim()) != null; )
{
    if (line == "" || line.StartsWith("#"))
        continue;
    if (line == "frame")
    {
        renderer.Frame(nodes);
        foreach (var output in nodes.SelectMany(n => n.Outputs))
            Console.WriteLine(output);
    }
    else if (line == "disconnect")
        renderer.Disconnect(layer);
    else if (line == "connect")
        renderer.Connect(layer);
    else
    {
        // <Node> <Pin> = <slice> | <slice> ...
        string pin = line.Substring(0, line.IndexOf('=')).Trim();
        int space = pin.IndexOf(' ');
        // The first space splits node name from pin name, so a node name cannot hold a space;
        // slices are split on '|'.
        nodes.First(n => n.Name == pin.Substring(0, space)).Set(pin.Substring(space + 1), line.Substring(line.IndexOf('=') + 1).Split('|'));
    }
}
// Disconnecting first lets the layer destroy its device data before the nodes are deleted.
renderer.Disconnect(layer);
foreach (var node in nodes)
    node.Delete();
