/*
 * Keyboard bindings stored as key-name strings, one public ODX field per action. ResetToDefault
 * fills a full default layout, and IsValid rejects a set in which two actions share a key or a
 * binding is missing. Ordered enumerators expose the unit group, skill and artifact keys, and unit
 * groups map both ways between a zero-based index and its key.
 */
namespace Client.Misc {
	using Common.Base;
	using Common.Generic;
	using Common.ODX;
	using System;
	using System.Collections.Generic;
	using System.Reflection;

	public class TKeyboardShortcuts : TSuper {
		#region constants
		[ODXAttribute] public string OrderMove;
		[ODXAttribute] public string OrderAttack;
		[ODXAttribute] public string OrderHeal;
		[ODXAttribute] public string OrderHoldPosition;
		[ODXAttribute] public string OrderSuicide;

		[ODXAttribute] public string OrderLeftHand;

		[ODXAttribute] public string OrderSkill0;
		[ODXAttribute] public string OrderSkill1;
		[ODXAttribute] public string OrderSkill2;
		[ODXAttribute] public string OrderSkill3;
		[ODXAttribute] public string OrderSkill4;

		[ODXAttribute] public string Equipment;

		[ODXAttribute] public string WeaponMode0;
		[ODXAttribute] public string WeaponMode1;
		[ODXAttribute] public string WeaponMode2;

		[ODXAttribute] public string ArtifactPrioritaryShortcut1;
		[ODXAttribute] public string ArtifactPrioritaryShortcut2;
		[ODXAttribute] public string ArtifactPrioritaryShortcut3;
		[ODXAttribute] public string ArtifactAutoShortcut1;
		[ODXAttribute] public string ArtifactAutoShortcut2;
		[ODXAttribute] public string ArtifactAutoShortcut3;

		[ODXAttribute] public string CameraLeft;
		[ODXAttribute] public string CameraRight;
		[ODXAttribute] public string CameraUp;
		[ODXAttribute] public string CameraDown;
		[ODXAttribute] public string CameraSwitch;

		[ODXAttribute] public string OpenCHAT;
		[ODXAttribute] public string ModeSwitch;
		[ODXAttribute] public string ReduceGUI;

		[ODXAttribute] public string UnitGroup1;
		[ODXAttribute] public string UnitGroup2;
		[ODXAttribute] public string UnitGroup3;
		[ODXAttribute] public string UnitGroup4;
		[ODXAttribute] public string UnitGroup5;
		[ODXAttribute] public string UnitGroup6;
		[ODXAttribute] public string UnitGroup7;
		[ODXAttribute] public string UnitGroup8;
		[ODXAttribute] public string UnitGroup9;
		[ODXAttribute] public string UnitGroup10;
		#endregion

		/// <summary>
		/// Every field starts null, so IsValid fails until ResetToDefault runs or every binding is
		/// set.
		/// </summary>
		public TKeyboardShortcuts() {
		}

		/// <summary>
		/// Every default is a distinct string, so a freshly reset set passes IsValid; unit group 10
		/// maps to "D0".
		/// </summary>
		public void ResetToDefault() {
			CameraDown = "Down";
			CameraUp = "Up";
			CameraLeft = "Left";
			CameraRight = "Right";
			CameraSwitch = "Multiply";

			OpenCHAT = "Enter";
			ModeSwitch = "Space";
			ReduceGUI = "Divide";

			UnitGroup1 = "D1";
			UnitGroup2 = "D2";
			UnitGroup3 = "D3";
			UnitGroup4 = "D4";
			UnitGroup5 = "D5";
			UnitGroup6 = "D6";
			UnitGroup7 = "D7";
			UnitGroup8 = "D8";
			UnitGroup9 = "D9";
			UnitGroup10 = "D0";

			Equipment = "I";
			WeaponMode0 = "J";
			WeaponMode1 = "K";
			WeaponMode2 = "L";

			OrderSkill0 = "E";
			OrderSkill1 = "R";
			OrderSkill2 = "T";
			OrderSkill3 = "Y";
			OrderSkill4 = "N";

			ArtifactPrioritaryShortcut1 = "D";
			ArtifactPrioritaryShortcut2 = "F";
			ArtifactPrioritaryShortcut3 = "G";

			ArtifactAutoShortcut1 = "X";
			ArtifactAutoShortcut2 = "C";
			ArtifactAutoShortcut3 = "V";

			OrderMove = "M";
			OrderAttack = "A";
			OrderHoldPosition = "H";
			OrderLeftHand = "U";
			OrderHeal = "S";
			OrderSuicide = "P";
		}

		public bool IsValid() {
			string duplicateKey;
			return IsValid(out duplicateKey);
		}

		/// <summary>
		/// Walks the fields listed by the ODX type data for this type and adds each string to a
		/// set. The first value already in the set is reported through duplicateKey: if OrderMove
		/// and OrderAttack are both "A", the method returns false with "A".
		/// </summary>
		public bool IsValid(out string duplicateKey) {
			TSet<TString> objectSet = new TSet<TString>();
			duplicateKey = null;
			TODXTypeData odxTypeData = TODX.GetSingleton().GetTypeData(this.GetType());
			foreach (FieldInfo fieldInfo in odxTypeData.FieldInfoArray) {
				object value = fieldInfo.GetValue(this);
				string s;
				if (value is string) {
					s = value as string;
					if (!objectSet.Contains(s)) {
						objectSet.Add(s);
					} else {
						duplicateKey = s;
						return false;
					}
				} else {
					// A null field is not a string, so it fails validation and duplicateKey stays
					// null.
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Yields in group order, so a key's position in this sequence is the zero-based group
		/// index used by GetUnitGroupKey and GetUnitGroup.
		/// </summary>
		public IEnumerable<string> GetUnitGroupKeys () {
			yield return UnitGroup1;
			yield return UnitGroup2;
			yield return UnitGroup3;
			yield return UnitGroup4;
			yield return UnitGroup5;
			yield return UnitGroup6;
			yield return UnitGroup7;
			yield return UnitGroup8;
			yield return UnitGroup9;
			yield return UnitGroup10;
		}

		public IEnumerable<string> GetSkillKeys () {
			yield return OrderSkill0;
			yield return OrderSkill1;
			yield return OrderSkill2;
			yield return OrderSkill3;
			yield return OrderSkill4;
		}

		public IEnumerable<string> GetArtifactAutoKeys () {
			yield return ArtifactAutoShortcut1;
			yield return ArtifactAutoShortcut2;
			yield return ArtifactAutoShortcut3;
		}

		/// <summary>
		/// Zero-based: 0 gives UnitGroup1 and 9 gives UnitGroup10; negative values or values above
		/// 9 give null.
		/// </summary>
		public string GetUnitGroupKey (int indice) {
			int curIndice = 0;
			foreach (string s in GetUnitGroupKeys()) {
				if (indice == curIndice) {
					return s;
				}
				curIndice++;
			}
			return null;
		}

		/// <summary>
		/// Inverse of GetUnitGroupKey; with the defaults, "D3" gives 2 and an unbound key gives -1.
		/// </summary>
		public int GetUnitGroup (string key) {
			int curIndice = 0;
			foreach (string s in GetUnitGroupKeys()) {
				if (key == s) {
					return curIndice;
				}
				curIndice++;
			}
			return -1;
		}
	}
}
