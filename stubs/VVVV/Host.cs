// Stand-in for vvvv's host side: the spreads behind the pins, a node host that makes a node and
// evaluates it, and a DX9 renderer that drives connected layers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using SlimDX.Direct3D9;
using VVVV.PluginInterfaces.V1;
using VVVV.PluginInterfaces.V2;
using VVVV.PluginInterfaces.V2.EX9;
using VVVV.Utils.VColor;

namespace VVVV.Hosting
{
    public interface IPin
    {
        int SliceCount { get; }
        void Set(string[] slices);
        void Done(bool bang);
    }

    public class Spread<T> : IDiffSpread<T>, IPin
    {
        readonly List<T> FSlices = new List<T>();

        public Spread(object value) { FSlices.Add(value is T v ? v : default); }

        public bool IsChanged { get; private set; } = true;

        public int SliceCount
        {
            get => FSlices.Count;
            set
            {
                FSlices.RemoveRange(Math.Min(value, FSlices.Count), Math.Max(FSlices.Count - value, 0));
                FSlices.AddRange(new T[Math.Max(value - FSlices.Count, 0)]);
            }
        }

        public T this[int index]
        {
            get => FSlices[(index % SliceCount + SliceCount) % SliceCount];
            set => FSlices[(index % SliceCount + SliceCount) % SliceCount] = value;
        }

        public void Set(string[] slices)
        {
            FSlices.Clear();
            FSlices.AddRange(slices.Select(s => (T)NodeHost.Parse(typeof(T), s)));
            IsChanged = true;
        }

        public void Done(bool bang)
        {
            IsChanged = false;
            if (bang)
                CollectionsMarshal.AsSpan(FSlices).Clear();
        }

        public override string ToString() =>
            string.Join(" | ", FSlices.Select(v => v is bool b ? (b ? "1" : "0") : Convert.ToString(v, CultureInfo.InvariantCulture)));
    }

    public class NodeHost : IPluginHost2
    {
        static int GID;
        readonly int FID = ++GID;
        readonly Dictionary<string, (FieldInfo Field, InputAttribute Input)> FPins = new();

        public readonly object Node;
        public readonly string Name;

        // A pin's value from its text: bool 1/0, enum by entry name, colour "r g b a", numbers in invariant culture.
        public static object Parse(Type type, object value)
        {
            if (value is double[] c)
                return new RGBAColor(c[0], c[1], c[2], c[3]);
            string s = Convert.ToString(value, CultureInfo.InvariantCulture).Trim();
            if (type == typeof(bool))
                return s == "1";
            if (type.IsEnum)
                return Enum.Parse(type, s);
            if (type == typeof(RGBAColor))
                return Parse(type, s.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray());
            if (type != typeof(string) && !type.IsValueType)
                return null;
            return Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
        }

        public NodeHost(Type type)
        {
            var constructor = type.GetConstructors()[0];
            // Every constructor parameter receives this host, whatever its declared type, whereas
            // vvvv fills each imported parameter with its own service.
            Node = constructor.Invoke(constructor.GetParameters().Select(p => (object)this).ToArray());
            Name = type.GetCustomAttribute<PluginInfoAttribute>().Name;
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
            {
                var pin = field.GetCustomAttribute<PinAttribute>();
                if (pin == null)
                    continue;
                var t = field.FieldType.GetGenericArguments()[0];
                var input = pin as InputAttribute;
                object value = input == null ? null : Parse(t, input.DefaultString ?? input.DefaultEnumEntry ?? (object)input.DefaultColor ?? (t == typeof(string) ? "" : input.DefaultValue));
                field.SetValue(Node, Activator.CreateInstance(typeof(Spread<>).MakeGenericType(t), value));
                FPins[pin.Name] = (field, input);
            }
        }

        public int GetID() => FID;

        public object this[string pin] => FPins[pin].Field.GetValue(Node);

        public IEnumerable<string> Outputs => FPins.Where(p => p.Value.Input == null).Select(p => Name + " " + p.Key + " = " + this[p.Key]);

        public void Set(string pin, params string[] slices) => ((IPin)this[pin]).Set(slices);

        // Hands an output's spread to another node's input, as a link does.
        public void Link(string output, NodeHost to, string input) => to.FPins[input].Field.SetValue(to.Node, this[output]);

        public void Evaluate()
        {
            ((IPluginEvaluate)Node).Evaluate(FPins.Values.Where(p => p.Input != null).Max(p => ((IPin)p.Field.GetValue(Node)).SliceCount));
            // Clearing IsChanged here also clears it on spreads shared by Link, so a node
            // evaluated later in the same frame sees them as unchanged, unlike vvvv, where an
            // input reports a change its upstream output made that frame.
            foreach (var p in FPins.Values)
                ((IPin)p.Field.GetValue(Node)).Done(p.Input != null && p.Input.IsBang);
        }

        public void Delete() => (Node as IDisposable)?.Dispose();
    }

    public class Renderer
    {
        readonly Device FDevice = new Device();
        readonly List<ILayer> FLayers = new List<ILayer>();

        public void Connect(ILayer layer) => FLayers.Add(layer);

        public void Disconnect(ILayer layer)
        {
            if (FLayers.Remove(layer))
                layer.Disconnect();
        }

        // One frame: evaluate the nodes, then render every connected layer.
        public void Frame(params NodeHost[] nodes)
        {
            // Every layer receives the same device object, which is never lost or reset, unlike a
            // real Direct3D9 device.
            foreach (var node in nodes)
                node.Evaluate();
            foreach (var layer in FLayers)
                layer.Frame(FDevice);
        }
    }
}
