/*
 * Implements a vvvv DirectX 9 layer node that shows one AntTweakBar panel and lets patches add and
 * remove tweakable variables at run time. CreateDeviceData builds the bar, initializing the native
 * library for the first bar; UpdateDeviceData pushes its appearance and shows it; Render draws the
 * bars; DestroyDeviceData hides it again. Evaluate forwards mouse and keyboard input while
 * connected and handles the Add and Remove bangs, storing values in a TweakBarVariables object
 * whose slots the native library reads and writes through pointers. Static counters shared by all
 * node instances decide who initializes, draws and terminates the library, and who owns the shared
 * state block.
 */
#region usings
using System;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using VVVV.Core.Logging;
using VVVV.DataTypes;
using VVVV.PluginInterfaces.V1;
using VVVV.PluginInterfaces.V2;
using VVVV.PluginInterfaces.V2.EX9;
using VVVV.Utils.VColor;
using VVVV.Utils.VMath;

using SlimDX;
using SlimDX.Direct3D9;
#endregion usings

namespace VVVV.Nodes
{
	/// <summary>
	/// Ordinal order must match GTwTypes, which is indexed by the cast value; Separator is last and
	/// has no native type entry.
	/// </summary>
	internal enum TypeEnum
	{
		Toggle,
		Integer,
		Double,
		String,
		Color,
		Direction,
		Quaternion,
		Separator
	};
	
	
	
	internal enum TextEnum
	{
		Dark,
		Light
	};
	
	
	#region PluginInfo
	[PluginInfo(Name = "TweakBar", Category = "AntTweakBar", Help = "", Tags = "", Author = "evbefen")]
	#endregion PluginInfo
	public partial class TweakBarNode : DXLayerOutPluginBase<DeviceData>, IPluginEvaluate, System.IDisposable
	{
		#region fields & pins
		[Input("Mouse Button", IsSingle = true)]
		private IDiffSpread<bool> FMouseButton;
		
		/// <summary>
		/// Expects X and Y in the -1..1 range with Y pointing up; Evaluate converts them to pixels
		/// using Window Size.
		/// </summary>
		[Input("Mouse XY", DefaultValue = 0)]
		private IDiffSpread<double> FMouseXY;
		
		/// <summary>
		/// Slices are Win32 virtual-key codes; Shift, Control and Alt slices modify the next
		/// non-modifier slice.
		/// </summary>
		[Input("KeyCode")]
		private IDiffSpread<int> FKeyCode;
		
		/// <summary>
		/// Width and height in pixels; both must be positive to be applied.
		/// </summary>
		[Input("Window Size", DefaultValue = 0)]
		private IDiffSpread<int> FWindowSize;
		
		[Input("Title", IsSingle = true, DefaultString="TweakBar")]
		private IDiffSpread<string> FTitle;
		
		[Input("Color", IsSingle = true, DefaultColor = new double[]{0.06666666666666667, 0.42745098039215684, 0.5607843137254902, 0.25098039215686274})]
		private IDiffSpread<RGBAColor> FColor;
		
		[Input("Text", IsSingle = true, DefaultEnumEntry="Light")]
		private IDiffSpread<TextEnum> FText;
		
		/// <summary>
		/// Add Type, Add Name and Add Parameters are read slice by slice together when Add fires,
		/// and Add Parameters becomes the definition string of the new variable.
		/// </summary>
		[Input("Add Type", DefaultEnumEntry = "Double")]
		private ISpread<TypeEnum> FType;
		
		[Input("Add Name")]
		private IDiffSpread<string> FAddName;
		
		[Input("Add Parameters")]
		private ISpread<string> FAddParameters;
		
		[Input("Add", IsSingle = true, IsBang = true)]
		private ISpread<bool> FAdd;
		
		[Input("Remove Name")]
		private IDiffSpread<string> FRemoveName;
		
		[Input("Remove", IsSingle = true, IsBang = true)]
		private ISpread<bool> FRemove;
		
		[Input("Enabled", DefaultValue = 1, IsSingle = true)]
		private IDiffSpread<bool> FEnabled;
		
		/// <summary>
		/// Carries the same TweakBarVariables instance the native bar writes into; it is set when
		/// the bar is created.
		/// </summary>
		[Output("TweakBar Variables", IsSingle = true)]
		private ISpread<TweakBarVariables> FVariablesOutput;
		
		/// <summary>
		/// The seven name outputs list the user names currently held for each variable type and are
		/// refreshed after every Add or Remove.
		/// </summary>
		[Output("Toggle Name")]
		private ISpread<string> FToggleName;
		
		[Output("Integer Name")]
		private ISpread<string> FIntegerName;
		
		[Output("Double Name")]
		private ISpread<string> FDoubleName;
		
		[Output("String Name")]
		private ISpread<string> FStringName;
		
		[Output("Color Name")]
		private ISpread<string> FColorName;
		
		[Output("Direction Name")]
		private ISpread<string> FDirectionName;
		
		[Output("Quaternion Name")]
		private ISpread<string> FQuaternionName;
		
		/// <summary>
		/// Reports the outcome of the last init, add or remove call, including native error text on
		/// failure.
		/// </summary>
		[Output("Message", IsSingle = true, Visibility = PinVisibility.OnlyInspector)]
		private ISpread<string> FMessage;
		
		[Import()]
		private ILogger FLogger;
		
		/// <summary>
		/// Native handle of this node's bar, valid only while isCreated is true.
		/// </summary>
		unsafe AntTweakBar.TwBar *bar;
		TweakBarVariables FVariables;
		IPluginHost2 FHost;
		
		/// <summary>
		/// isConnected follows UpdateDeviceData and DestroyDeviceData; isCreated is set once the
		/// native bar exists and gates all bar edits in Evaluate.
		/// </summary>
		bool isConnected;
		bool isCreated;
		/// <summary>
		/// Static counters shared by every TweakBar node: created bars decide library init and
		/// termination, connected bars decide drawing and state-block lifetime, and the render
		/// counter picks which render call draws.
		/// </summary>
		public static int GCreatedBarCount;
		public static int GConnectedBarCount;
		public static int GRenderCounter;
		
		/// <summary>
		/// Set when the window size changes so that the next Render recaptures the device state.
		/// </summary>
		bool isSizeChanged;
		/// <summary>
		/// Device state captured before AntTweakBar draws and applied right after; shared by all
		/// nodes.
		/// </summary>
		public static StateBlock GBlock;
		
		/// <summary>
		/// Indexed by (int)TypeEnum, so entries must stay in the same order as Toggle through
		/// Quaternion.
		/// </summary>
		static readonly AntTweakBar.ETwType[] GTwTypes = {
			AntTweakBar.ETwType.TW_TYPE_BOOLCPP,
			AntTweakBar.ETwType.TW_TYPE_INT32,
			AntTweakBar.ETwType.TW_TYPE_DOUBLE,
			AntTweakBar.ETwType.TW_TYPE_CSSTRING_64,
			AntTweakBar.ETwType.TW_TYPE_COLOR4F,
			AntTweakBar.ETwType.TW_TYPE_DIR3D,
			AntTweakBar.ETwType.TW_TYPE_QUAT4D
		};
		#endregion fields & pins
		
		/// <summary>
		/// Only stores the host and creates the variable storage; the native bar is created later,
		/// once a device is available.
		/// </summary>
		[ImportingConstructor()]
		public TweakBarNode(IPluginHost2 host) : base((IPluginHost)host, false, false)
		{
			FHost = host;
			FVariables = new TweakBarVariables();
		}
		
		sealed public override void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				dispose();
			}
		}
		
		
		
		/// <summary>
		/// Clears all name outputs and variable entries first, then deletes the bar if one exists.
		/// The last bar to go terminates the library and resets the shared counters and state
		/// block, so a later node starts from scratch.
		/// </summary>
		unsafe void dispose() {
			UpdateAllNameList(-1);
			FVariables.ClearAllDictionary();
			if (!isCreated)
			{
				return;
			}
			
			AntTweakBar.NativeMethods.TwDeleteBar(bar);
			GCreatedBarCount--;
			if (GCreatedBarCount == 0)
			{
				AntTweakBar.NativeMethods.TwTerminate();
				GConnectedBarCount = 0;
				GRenderCounter = 0;
				if (GBlock != null)
				{
					GBlock.Dispose();
					GBlock = null;
				}
			}
		}
		
		void Destroy() {
		}
		
		public void Evaluate(int SpreadMax)
		{
			// Input is forwarded only while the bar is attached to a renderer.
			if (isConnected)
			{
				if (FMouseXY.IsChanged)
				{
					// Maps -1..1 to pixels: X 0 with width 400 gives 200, and Y 1 gives row 0 at
					// the top because Y is flipped.
					AntTweakBar.NativeMethods.TwMouseMotion((int)((FMouseXY[0] + 1) / 2 * FWindowSize[0]), (int)((1 - FMouseXY[1]) / 2 * FWindowSize[1]));
				}
				if (FMouseButton.IsChanged)
				{
					AntTweakBar.NativeMethods.TwMouseButton(FMouseButton[0] ? AntTweakBar.ETwMouseAction.TW_MOUSE_PRESSED : AntTweakBar.ETwMouseAction.TW_MOUSE_RELEASED, AntTweakBar.ETwMouseButtonID.TW_MOUSE_LEFT);
				}
				if (FKeyCode.IsChanged)
				{
					// Modifier keys build a mask that applies to the next real key and is then
					// reset: slices 0x10 then 0x41 send 'A' with Shift set, while 0x41 alone sends
					// 'a'.
					int modifiers = 0;
					for (int i = 0; i < FKeyCode.SliceCount; i++)
					{
						switch (FKeyCode[i])
						{
							case 0x10:	//VK_SHIFT, TW_KMOD_SHIFT for the next key
								modifiers |= 0x0003;
								break;
							case 0x11:	//VK_CONTROL, TW_KMOD_CTRL
								modifiers |= 0x00c0;
								break;
							case 0x12:	//VK_MENU, TW_KMOD_ALT
								modifiers |= 0x0100;
								break;
							default:
								CreateKeyEvent(FKeyCode[i], modifiers);
								modifiers = 0;
								break;
						}
					}
				}
			}
			
			// Everything below needs a native bar; if initialization failed, nothing is changed.
			if (!isCreated)
			{
				return;
			}
			// Flagging the change makes Render capture a fresh state block for the new size.
			if (FWindowSize.IsChanged && FWindowSize[0] > 0 && FWindowSize[1] > 0)
			{
				AntTweakBar.NativeMethods.TwWindowSize(FWindowSize[0], FWindowSize[1]);
				isSizeChanged = true;
			}
			if (FTitle.IsChanged)
			{
				SetTitle(FTitle[0]);
			}
			if (FColor.IsChanged)
			{
				SetColor(FColor[0]);
			}
			if (FText.IsChanged)
			{
				SetText(FText[0]);
			}
			// Visibility is only touched here while connected; UpdateDeviceData sets it on
			// connect.
			if (FEnabled.IsChanged && isConnected)
			{
				SetVisible(FEnabled[0] ? 1 : 0);
			}
			// Each add or remove bang processes every name slice and then rebuilds all name
			// outputs once.
			if (FAdd[0])
			{
				for (int i = 0; i < FAddName.SliceCount; i++)
				{
					AddVariable(FType[i], FAddName[i], FAddParameters[i]);
				}
				UpdateAllNameList(0);
			}
			if (FRemove[0])
			{
				for (int i = 0; i < FRemoveName.SliceCount; i++)
				{
					RemoveVariable(FRemoveName[i]);
				}
				UpdateAllNameList(0);
			}
		}
		
		/// <summary>
		/// Builds the native bar only on the first call for this node, so reconnecting reuses it;
		/// the state block is created once for all nodes.
		/// </summary>
		public override DeviceData CreateDeviceData(Device device)
		{
			unsafe
			{
				if (!isCreated)
				{
					UpdateAllNameList(-1);
					InitTweakBar(device);
					FVariablesOutput[0] = FVariables;
				}
				if (GBlock == null)
				{
					GBlock = new StateBlock(device, StateBlockType.All);
				}
				return new DeviceData();
			}
		}

		/// <summary>
		/// Applies the window size from the pin only when no other bar is connected. It then pushes
		/// title, color and text, shows the bar if Enabled, and counts it as connected.
		/// </summary>
		public override void UpdateDeviceData(DeviceData deviceData)
		{
			if (GConnectedBarCount == 0)
			{
				if (FWindowSize[0] > 0 && FWindowSize[1] > 0)
				{
					AntTweakBar.NativeMethods.TwWindowSize(FWindowSize[0], FWindowSize[1]);
				}
			}
			SetTitle(FTitle[0]);
			SetColor(FColor[0]);
			SetText(FText[0]);
			if (FEnabled[0])
			{
				SetVisible(1);
			}
			isConnected = true;
			GConnectedBarCount++;
		}
		
		/// <summary>
		/// Hides the bar and uncounts it; when no bar stays connected, the shared state block is
		/// released.
		/// </summary>
		public override void DestroyDeviceData(DeviceData deviceData, bool OnlyUnManaged)
		{
			SetVisible(0);
			isConnected = false;
			GConnectedBarCount--;
			if (GConnectedBarCount == 0)
			{
				if (GBlock != null)
				{
					GBlock.Dispose();
					GBlock = null;
				}
			}
		}

		/// <summary>
		/// The render call that finds the counter at 0 calls TwDraw, which draws every bar. With
		/// three connected bars the counter goes 0 (draw), 1, 2 and then wraps back to 0.
		/// </summary>
		public override void Render(Device device, DeviceData deviceData)
		{
			if (GConnectedBarCount == 0 || isSizeChanged)
			{
				// Recaptures when nothing is counted as connected or when the size has changed.
				GBlock.Capture();
				isSizeChanged = false;
			}
			
			if (GRenderCounter == 0)
			{
				AntTweakBar.NativeMethods.TwDraw();
				// Restores the device state captured in GBlock, undoing whatever TwDraw changed.
				GBlock.Apply();
			}
			
			GRenderCounter++;
			if (GRenderCounter >= GConnectedBarCount)
			{
				GRenderCounter = 0;
			}
		}

		/// <summary>
		/// The first bar initializes the library with the device's COM pointer and a default 400 by
		/// 300 window. On failure the method returns before creating a bar, leaving isCreated
		/// false.
		/// </summary>
		unsafe void InitTweakBar(Device device)
		{
			if (GCreatedBarCount == 0)
			{
				if (AntTweakBar.NativeMethods.TwInit(AntTweakBar.ETwGraphAPI.TW_DIRECT3D9, device.ComPointer.ToPointer()) == 0)
				{
					FMessage[0] = "AntTweakBar Init failed: " + new string(AntTweakBar.NativeMethods.TwGetLastError());
					return;
				}
				FMessage[0] = "AntTweakBar Init successed";
				// Set AntTweakBar window size 
				AntTweakBar.NativeMethods.TwWindowSize(400, 300);
			}
			
			// The bar name combines a prefix with the host ID so each node gets its own bar; the
			// ANSI copy is freed right after TwNewBar.
			IntPtr id = Marshal.StringToHGlobalAnsi("TweakBar" + FHost.GetID().ToString());
			bar = AntTweakBar.NativeMethods.TwNewBar((sbyte*) id.ToPointer());
			Marshal.FreeHGlobal(id);
			

			isCreated = true;
			GCreatedBarCount++;
			
			// Starts hidden until UpdateDeviceData shows it.
			SetVisible(0);
		}
		
		/// <summary>
		/// Passes value as one ANSI string, and a null varName applies the parameter to the bar
		/// itself. The buffer is freed after the call returns.
		/// </summary>
		unsafe void SetParam(string varName, string paramName, string value)
		{
			IntPtr value_ptr = Marshal.StringToHGlobalAnsi(value);
			AntTweakBar.NativeMethods.TwSetParam(bar, varName, paramName, AntTweakBar.ETwParamValueType.TW_PARAM_CSTRING, 1, value_ptr.ToPointer());
			Marshal.FreeHGlobal(value_ptr);
		}
		
		void SetTitle(string title)
		{
			SetParam(null, "label", title);
		}
		
		void SetText(TextEnum text)
		{
			SetParam(null, "text", text.ToString());
		}
		
		unsafe void SetColor(RGBAColor color)
		{
			// Channels in 0..1 become 0..255 integers by truncation, so R 0.5 gives 127. RGB goes
			// as three values and alpha as a separate parameter.
			int* rgb = stackalloc int[] { (int)(color.R * 255), (int)(color.G * 255), (int)(color.B * 255) };
			int alpha = (int)(color.A * 255);
			AntTweakBar.NativeMethods.TwSetParam(bar, null, "color", AntTweakBar.ETwParamValueType.TW_PARAM_INT32, 3, rgb);
			AntTweakBar.NativeMethods.TwSetParam(bar, null, "alpha", AntTweakBar.ETwParamValueType.TW_PARAM_INT32, 1, &alpha);
		}
		
		unsafe void SetVisible(int visible)
		{
			AntTweakBar.NativeMethods.TwSetParam(bar, null, "visible", AntTweakBar.ETwParamValueType.TW_PARAM_INT32, 1, &visible);
		}
		
		/// <summary>
		/// Translates a Win32 virtual-key code into an AntTweakBar key: special keys map to ETwKeys
		/// and printable keys to ASCII. Codes without a case leave keyCode at 0, and nothing is
		/// sent.
		/// </summary>
		void CreateKeyEvent(int keyCodeWin32, int modifiers)
		{
		// http://msdn.microsoft.com/en-us/library/dd375731(v=vs.85).aspx
			int keyCode = 0;
			switch (keyCodeWin32)
			{
				case 0x08:	//VK_BACK, BACKSPACE key
					keyCode = (int)AntTweakBar.ETwKeys.TW_KEY_BACKSPACE;
					break;
				case 0x09:  //VK_TAB TAB key
					keyCode = (int)AntTweakBar.ETwKeys.TW_KEY_TAB;
					break;

					// 0x0A-0C

				case 0x0D:	//VK_RETURN ENTER key
					keyCode = (int)AntTweakBar.ETwKeys.TW_KEY_RETURN;
					break;

					// 0x0E-12

				case 0x13:	//VK_PAUSE PAUSE key
					keyCode = (int)AntTweakBar.ETwKeys.TW_KEY_PAUSE;
					break;

					// 0x14-1A

				case 0x1B: 	//VK_ESCAPE ESC key
					keyCode = (int)AntTweakBar.ETwKeys.TW_KEY_ESCAPE;
					break;

					// 0x1C-1F

				case 0x20:	//VK_SPACE SPACEBAR
					keyCode = (int)AntTweakBar.ETwKeys.TW_KEY_SPACE;
					break;
				case 0x21:	//VK_PRIOR PAGE UP key
					keyCode = (int)AntTweakBar.ETwKeys.TW_KEY_PAGE_UP;
					break;
				case 0x22:	//VK_NEXT PAGE DOWN key
					keyCode = (int)AntTweakBar.ETwKeys.TW_KEY_PAGE_DOWN;
					break;
				case 0x23:   //VK_END END key
					keyCode = (int)AntTweakBar.ETwKeys.TW_KEY_END;
					break;
				case 0x24:   //VK_HOME HOME key
					keyCode = (int)AntTweakBar.ETwKeys.TW_KEY_HOME;
					break;
				case 0x25:  //LEFT ARROW key
					keyCode = (int)AntTweakBar.ETwKeys.TW_KEY_LEFT;
					break;
				case 0x26: //UP ARROW key
					keyCode = (int)AntTweakBar.ETwKeys.TW_KEY_UP;
					break;
				case 0x27:  //RIGHT ARROW key
					keyCode = (int)AntTweakBar.ETwKeys.TW_KEY_RIGHT;
					break;
				case 0x28:  //DOWN ARROW key
					keyCode = (int)AntTweakBar.ETwKeys.TW_KEY_DOWN;
					break;

				case 0x2D:	//VK_INSERT INS key
					keyCode = (int)AntTweakBar.ETwKeys.TW_KEY_INSERT;
					break;
				case 0x2E:	//VK_DELETE DEL key
					// 127 is the ASCII delete character.
					keyCode = 127;
					break;

					// 0x2F

				case 0x30:  //'0' key
				case 0x31:  //'1' key
				case 0x32:  //'2' key
				case 0x33:  //'3' key
				case 0x34:  //'4' key
				case 0x35:  //'5' key
				case 0x36:  //'6' key
				case 0x37:  //'7' key
				case 0x38:  //'8' key
				case 0x39:  //'9' key
					keyCode = keyCodeWin32;
					break;

					// 0x3A-40

				case 0x41:  //'A' key
				case 0x42:  //'B' key
				case 0x43:  //'C' key
				case 0x44:  //'D' key
				case 0x45:  //'E' key
				case 0x46:  //'F' key
				case 0x47:  //'G' key
				case 0x48:  //'H' key
				case 0x49:  //'I' key
				case 0x4A:  //'J' key
				case 0x4B:  //'K' key
				case 0x4C:  //'L' key
				case 0x4D:  //'M' key
				case 0x4E:  //'N' key
				case 0x4F:  //'O' key
				case 0x50:  //'P' key
				case 0x51:  //'Q' key
				case 0x52:  //'R' key
					// Unless modifiers is exactly 3 (Shift alone), letters are lowered by adding
					// 32, so 0x41 becomes 0x61, 'a'; with Shift alone the capital is sent.
					if (modifiers == 3)
					{
						keyCode = keyCodeWin32;
					}
					else
					{
						keyCode = keyCodeWin32 + 32;
					}
					break;

				case 0x53:  //'S' key
				case 0x54:  //'T' key
				case 0x55:  //'U' key
				case 0x56:  //'V' key
				case 0x57:  //'W' key
				case 0x58:  //'X' key
				case 0x59:  //'Y' key
				case 0x5A:  //'Z' key
					if (modifiers == 3)
					{
						keyCode = keyCodeWin32;
					}
					else
					{
						keyCode = keyCodeWin32 + 32;
					}
					break;

				case 0x60:  //NUMPAD 0 key
				case 0x61:  //NUMPAD 1 key
				case 0x62:  //NUMPAD 2 key
				case 0x63:  //NUMPAD 3 key
				case 0x64:  //NUMPAD 4 key
				case 0x65:  //NUMPAD 5 key
				case 0x66:  //NUMPAD 6 key
				case 0x67:  //NUMPAD 7 key
				case 0x68:  //NUMPAD 8 key
				case 0x69:  //NUMPAD 9 key
					// Numpad digits shift to ASCII digits: 0x60 - 0x30 gives 0x30, '0'.
					keyCode = keyCodeWin32 - 0x30;
					break;
				case 0x6A:  //Multiply key
				case 0x6B:  //Add key
				case 0x6C:  //Separator key
				case 0x6D:  //Subtract key
				case 0x6E:  //Decimal key
				case 0x6F:  //Divide key
					// Numpad operators shift to ASCII: 0x6A - 0x40 gives 0x2A, '*'.
					keyCode = keyCodeWin32 - 0x40;
					break;
				case 0x70:	//VK_F1 F1 key
					keyCode = (int)AntTweakBar.ETwKeys.TW_KEY_F1;
					break;
				case 0x71:	//VK_F2 F2 key
					keyCode = (int)AntTweakBar.ETwKeys.TW_KEY_F2;
					break;
				case 0x72:	//VK_F3 F3 key
					keyCode = (int)AntTweakBar.ETwKeys.TW_KEY_F3;
					break;
				case 0x73:	//VK_F4 F4 key
					keyCode = (int)AntTweakBar.ETwKeys.TW_KEY_F4;
					break;
				case 0x74:	//VK_F5 F5 key
					keyCode = (int)AntTweakBar.ETwKeys.TW_KEY_F5;
					break;
				case 0x75:	//VK_F6 F6 key
					keyCode = (int)AntTweakBar.ETwKeys.TW_KEY_F6;
					break;
				case 0x76:	//VK_F7 F7 key
					keyCode = (int)AntTweakBar.ETwKeys.TW_KEY_F7;
					break;
				case 0x77:	//VK_F8 F8 key
					keyCode = (int)AntTweakBar.ETwKeys.TW_KEY_F8;
					break;
				case 0x78:	//VK_F9 F9 key
					keyCode = (int)AntTweakBar.ETwKeys.TW_KEY_F9;
					break;
				case 0x79:	//VK_F10 F10 key
					keyCode = (int)AntTweakBar.ETwKeys.TW_KEY_F10;
					break;
				case 0x7A:	//VK_F11 F11 key
					keyCode = (int)AntTweakBar.ETwKeys.TW_KEY_F11;
					break;
				case 0x7B:	//VK_F12 F12 key
					keyCode = (int)AntTweakBar.ETwKeys.TW_KEY_F12;
					break;
				case 0x7C:	//VK_F13 F13 key
					keyCode = (int)AntTweakBar.ETwKeys.TW_KEY_F13;
					break;
				case 0x7D:	//VK_F14 F14 key
					keyCode = (int)AntTweakBar.ETwKeys.TW_KEY_F14;
					break;
				case 0x7E:	//VK_F15 F15 key
					keyCode = (int)AntTweakBar.ETwKeys.TW_KEY_F15;
					break;

					// 0x7F-B9

				case 0xBA:  //VK_OEM_1, sends ':'
					keyCode = 58;
					break;
				case 0xBB:  //VK_OEM_PLUS, sends ';'
					keyCode = 59;
					break;
				case 0xBC:  //VK_OEM_COMMA, sends ','
					keyCode = 44;
					break;
				case 0xBD:  //VK_OEM_MINUS, sends '-'
					keyCode = 45;
					break;
				case 0xBE:  //VK_OEM_PERIOD, sends '.'
					keyCode = 46;
					break;
				case 0xBF:  //VK_OEM_2, sends '/'
					keyCode = 47;
					break;
				case 0xC0:  //VK_OEM_3, sends '@'
					keyCode = 64;
					break;

					// 0xC1-DA

				case 0xDB:  //VK_OEM_4, sends '['
					keyCode = 91;
					break;
				case 0xDC:  //VK_OEM_5, sends '\'
					keyCode = 92;
					break;
				case 0xDD:  //VK_OEM_6, sends ']'
					keyCode = 93;
					break;
				case 0xDE:  //VK_OEM_7, sends '^'
					keyCode = 94;
					break;
				case 0xDF:  //VK_OEM_8, sends '_'
					keyCode = 95;
					break;

					// 0xE0-E1

				case 0xE2:  //VK_OEM_102, sends '_'
					keyCode = 95;
					break;

					// 0xE3-
			}
			if (keyCode > 0)
			{
				AntTweakBar.NativeMethods.TwKeyPressed(keyCode, modifiers);
			}
		}
		
		
		/// <summary>
		/// Rejects duplicate names, and empty names for anything but separators, then takes a free
		/// slot for the type. The native id is the type name plus the slot index, such as
		/// "Double3", and the user name becomes its label; an unnamed separator gets a null id.
		/// </summary>
		unsafe private void AddVariable(TypeEnum type, string name, string parameters)
		{
			if (FVariables.FindVariable(name)) {
				FMessage[0] = name + " already exists";
				return;
			}
			if (name == "" && type != TypeEnum.Separator) {
				FMessage[0] = "Add " + type + " failed: empty name";
				return;
			}
			
			int index = FVariables.GetEmptyIndex(type.ToString());
			if (index == -1) {
				FMessage[0] = "Add " + name + " failed: " + type + " is full";
				return;
			}
			string id = name == "" ? null : type.ToString() + index.ToString();
			int result;
			if (type == TypeEnum.Separator)
			{
				result = AntTweakBar.NativeMethods.TwAddSeparator(bar, id, parameters);
			} else {
				// The native library reads and writes the value through this slot pointer, and
				// GTwTypes supplies the matching native type.
				result = AntTweakBar.NativeMethods.TwAddVarRW(bar, id, GTwTypes[(int)type], FVariables.GetPointer(type.ToString(), index), parameters);
			}
			if (result == 0)
			{
				FMessage[0] = new string(AntTweakBar.NativeMethods.TwGetLastError());
			} else {
				FMessage[0] = "Add " + (name == "" ? type.ToString() : name) + " successed";
				// Only named entries are stored, so unnamed separators cannot be removed by name
				// later.
				if (id != null)
				{
					FVariables.AddVariable(type.ToString(), name, index);
					SetParam(id, "label", name);
				}
			}
		}
		
		/// <summary>
		/// Rebuilds the native id from the stored type and slot index. The entry is dropped from
		/// FVariables only if TwRemoveVar succeeds, so the name lists stay in step with the native
		/// bar.
		/// </summary>
		unsafe private void RemoveVariable(string name)
		{
			if (!FVariables.FindVariable(name)) {
				FMessage[0] = name + " not found";
				return;
			}
			
			
			int index = FVariables.GetIndex(name);
			if (index == -1) {
				FMessage[0] = "get " + name + " failed";
				return;
			}
			IntPtr id = Marshal.StringToHGlobalAnsi(FVariables.GetType(name) + index.ToString() );
			if (AntTweakBar.NativeMethods.TwRemoveVar(bar, (sbyte*) id.ToPointer()) == 0)
			{
				FMessage[0] = new string(AntTweakBar.NativeMethods.TwGetLastError());
			} else {
				FMessage[0] = "Remove " + name + " successed";
				FVariables.RemoveVariable(name);
			}
			
			// Freed on both paths, after the native call no longer needs it.
			Marshal.FreeHGlobal(id);
		}
		
		
		/// <summary>
		/// Code -1 empties every name output; any other value refills each output from its type's
		/// dictionary.
		/// </summary>
		void UpdateAllNameList(int code)
		{
			if (code == -1)
			{
				FToggleName.SliceCount = 0;
				FIntegerName.SliceCount = 0;
				FDoubleName.SliceCount = 0;
				FStringName.SliceCount = 0;
				FColorName.SliceCount = 0;
				FDirectionName.SliceCount = 0;
				FQuaternionName.SliceCount = 0;
			}
			else
			{
				UpdateNameList("Toggle", FToggleName);
				UpdateNameList("Integer", FIntegerName);
				UpdateNameList("Double", FDoubleName);
				UpdateNameList("String", FStringName);
				UpdateNameList("Color", FColorName);
				UpdateNameList("Direction", FDirectionName);
				UpdateNameList("Quaternion", FQuaternionName);
			}
		}
		
		/// <summary>
		/// Output slices follow the dictionary's key enumeration order.
		/// </summary>
		void UpdateNameList(string type, ISpread<string> output) {
			int counter = 0;
			
			Dictionary<string, int> Dic = FVariables.GetDictionary(type);
			
			output.SliceCount = Dic.Count;
			foreach(string key in Dic.Keys) {
				output[counter] = key;
				counter++;
			}
		}
	}
}
