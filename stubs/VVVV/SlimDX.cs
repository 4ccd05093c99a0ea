// Stand-in for the parts of SlimDX.Direct3D9 that the plug-in calls: no real device behind them.
using System;

namespace SlimDX.Direct3D9
{
    public class Device
    {
        public IntPtr ComPointer = new IntPtr(1);
    }

    public enum StateBlockType
    {
        All = 1
    }

    public class StateBlock : IDisposable
    {
        public StateBlock(Device device, StateBlockType type) { }
        public void Capture() { }
        public void Apply() { }
        public void Dispose() { }
    }
}
