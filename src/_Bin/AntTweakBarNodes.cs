/*
 * A vvvv node that reads current values out of a TweakBarVariables instance. Each of seven name
 * inputs is a spread of variable names, and Evaluate maps it through the matching typed getter
 * into the output of the same kind. The shared generic Read helper does the per-slice loop for
 * every kind.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;

using VVVV.PluginInterfaces.V1;
using VVVV.Utils.VColor;
using VVVV.Utils.VMath;
using VVVV.PluginInterfaces.V2;

using VVVV.DataTypes;

namespace VVVV.Nodes
{
	#region PluginInfo
	[PluginInfo(Name = "GetVariable", Category = "AntTweakBar", Help = "", Tags = "", Author = "evbefen")]
	#endregion PluginInfo
	public partial class GetVariableNode : IPluginEvaluate
	{
        /// <summary>
        /// Set from the first slice of the variables input on each Evaluate.
        /// </summary>
        TweakBarVariables FVariables;
        
		#region fields & pins

        [Input("TweakBar Variables", IsSingle=true)]
        IDiffSpread<TweakBarVariables> FVariablesInput;

        [Input("Toggle Name")]
        IDiffSpread<string> FToggleName;
        
        [Input("Integer Name")]
        IDiffSpread<string> FIntegerName;
        
        [Input("Double Name")]
        IDiffSpread<string> FDoubleName;

        [Input("String Name")]
        IDiffSpread<string> FStringName;
        
        [Input("Color Name")]
        IDiffSpread<string> FColorName;
        
        [Input("Direction Name")]
        IDiffSpread<string> FDirectionName;
        
        [Input("Quaternion Name")]
        IDiffSpread<string> FQuaternionName;
        
        [Output("Toggle")]
        ISpread<bool> FToggleOutput;

        [Output("Integer")]
        ISpread<int> FIntegerOutput;
        
        [Output("Double")]
        ISpread<double> FDoubleOutput;
        
        [Output("String")]
        ISpread<string> FStringOutput;
        
        [Output("Color")]
        ISpread<RGBAColor> FColorOutput;
        
        [Output("Direction")]
        ISpread<Vector3D> FDirectionOutput;
        
        [Output("Quaternion")]
        ISpread<Vector4D> FQuaternionOutput;

		#endregion fields & pins

		/// <summary>
		/// With no variables connected it returns before touching any output, so the outputs keep
		/// their previous slices.
		/// </summary>
		public void Evaluate(int SpreadMax)
		{
			FVariables = FVariablesInput[0];
			if (FVariables == null)
			{
				return;
			}
			Read(FToggleName, FToggleOutput, FVariables.GetToggle);
			Read(FIntegerName, FIntegerOutput, FVariables.GetInteger);
			Read(FDoubleName, FDoubleOutput, FVariables.GetDouble);
			Read(FStringName, FStringOutput, FVariables.GetString);
			Read(FColorName, FColorOutput, FVariables.GetColor);
			Read(FDirectionName, FDirectionOutput, FVariables.GetDirection);
			Read(FQuaternionName, FQuaternionOutput, FVariables.GetQuaternion);
		}

		/// <summary>
		/// Sizes the output to the name count, so zero names give an empty output, then fills each
		/// slice by applying get to the name at that slice. Unknown names produce the getter's
		/// default value.
		/// </summary>
		static void Read<T>(ISpread<string> names, ISpread<T> output, Func<string, T> get)
		{
			output.SliceCount = names.SliceCount;
			for (int i = 0; i < names.SliceCount; i++)
			{
				output[i] = get(names[i]);
			}
		}
	}
}
