/*
 * Declares P/Invoke bindings to the native AntTweakBar library, along with the few enum values the
 * node uses. Bars are handled only through TwBar pointers returned by TwNewBar. Names reach the
 * library either as raw sbyte pointers, which the caller allocates and frees, or as strings that
 * the runtime marshals.
 */
using System.Runtime.InteropServices;

namespace AntTweakBar
{
	/// <summary>
	/// Empty struct used only as the target type of bar pointers; its layout is never read on the
	/// managed side.
	/// </summary>
	internal struct TwBar
	{
	}

	internal enum ETwGraphAPI
	{
		TW_DIRECT3D9 = 2
	}

	internal enum ETwKeys
	{
		TW_KEY_BACKSPACE = 8,
		TW_KEY_TAB = 9,
		TW_KEY_RETURN = 13,
		TW_KEY_PAUSE = 19,
		TW_KEY_ESCAPE = 27,
		TW_KEY_SPACE = 32,
		TW_KEY_UP = 273,
		TW_KEY_DOWN = 274,
		TW_KEY_RIGHT = 275,
		TW_KEY_LEFT = 276,
		TW_KEY_INSERT = 277,
		TW_KEY_HOME = 278,
		TW_KEY_END = 279,
		TW_KEY_PAGE_UP = 280,
		TW_KEY_PAGE_DOWN = 281,
		TW_KEY_F1 = 282,
		TW_KEY_F2 = 283,
		TW_KEY_F3 = 284,
		TW_KEY_F4 = 285,
		TW_KEY_F5 = 286,
		TW_KEY_F6 = 287,
		TW_KEY_F7 = 288,
		TW_KEY_F8 = 289,
		TW_KEY_F9 = 290,
		TW_KEY_F10 = 291,
		TW_KEY_F11 = 292,
		TW_KEY_F12 = 293,
		TW_KEY_F13 = 294,
		TW_KEY_F14 = 295,
		TW_KEY_F15 = 296
	}

	internal enum ETwType
	{
		TW_TYPE_BOOLCPP = 1,
		TW_TYPE_INT32 = 10,
		TW_TYPE_DOUBLE = 13,
		TW_TYPE_COLOR4F = 16,
		TW_TYPE_QUAT4D = 20,
		TW_TYPE_DIR3D = 22,
		/// <summary>
		/// Encodes a fixed-capacity C string type as the base value plus a buffer size of 64.
		/// </summary>
		TW_TYPE_CSSTRING_64 = 0x30000000 + 64	// TW_TYPE_CSSTRING(64)
	}

	internal enum ETwParamValueType
	{
		TW_PARAM_INT32 = 0,
		TW_PARAM_CSTRING = 3
	}

	internal enum ETwMouseAction
	{
		TW_MOUSE_RELEASED = 0,
		TW_MOUSE_PRESSED = 1
	}

	internal enum ETwMouseButtonID
	{
		TW_MOUSE_LEFT = 1
	}

	internal static unsafe class NativeMethods
	{
		private const string DllName = "AntTweakBar.dll";

		[DllImport(DllName)]
		public static extern int TwInit(ETwGraphAPI graphAPI, void* device);

		[DllImport(DllName)]
		public static extern int TwTerminate();

		[DllImport(DllName)]
		public static extern int TwDraw();

		[DllImport(DllName)]
		public static extern int TwWindowSize(int width, int height);

		[DllImport(DllName)]
		public static extern TwBar* TwNewBar(sbyte* barName);

		[DllImport(DllName)]
		public static extern int TwDeleteBar(TwBar* bar);

		[DllImport(DllName)]
		public static extern int TwRemoveVar(TwBar* bar, sbyte* name);

		[DllImport(DllName)]
		public static extern sbyte* TwGetLastError();

		[DllImport(DllName)]
		public static extern int TwKeyPressed(int key, int modifiers);

		/// <summary>
		/// The library keeps the var pointer and reads and writes the variable through it while the
		/// variable exists, so the memory behind it must stay in place until the variable is
		/// removed.
		/// </summary>
		[DllImport(DllName)]
		public static extern int TwAddVarRW(TwBar* bar, string name, ETwType type, void* var, string def);

		[DllImport(DllName)]
		public static extern int TwAddSeparator(TwBar* bar, string name, string def);

		/// <summary>
		/// inValues points to inValueCount items of the kind named by paramValueType; a null
		/// varName addresses the bar itself.
		/// </summary>
		[DllImport(DllName)]
		public static extern int TwSetParam(TwBar* bar, string varName, string paramName, ETwParamValueType paramValueType, uint inValueCount, void* inValues);

		[DllImport(DllName)]
		public static extern int TwMouseMotion(int mouseX, int mouseY);

		[DllImport(DllName)]
		public static extern int TwMouseButton(ETwMouseAction action, ETwMouseButtonID button);
	}
}
