/*
 * Keeps named tweak-bar variables of eight kinds, with each name mapped to a slot index within its
 * kind, and backs seven of those kinds with one zeroed native block reached through the
 * UnmanagedClass pointer. The methods fit together like this: GetEmptyIndex finds a free slot for
 * a kind, GetPointer resets that slot to its default and hands out its raw address, and
 * AddVariable ties a name to the index. The typed getters then resolve a name through GetIndex and
 * read that slot from the block. Separator names are tracked in the dictionaries but have no
 * storage. The native block lives until Dispose or the finalizer frees it.
 */
using System;
using System.Collections.Generic;
using VVVV.Utils.VColor;
using VVVV.Utils.VMath;
using System.Runtime.InteropServices;

namespace VVVV.DataTypes
{
    public class TweakBarVariables : IDisposable
    {
        Dictionary<string, int> FDictToggle = new Dictionary<string, int>();
        Dictionary<string, int> FDictInteger = new Dictionary<string, int>();
        Dictionary<string, int> FDictDouble = new Dictionary<string, int>();
        Dictionary<string, int> FDictString = new Dictionary<string, int>();
        Dictionary<string, int> FDictColor = new Dictionary<string, int>();
        Dictionary<string, int> FDictDirection = new Dictionary<string, int>();
        Dictionary<string, int> FDictQuaternion = new Dictionary<string, int>();
        Dictionary<string, int> FDictSeparator = new Dictionary<string, int>();

        /// <summary>
        /// Maps each kind name to its per-kind dictionary. Every lookup by name walks these eight
        /// dictionaries in enumeration order and stops at the first one that holds the name.
        /// </summary>
        Dictionary<string, Dictionary<string, int>> FDictDict = new Dictionary<string, Dictionary<string, int>>();

        
        /// <summary>
        /// Owned by this instance: allocated zeroed in the constructor and released with
        /// NativeMemory.Free by both Dispose and the finalizer.
        /// </summary>
        unsafe UnmanagedClass* unmanagedClass;

        unsafe public TweakBarVariables()
        {
            // AllocZeroed makes every slot start at zero before GetPointer writes any default. The
            // kind keys added below are the only strings that AddVariable, GetEmptyIndex and
            // GetDictionary accept.
            unmanagedClass = (UnmanagedClass*)NativeMemory.AllocZeroed((nuint)sizeof(UnmanagedClass));
            FDictDict.Add("Toggle", FDictToggle);
            FDictDict.Add("Integer", FDictInteger);
            FDictDict.Add("Double", FDictDouble);
            FDictDict.Add("String", FDictString);
            FDictDict.Add("Color", FDictColor);
            FDictDict.Add("Direction", FDictDirection);
            FDictDict.Add("Quaternion", FDictQuaternion);
            FDictDict.Add("Separator", FDictSeparator);
        }
        
        /// <summary>
        /// An unknown kind is silently ignored. A name already present in the same kind makes
        /// Dictionary.Add throw ArgumentException. The same name under a different kind is
        /// accepted, and later lookups find whichever dictionary is enumerated first.
        /// </summary>
        public void AddVariable(string type, string name, int index)
        {
            if (FDictDict.ContainsKey(type))
            {
                
                FDictDict[type].Add(name,index);
            }
             
        }

        /// <summary>
        /// Removes the name only from the first kind that holds it. The slot's native value is left
        /// as it is, and its index becomes free again for GetEmptyIndex.
        /// </summary>
        public void RemoveVariable(string name)   {

            foreach (Dictionary<string, int> i in FDictDict.Values)
            {
                if (i.ContainsKey(name))
                {
                    i.Remove(name);
                    break;
                }

            }    
        }

        public bool FindVariable(string name)
        {
            bool found = false;
            foreach (Dictionary<string, int> i in FDictDict.Values)
            {
                if (i.ContainsKey(name))
                {
                    found = true;
                    break;
                }

            }

            return found;
        }

        /// <summary>
        /// Returns the slot index from the first kind that holds the name, or -1 when none does;
        /// the typed getters rely on -1 to fall back to their defaults.
        /// </summary>
        public int GetIndex(string name)    {

            int  index = -1;
            foreach (Dictionary<string, int> i in FDictDict.Values)
            {
                if (i.ContainsKey(name))
                {
                     index = i[name];
                    break;
                }
                
            }
            return index;
        }

        /// <summary>
        /// Returns the lowest index from 0 to 19 not yet used as a value in that kind, so with 0, 1
        /// and 3 taken it returns 2. It returns -1 when all twenty are taken or the kind is
        /// unknown.
        /// </summary>
        public int GetEmptyIndex(string type)
        {

            if (FDictDict.ContainsKey(type))
            {
                Dictionary<string, int> temp = FDictDict[type];

                for (int j = 0; j < 20; j++)
                {
                    if (temp.ContainsValue(j) == false)
                        return j;
                }
                return -1;
              
            }
            else
                return -1;
        }

        /// <summary>
        /// Resets the slot to its kind's default and returns its address, so whatever holds the
        /// pointer writes straight into the native block. An unknown kind or Separator yields null.
        /// </summary>
        unsafe public void* GetPointer(string type,int index)
        {
            void* answer = null;

            if (type == "Toggle")
            {
                unmanagedClass->Toggle[index] = false;
                answer = unmanagedClass->Toggle + index;      
            }
            else if (type == "Integer")
            {
                unmanagedClass->Integer[index] = 0;
                answer = unmanagedClass->Integer + index;
            }
            else if (type == "Double")
            {
                unmanagedClass->Double[index] = 0;
                answer = unmanagedClass->Double + index;
            }
            else if (type == "String")
            {
                // String slots are 64 characters wide, so index 3 starts at character 192. Zeroing
                // its first character makes the slot read back as an empty string.
                unmanagedClass->String[index * 64] = 0;
                answer = unmanagedClass->String + index * 64;
            }
            else if (type == "Color")
            {
                // Color slots are four floats wide, so index 2 starts at float 8; the default is
                // opaque black.
                unmanagedClass->Color[index * 4 + 0] = 0; // Red
                unmanagedClass->Color[index * 4 + 1] = 0; // Green
                unmanagedClass->Color[index * 4 + 2] = 0; // Blue
                unmanagedClass->Color[index * 4 + 3] = 1; // Alpha
                answer = unmanagedClass->Color + index * 4;
            }
            else if (type == "Direction")
            {
                // Direction slots are three doubles wide and default to (0, 1, 0).
                unmanagedClass->Direction[index * 3 + 0] = 0;
                unmanagedClass->Direction[index * 3 + 1] = 1;
                unmanagedClass->Direction[index * 3 + 2] = 0;
                answer = unmanagedClass->Direction + index * 3;
            }
            else if (type == "Quaternion")
            {
                // Quaternion slots are four doubles wide and default to (0, 0, 0, 1).
                unmanagedClass->Quaternion[index * 4 + 0] = 0;
                unmanagedClass->Quaternion[index * 4 + 1] = 0;
                unmanagedClass->Quaternion[index * 4 + 2] = 0;
                unmanagedClass->Quaternion[index * 4 + 3] = 1;
                answer = unmanagedClass->Quaternion + index * 4;     
            }

            return answer;
        }

        /// <summary>
        /// Returns the kind key of the first dictionary holding the name, or an empty string when
        /// no kind does.
        /// </summary>
        public string GetType(string name)
        {
            string answer = "";
            
            foreach (KeyValuePair<string,Dictionary<string,int>> i in FDictDict)
            {   
                if (i.Value.ContainsKey(name))
                {
                    answer = i.Key;
                    break;
                }
            }

            return answer;        
        }

        /// <summary>
        /// Each typed getter resolves the name with GetIndex and reads that slot of its own kind's
        /// storage. For an unknown name it returns false, 0, an empty string or a
        /// default-constructed value.
        /// </summary>
        unsafe public bool GetToggle(string name)
        {
            int index = GetIndex(name);
            if (index != -1)
            {
                return unmanagedClass->Toggle[index];
            }
            else
                return false;
        }
        unsafe public int GetInteger(string name)
        {
            int index = GetIndex(name);
            if (index != -1)
            {
                return unmanagedClass->Integer[index];
            }
            else
                return 0;
        }

        unsafe public double GetDouble(string name)
        {
            int index = GetIndex(name);
            if (index != -1)
            {
                return unmanagedClass->Double[index];
            }
            else
                return 0;
        }

        unsafe public string GetString(string name)
        {
            int index = GetIndex(name);
            if (index != -1)
            {
                // The String constructor on a char pointer reads up to the first zero character,
                // which GetPointer writes into each fresh slot.
                return new String(unmanagedClass->String + index * 64);
            }
            else
                return "";
        }

        unsafe public RGBAColor GetColor(string name)
        {
            int index = GetIndex(name);
            if (index != -1)
            {
                // For index 2 this reads floats 8 to 11 as red, green, blue and alpha.
                float* color = unmanagedClass->Color + index * 4;
                return new RGBAColor(color[0], color[1], color[2], color[3]);
            }
            else
                return new RGBAColor();
        }

        unsafe public Vector3D GetDirection(string name)
        {
            int index = GetIndex(name);
            if (index != -1)
            {
                double* direction = unmanagedClass->Direction + index * 3;
                return new Vector3D(direction[0], direction[1], direction[2]);
            }
            else
                return new Vector3D();
        }

        unsafe public Vector4D GetQuaternion(string name)
        {
            int index = GetIndex(name);
            if (index != -1)
            {
                double* quaternion = unmanagedClass->Quaternion + index * 4;
                return new Vector4D(quaternion[0], quaternion[1], quaternion[2], quaternion[3]);
            }
            else
                return new Vector4D();
        }

        /// <summary>
        /// Hands out the live per-kind dictionary, so changes the caller makes affect this
        /// instance's lookups; returns null for an unknown kind.
        /// </summary>
        unsafe public Dictionary<string, int> GetDictionary(string type)
        {
            if (FDictDict.ContainsKey(type))
            {
                return FDictDict[type];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Forgets every name in all kinds but leaves the native block untouched, so afterwards
        /// GetEmptyIndex sees every index as free.
        /// </summary>
        public void ClearAllDictionary()
        {
            foreach (Dictionary<string,int> i in FDictDict.Values)
            {
                i.Clear();
            }
        }


        #region Dispose

        ~TweakBarVariables() { Dispose(false); }
        unsafe void ReleaseUnmanaged() { NativeMemory.Free(unmanagedClass); }

        /// <summary>
        /// Both branches free the same native block; the finalizer reaches this method with
        /// disposing false.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing) {
                ReleaseUnmanaged();
            } else {
                FinalizeUnmanaged();
            }
        }
        unsafe void FinalizeUnmanaged() { NativeMemory.Free(unmanagedClass); }

        /// <summary>
        /// Suppressing finalization after freeing keeps the finalizer from freeing the block a
        /// second time.
        /// </summary>
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        
        #endregion 
    }
}
