// Stand-in for the parts of vvvv's plug-in interface and utilities that the plug-in calls.
using System;

namespace VVVV.PluginInterfaces.V1
{
    public class PluginInfoAttribute : Attribute
    {
        public string Name, Category, Help, Tags, Author;
    }

    public interface IPluginEvaluate
    {
        void Evaluate(int SpreadMax);
    }

    public interface IPluginHost
    {
    }

    public enum PinVisibility
    {
        True,
        OnlyInspector
    }
}

namespace VVVV.PluginInterfaces.V2
{
    using VVVV.PluginInterfaces.V1;

    public interface ISpread<T>
    {
        T this[int index] { get; set; }
        int SliceCount { get; set; }
    }

    public interface IDiffSpread<T> : ISpread<T>
    {
        bool IsChanged { get; }
    }

    public interface IPluginHost2 : IPluginHost
    {
        int GetID();
    }

    public class PinAttribute : Attribute
    {
        public PinAttribute(string name) { Name = name; }
        public string Name;
        public bool IsSingle;
        public PinVisibility Visibility;
    }

    public class InputAttribute : PinAttribute
    {
        public InputAttribute(string name) : base(name) { }
        public double DefaultValue;
        public string DefaultString, DefaultEnumEntry;
        public double[] DefaultColor;
        public bool IsBang;
    }

    public class OutputAttribute : PinAttribute
    {
        public OutputAttribute(string name) : base(name) { }
    }
}

namespace VVVV.PluginInterfaces.V2.EX9
{
    using SlimDX.Direct3D9;
    using VVVV.PluginInterfaces.V1;

    public class DeviceData
    {
    }

    // What the renderer drives of a layer, in vvvv's order.
    public interface ILayer
    {
        void Frame(Device device);
        void Disconnect();
    }

    public abstract class DXLayerOutPluginBase<T> : ILayer where T : DeviceData
    {
        T FData;
        int FFrame;

        protected DXLayerOutPluginBase(IPluginHost host, bool a, bool b) { }

        public abstract T CreateDeviceData(Device device);
        public abstract void UpdateDeviceData(T deviceData);
        public abstract void DestroyDeviceData(T deviceData, bool OnlyUnManaged);
        public abstract void Render(Device device, T deviceData);
        public virtual void Dispose() { }

        /// <summary>
        /// The stub's device is never lost, so DestroyDeviceData runs only from Disconnect and only
        /// with OnlyUnManaged false; vvvv also calls it with true when the device is lost.
        /// </summary>
        void ILayer.Frame(Device device)
        {
            if (FFrame == 0)
                FData = CreateDeviceData(device);
            else if (FFrame == 1)
                UpdateDeviceData(FData);
            FFrame = Math.Min(FFrame + 1, 2);
            Render(device, FData);
        }

        void ILayer.Disconnect()
        {
            DestroyDeviceData(FData, false);
            FFrame = 0;
        }
    }
}

namespace VVVV.Core.Logging
{
    public interface ILogger
    {
    }
}

namespace VVVV.Utils.VColor
{
    using System.Globalization;

    public struct RGBAColor
    {
        public double R, G, B, A;
        public RGBAColor(double r, double g, double b, double a) { R = r; G = g; B = b; A = a; }
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0:0.###} {1:0.###} {2:0.###} {3:0.###}", R, G, B, A);
    }
}

namespace VVVV.Utils.VMath
{
    public struct Vector3D
    {
        public double x, y, z;
        public Vector3D(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
        public override string ToString() => FormattableString.Invariant($"{x} {y} {z}");
    }

    public struct Vector4D
    {
        public double x, y, z, w;
        public Vector4D(double x, double y, double z, double w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public override string ToString() => FormattableString.Invariant($"{x} {y} {z} {w}");
    }
}
