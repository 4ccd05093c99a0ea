namespace VVVV.DataTypes
{
    // The one block of unmanaged memory whose slots AntTweakBar reads and writes: 20 a type, strings of 64 bytes.
    unsafe struct UnmanagedClass
    {
        public fixed bool Toggle[20];
        public fixed int Integer[20];
        public fixed double Double[20];
        /// <summary>
        /// Slot i of a string starts at byte i * 64.
        /// </summary>
        public fixed sbyte String[20 * 64];
        public fixed float Color[20 * 4];
        public fixed double Direction[20 * 3];
        public fixed double Quaternion[20 * 4];
    }
}
